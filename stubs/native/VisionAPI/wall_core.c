/* Stand-in for VisionAPI's 2D wall operation layer: objects, layer lifecycle, copy and topology rebuild. */
#include <stdlib.h>
#include <string.h>
#include <math.h>
#include "wall.h"

static void *wall_grow(void *p, int *cap, int need, size_t size)
{
    if (need <= *cap)
    {
        return p;
    }
    int n = *cap ? *cap : 8;
    while (n < need)
    {
        n *= 2;
    }
    p = realloc(p, (size_t)n * size);
    if (!p)
    {
        abort();
    }
    *cap = n;
    return p;
}

void wall_vec_push(WallVec *v, void *item)
{
    v->items = wall_grow(v->items, &v->cap, v->n + 1, sizeof(void *));
    v->items[v->n++] = item;
}

static void wall_vec_remove(WallVec *v, void *item)
{
    for (int i = 0; i < v->n; i++)
    {
        if (v->items[i] == item)
        {
            memmove(v->items + i, v->items + i + 1, (size_t)(v->n - i - 1) * sizeof(void *));
            v->n--;
            return;
        }
    }
}

void wall_loop_push(WallLoop *l, WallSeg *s, int fwd)
{
    int cap = l->cap;
    l->segs = wall_grow(l->segs, &cap, l->n + 1, sizeof(WallSeg *));
    l->fwd = wall_grow(l->fwd, &l->cap, l->n + 1, 1);
    l->segs[l->n] = s;
    l->fwd[l->n] = (unsigned char)(fwd != 0);
    l->n++;
}

WallVertex *wall_loop_vert(const WallLoop *l, int i)
{
    return l->fwd[i] ? l->segs[i]->v0 : l->segs[i]->v1;
}

WallVertex *wall_vertex_new(double x, double y, int id)
{
    WallVertex *v = calloc(1, sizeof(WallVertex));
    v->id = id;
    v->x = x;
    v->y = y;
    v->curveId = -1;
    return v;
}

WallSeg *wall_seg_new(WallVertex *a, WallVertex *b, WallVertex *ctrl, int id, int sides)
{
    WallSeg *s = calloc(1, sizeof(WallSeg));
    s->id = id;
    s->v0 = a;
    s->v1 = b;
    s->ctrl = ctrl;
    s->sides = sides < 2 ? 2 : sides;
    if (ctrl)
    {
        ctrl->ctrl = 1;
        ctrl->curveId = id;
    }
    wall_seg_geometry(s);
    return s;
}

WallRing *wall_ring_new(int id)
{
    WallRing *r = calloc(1, sizeof(WallRing));
    r->id = id;
    return r;
}

void wall_vertex_free(WallVertex *v)
{
    free(v->links);
    free(v);
}

void wall_seg_free(WallSeg *s)
{
    free(s->pts);
    free(s->ringIds);
    free(s);
}

static void wall_loop_free(WallLoop *l)
{
    free(l->segs);
    free(l->fwd);
    memset(l, 0, sizeof(*l));
}

void wall_ring_free(WallRing *r)
{
    wall_loop_free(&r->outer);
    for (int i = 0; i < r->nholes; i++)
    {
        wall_loop_free(&r->holes[i]);
    }
    free(r->holes);
    free(r->gpcLists);
    free(r->gpcHole);
    free(r->gpcPts);
    free(r);
}

/* Arc through start, ctrl and end sampled into sides+1 points; a line is its two ends. */
void wall_seg_geometry(WallSeg *s)
{
    int n = 2;
    double ax = s->v0->x, ay = s->v0->y, bx = s->v1->x, by = s->v1->y;
    double a0 = 0, sweep = 0;
    s->cx = (ax + bx) * 0.5;
    s->cy = (ay + by) * 0.5;
    s->r = 0;
    if (s->ctrl)
    {
        double px = s->ctrl->x - ax, py = s->ctrl->y - ay, qx = bx - ax, qy = by - ay;
        double d = 2.0 * (px * qy - py * qx);
        if (fabs(d) > 1e-12)
        {
            double p2 = px * px + py * py, q2 = qx * qx + qy * qy;
            double ux = (qy * p2 - py * q2) / d, uy = (px * q2 - qx * p2) / d;
            s->cx = ax + ux;
            s->cy = ay + uy;
            s->r = sqrt(ux * ux + uy * uy);
            a0 = atan2(ay - s->cy, ax - s->cx);
            double a1 = atan2(by - s->cy, bx - s->cx);
            double ac = atan2(s->ctrl->y - s->cy, s->ctrl->x - s->cx);
            double span = fmod(a1 - a0 + 4 * M_PI, 2 * M_PI);
            double toCtrl = fmod(ac - a0 + 4 * M_PI, 2 * M_PI);
            sweep = toCtrl < span ? span : span - 2 * M_PI;
            n = s->sides + 1;
        }
    }
    s->pts = realloc(s->pts, sizeof(double) * 2 * (size_t)n);
    s->npts = n;
    for (int i = 1; i < n - 1; i++)
    {
        double a = a0 + sweep * i / (n - 1);
        s->pts[2 * i] = s->cx + s->r * cos(a);
        s->pts[2 * i + 1] = s->cy + s->r * sin(a);
    }
    s->pts[0] = ax;
    s->pts[1] = ay;
    s->pts[2 * n - 2] = bx;
    s->pts[2 * n - 1] = by;
}

/* Points of half-edge i of a loop, without its last point (the next half-edge starts there). */
static int wall_loop_points(const WallLoop *l, WallGpcVertex *out)
{
    int k = 0;
    for (int i = 0; i < l->n; i++)
    {
        WallSeg *s = l->segs[i];
        for (int j = 0; j < s->npts - 1; j++)
        {
            int p = l->fwd[i] ? j : s->npts - 1 - j;
            if (out)
            {
                out[k].x = s->pts[2 * p];
                out[k].y = s->pts[2 * p + 1];
            }
            k++;
        }
    }
    return k;
}

static double wall_loop_area(const WallLoop *l)
{
    int n = wall_loop_points(l, NULL);
    if (n < 3)
    {
        return 0;
    }
    WallGpcVertex *p = malloc(sizeof(WallGpcVertex) * (size_t)n);
    wall_loop_points(l, p);
    double a = 0;
    for (int i = 0; i < n; i++)
    {
        int j = (i + 1) % n;
        a += p[i].x * p[j].y - p[j].x * p[i].y;
    }
    free(p);
    return a * 0.5;
}

static void wall_loop_reverse(WallLoop *l)
{
    for (int i = 0, j = l->n - 1; i < j; i++, j--)
    {
        WallSeg *s = l->segs[i];
        unsigned char f = l->fwd[i];
        l->segs[i] = l->segs[j];
        l->fwd[i] = l->fwd[j];
        l->segs[j] = s;
        l->fwd[j] = f;
    }
    for (int i = 0; i < l->n; i++)
    {
        l->fwd[i] = !l->fwd[i];
    }
}

/* Orders loaded ring segments into a connected walk and orients it (CCW outer, CW hole). */
void wall_ring_chain(WallLoop *l, int ccw)
{
    int n = l->n;
    if (n == 0)
    {
        return;
    }
    WallSeg **segs = malloc(sizeof(WallSeg *) * (size_t)n);
    unsigned char *fwd = malloc((size_t)n);
    char *used = calloc((size_t)n, 1);
    segs[0] = l->segs[0];
    fwd[0] = 1;
    used[0] = 1;
    WallVertex *cur = segs[0]->v1;
    int last = 0;
    for (int k = 1; k < n; k++)
    {
        int pick = -1;
        for (int m = 1; m <= n && pick < 0; m++)
        {
            int j = (last + m) % n;
            if (!used[j] && (l->segs[j]->v0 == cur || l->segs[j]->v1 == cur))
            {
                pick = j;
            }
        }
        int f = 1;
        if (pick < 0)
        {
            for (int j = 0; j < n && pick < 0; j++)
            {
                if (!used[j])
                {
                    pick = j;
                }
            }
        }
        else
        {
            f = l->segs[pick]->v0 == cur;
        }
        used[pick] = 1;
        segs[k] = l->segs[pick];
        fwd[k] = (unsigned char)f;
        cur = f ? segs[k]->v1 : segs[k]->v0;
        last = pick;
    }
    memcpy(l->segs, segs, sizeof(WallSeg *) * (size_t)n);
    memcpy(l->fwd, fwd, (size_t)n);
    free(segs);
    free(fwd);
    free(used);
    double a = wall_loop_area(l);
    if ((ccw && a < 0) || (!ccw && a > 0))
    {
        wall_loop_reverse(l);
    }
}

/* Rebuilds the ring's gpc_polygon buffers: contour 0 the outline, then the holes. */
void wall_ring_finish(WallRing *r)
{
    int nl = 0, np = 0;
    WallLoop *loops[1 + r->nholes];
    if (r->outer.n > 0)
    {
        loops[nl++] = &r->outer;
    }
    for (int i = 0; i < r->nholes; i++)
    {
        if (r->holes[i].n > 0)
        {
            loops[nl++] = &r->holes[i];
        }
    }
    for (int i = 0; i < nl; i++)
    {
        np += wall_loop_points(loops[i], NULL);
    }
    free(r->gpcLists);
    free(r->gpcHole);
    free(r->gpcPts);
    r->gpcLists = calloc((size_t)nl + 1, sizeof(WallGpcList));
    r->gpcHole = calloc((size_t)nl + 1, sizeof(int));
    r->gpcPts = calloc((size_t)np + 1, sizeof(WallGpcVertex));
    r->ngpc = nl;
    int k = 0;
    for (int i = 0; i < nl; i++)
    {
        int c = wall_loop_points(loops[i], r->gpcPts + k);
        r->gpcLists[i].num_vertices = c;
        r->gpcLists[i].vertex = r->gpcPts + k;
        r->gpcHole[i] = loops[i] != &r->outer;
        k += c;
    }
}

WallLayer *wall_layer_new(void)
{
    WallLayer *L = calloc(1, sizeof(WallLayer));
    L->tol = 0.01f;
    L->nextId = 1;
    return L;
}

void wall_layer_free(WallLayer *L)
{
    WallVec *vv[2] = { &L->verts, &L->deadVerts };
    WallVec *sv[2] = { &L->segs, &L->deadSegs };
    WallVec *rv[2] = { &L->rings, &L->deadRings };
    for (int k = 0; k < 2; k++)
    {
        for (int i = 0; i < vv[k]->n; i++)
        {
            wall_vertex_free(vv[k]->items[i]);
        }
        for (int i = 0; i < sv[k]->n; i++)
        {
            wall_seg_free(sv[k]->items[i]);
        }
        for (int i = 0; i < rv[k]->n; i++)
        {
            wall_ring_free(rv[k]->items[i]);
        }
        free(vv[k]->items);
        free(sv[k]->items);
        free(rv[k]->items);
    }
    free(L->obs);
    free(L);
}

void wall_kill_vertex(WallLayer *L, WallVertex *v)
{
    if (v->dead)
    {
        return;
    }
    v->dead = 1;
    v->nlinks = 0;
    wall_vec_remove(&L->verts, v);
    wall_vec_push(&L->deadVerts, v);
    L->events |= WALL_EV_POINT_REMOVE;
}

void wall_kill_seg(WallLayer *L, WallSeg *s)
{
    if (s->dead)
    {
        return;
    }
    s->dead = 1;
    s->nrings = 0;
    wall_vec_remove(&L->segs, s);
    wall_vec_push(&L->deadSegs, s);
    L->events |= WALL_EV_SEG_REMOVE;
    if (s->ctrl)
    {
        wall_kill_vertex(L, s->ctrl);
    }
}

void wall_kill_ring(WallLayer *L, WallRing *r)
{
    if (r->dead)
    {
        return;
    }
    r->dead = 1;
    wall_vec_remove(&L->rings, r);
    wall_vec_push(&L->deadRings, r);
    L->events |= WALL_EV_RING_REMOVE;
}

void wall_layer_clear(WallLayer *L)
{
    while (L->rings.n)
    {
        wall_kill_ring(L, L->rings.items[0]);
    }
    while (L->segs.n)
    {
        wall_kill_seg(L, L->segs.items[0]);
    }
    while (L->verts.n)
    {
        wall_kill_vertex(L, L->verts.items[0]);
    }
}

int wall_new_id(WallLayer *L)
{
    return L->nextId++;
}

void wall_fix_next_id(WallLayer *L)
{
    WallVec *all[6] = { &L->verts, &L->segs, &L->rings, &L->deadVerts, &L->deadSegs, &L->deadRings };
    for (int k = 0; k < 6; k++)
    {
        for (int i = 0; i < all[k]->n; i++)
        {
            /* id is the first member of all three object types */
            int id = *(int *)all[k]->items[i];
            if (id >= L->nextId)
            {
                L->nextId = id + 1;
            }
        }
    }
}

static void wall_copy_loop(const WallLoop *src, WallLoop *dst, WallLayer *N, int nsegs)
{
    for (int i = 0; i < src->n; i++)
    {
        WallSeg *s = src->segs[i];
        if (!s || s->dead || s->mark < 0 || s->mark >= nsegs)
        {
            continue;
        }
        wall_loop_push(dst, N->segs.items[s->mark], src->fwd[i]);
    }
}

WallLayer *wall_layer_copy(const WallLayer *L)
{
    WallLayer *N = wall_layer_new();
    N->tol = L->tol;
    N->nextId = L->nextId;
    for (int i = 0; i < L->verts.n; i++)
    {
        WallVertex *v = L->verts.items[i];
        WallVertex *c = wall_vertex_new(v->x, v->y, v->id);
        c->ctrl = v->ctrl;
        c->curveId = v->curveId;
        v->mark = i;
        wall_vec_push(&N->verts, c);
    }
    for (int i = 0; i < L->segs.n; i++)
    {
        WallSeg *s = L->segs.items[i];
        WallVertex *ctrl = s->ctrl ? N->verts.items[s->ctrl->mark] : NULL;
        WallSeg *c = wall_seg_new(N->verts.items[s->v0->mark], N->verts.items[s->v1->mark], ctrl, s->id, s->sides);
        s->mark = i;
        wall_vec_push(&N->segs, c);
    }
    for (int i = 0; i < L->rings.n; i++)
    {
        WallRing *r = L->rings.items[i];
        WallRing *c = wall_ring_new(r->id);
        wall_copy_loop(&r->outer, &c->outer, N, L->segs.n);
        for (int h = 0; h < r->nholes; h++)
        {
            c->holes = wall_grow(c->holes, &c->capholes, c->nholes + 1, sizeof(WallLoop));
            memset(&c->holes[c->nholes], 0, sizeof(WallLoop));
            wall_copy_loop(&r->holes[h], &c->holes[c->nholes++], N, L->segs.n);
        }
        wall_vec_push(&N->rings, c);
    }
    wall_rebuild(N);
    return N;
}

static void wall_add_link(WallVertex *v, WallVertex *to, double dx, double dy)
{
    v->links = wall_grow(v->links, &v->caplinks, v->nlinks + 1, sizeof(WallLink));
    v->links[v->nlinks].v = to;
    v->links[v->nlinks].ang = atan2(dy, dx);
    v->nlinks++;
}

static int wall_link_cmp(const void *a, const void *b)
{
    const WallLink *p = a, *q = b;
    if (p->ang != q->ang)
    {
        return p->ang < q->ang ? -1 : 1;
    }
    return p->v->id - q->v->id;
}

/* Re-derives arc samples, the angle-sorted (CCW) link lists, ring polygons and segment ring ids. */
void wall_rebuild(WallLayer *L)
{
    for (int i = 0; i < L->segs.n; i++)
    {
        wall_seg_geometry(L->segs.items[i]);
    }
    for (int i = 0; i < L->verts.n; i++)
    {
        ((WallVertex *)L->verts.items[i])->nlinks = 0;
    }
    for (int i = 0; i < L->segs.n; i++)
    {
        WallSeg *s = L->segs.items[i];
        double *p = s->pts;
        int n = s->npts;
        /* an arc end links to the arc's ctrl vertex, in the direction of the arc's tangent */
        WallVertex *to0 = s->ctrl ? s->ctrl : s->v1;
        WallVertex *to1 = s->ctrl ? s->ctrl : s->v0;
        wall_add_link(s->v0, to0, p[2] - p[0], p[3] - p[1]);
        wall_add_link(s->v1, to1, p[2 * n - 4] - p[2 * n - 2], p[2 * n - 3] - p[2 * n - 1]);
        if (s->ctrl)
        {
            wall_add_link(s->ctrl, s->v0, s->v0->x - s->ctrl->x, s->v0->y - s->ctrl->y);
            wall_add_link(s->ctrl, s->v1, s->v1->x - s->ctrl->x, s->v1->y - s->ctrl->y);
        }
    }
    for (int i = 0; i < L->verts.n; i++)
    {
        WallVertex *v = L->verts.items[i];
        qsort(v->links, (size_t)v->nlinks, sizeof(WallLink), wall_link_cmp);
    }
    for (int i = 0; i < L->rings.n; i++)
    {
        wall_ring_finish(L->rings.items[i]);
    }
    wall_link_ring_ids(L);
}

static void wall_seg_add_ring(WallSeg *s, int id)
{
    for (int i = 0; i < s->nrings; i++)
    {
        if (s->ringIds[i] == id)
        {
            return;
        }
    }
    s->ringIds = wall_grow(s->ringIds, &s->caprings, s->nrings + 1, sizeof(int));
    s->ringIds[s->nrings++] = id;
}

void wall_link_ring_ids(WallLayer *L)
{
    for (int i = 0; i < L->segs.n; i++)
    {
        ((WallSeg *)L->segs.items[i])->nrings = 0;
    }
    for (int i = 0; i < L->rings.n; i++)
    {
        WallRing *r = L->rings.items[i];
        for (int k = 0; k < r->outer.n; k++)
        {
            wall_seg_add_ring(r->outer.segs[k], r->id);
        }
        for (int h = 0; h < r->nholes; h++)
        {
            for (int k = 0; k < r->holes[h].n; k++)
            {
                wall_seg_add_ring(r->holes[h].segs[k], r->id);
            }
        }
    }
}

void wall_notify(WallLayer *L, int always)
{
    if ((!always && !L->events) || L->nobs == 0)
    {
        return;
    }
    int n = L->nobs, ev = L->events;
    WallObserver obs[n];
    memcpy(obs, L->obs, sizeof(WallObserver) * (size_t)n);
    for (int i = 0; i < n; i++)
    {
        obs[i](ev);
    }
}

WallVertex *wall_find_vertex(WallLayer *L, int id)
{
    for (int i = 0; i < L->verts.n; i++)
    {
        WallVertex *v = L->verts.items[i];
        if (v->id == id)
        {
            return v;
        }
    }
    return NULL;
}

WallSeg *wall_find_seg(WallLayer *L, int id)
{
    for (int i = 0; i < L->segs.n; i++)
    {
        WallSeg *s = L->segs.items[i];
        if (s->id == id)
        {
            return s;
        }
    }
    return NULL;
}

WallRing *wall_find_ring(WallLayer *L, int id)
{
    for (int i = 0; i < L->rings.n; i++)
    {
        WallRing *r = L->rings.items[i];
        if (r->id == id)
        {
            return r;
        }
    }
    return NULL;
}

WallVertex *wall_vertex_near(WallLayer *L, double x, double y, double tol, int ctrlToo)
{
    WallVertex *best = NULL;
    double bd = tol;
    for (int i = 0; i < L->verts.n; i++)
    {
        WallVertex *v = L->verts.items[i];
        double d = hypot(v->x - x, v->y - y);
        if ((ctrlToo || !v->ctrl) && d <= bd && (!best || d < bd || (best->ctrl && !v->ctrl)))
        {
            best = v;
            bd = d;
        }
    }
    return best;
}

WallSeg *wall_line_between(WallLayer *L, WallVertex *a, WallVertex *b)
{
    for (int i = 0; i < L->segs.n; i++)
    {
        WallSeg *s = L->segs.items[i];
        if (!s->ctrl && ((s->v0 == a && s->v1 == b) || (s->v0 == b && s->v1 == a)))
        {
            return s;
        }
    }
    return NULL;
}

/* Closest segment (any kind) within tol of the point; cx/cy get the closest point on it. */
WallSeg *wall_seg_near(WallLayer *L, double x, double y, double tol, double *cx, double *cy)
{
    WallSeg *best = NULL;
    double bd = tol;
    for (int i = 0; i < L->segs.n; i++)
    {
        WallSeg *s = L->segs.items[i];
        for (int j = 0; j + 1 < s->npts; j++)
        {
            double ax = s->pts[2 * j], ay = s->pts[2 * j + 1];
            double dx = s->pts[2 * j + 2] - ax, dy = s->pts[2 * j + 3] - ay;
            double l2 = dx * dx + dy * dy;
            double t = l2 > 0 ? ((x - ax) * dx + (y - ay) * dy) / l2 : 0;
            t = t < 0 ? 0 : (t > 1 ? 1 : t);
            double px = ax + t * dx, py = ay + t * dy;
            double d = hypot(px - x, py - y);
            if (d <= bd)
            {
                best = s;
                bd = d;
                *cx = px;
                *cy = py;
            }
        }
    }
    return best;
}
