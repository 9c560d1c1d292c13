/* Stand-in for VisionAPI's 2D wall operation layer: edits (add, split, delete, move, arcs, mirror). */
#include <stdlib.h>
#include <string.h>
#include <math.h>
#include "wall.h"

static double wall_dist_piece(double px, double py, double ax, double ay, double bx, double by, double *t)
{
    double dx = bx - ax, dy = by - ay, l2 = dx * dx + dy * dy;
    double u = l2 > 0 ? ((px - ax) * dx + (py - ay) * dy) / l2 : 0;
    u = u < 0 ? 0 : (u > 1 ? 1 : u);
    if (t)
    {
        *t = u;
    }
    return hypot(ax + u * dx - px, ay + u * dy - py);
}

/* Contact points of two pieces (crossing, or an end within tol of the other piece); a contact is
   allowed only at one of the shared points. */
static int wall_piece_conflict(const double *a, const double *b, const double *shared, int nshared, double tol)
{
    double c[10];
    int nc = 0;
    double dax = a[2] - a[0], day = a[3] - a[1], dbx = b[2] - b[0], dby = b[3] - b[1];
    double den = dax * dby - day * dbx;
    if (fabs(den) > 1e-12)
    {
        double wx = b[0] - a[0], wy = b[1] - a[1];
        double t = (wx * dby - wy * dbx) / den, u = (wx * day - wy * dax) / den;
        if (t >= 0 && t <= 1 && u >= 0 && u <= 1)
        {
            c[nc++] = a[0] + t * dax;
            c[nc++] = a[1] + t * day;
        }
    }
    for (int k = 0; k < 2; k++)
    {
        if (wall_dist_piece(a[2 * k], a[2 * k + 1], b[0], b[1], b[2], b[3], NULL) < tol)
        {
            c[nc++] = a[2 * k];
            c[nc++] = a[2 * k + 1];
        }
        if (wall_dist_piece(b[2 * k], b[2 * k + 1], a[0], a[1], a[2], a[3], NULL) < tol)
        {
            c[nc++] = b[2 * k];
            c[nc++] = b[2 * k + 1];
        }
    }
    for (int i = 0; i < nc; i += 2)
    {
        int ok = 0;
        for (int k = 0; k < nshared && !ok; k++)
        {
            ok = hypot(c[i] - shared[2 * k], c[i + 1] - shared[2 * k + 1]) < tol;
        }
        if (!ok)
        {
            return 1;
        }
    }
    return 0;
}

static void wall_bbox(const WallSeg *s, double *bb)
{
    bb[0] = bb[2] = s->pts[0];
    bb[1] = bb[3] = s->pts[1];
    for (int i = 1; i < s->npts; i++)
    {
        double x = s->pts[2 * i], y = s->pts[2 * i + 1];
        bb[0] = x < bb[0] ? x : bb[0];
        bb[1] = y < bb[1] ? y : bb[1];
        bb[2] = x > bb[2] ? x : bb[2];
        bb[3] = y > bb[3] ? y : bb[3];
    }
}

static int wall_seg_conflict(const WallSeg *s, const WallSeg *t, double tol)
{
    double ba[4], bb[4];
    wall_bbox(s, ba);
    wall_bbox(t, bb);
    if (ba[0] > bb[2] + tol || bb[0] > ba[2] + tol || ba[1] > bb[3] + tol || bb[1] > ba[3] + tol)
    {
        return 0;
    }
    double shared[4];
    int ns = 0;
    WallVertex *se[2] = { s->v0, s->v1 };
    for (int k = 0; k < 2; k++)
    {
        if (se[k] == t->v0 || se[k] == t->v1)
        {
            shared[2 * ns] = se[k]->x;
            shared[2 * ns + 1] = se[k]->y;
            ns++;
        }
    }
    if (ns == 2 && !s->ctrl && !t->ctrl)
    {
        return 1;
    }
    for (int i = 0; i + 1 < s->npts; i++)
    {
        for (int j = 0; j + 1 < t->npts; j++)
        {
            if (wall_piece_conflict(s->pts + 2 * i, t->pts + 2 * j, shared, ns, tol))
            {
                return 1;
            }
        }
    }
    return 0;
}

/* A segment is valid if it is longer than tol and touches other segments only at shared ends. */
static int wall_seg_valid(WallLayer *L, const WallSeg *s, const WallSeg *skip)
{
    if (hypot(s->v1->x - s->v0->x, s->v1->y - s->v0->y) < L->tol || s->v0 == s->v1)
    {
        return 0;
    }
    for (int i = 0; i < L->segs.n; i++)
    {
        WallSeg *t = L->segs.items[i];
        if (t != s && t != skip && wall_seg_conflict(s, t, L->tol))
        {
            return 0;
        }
    }
    return 1;
}

static void wall_finish(WallLayer *L, int moved)
{
    wall_rebuild(L);
    wall_update_rings(L, moved);
    wall_notify(L, 0);
}

static WallVertex *wall_add_vertex(WallLayer *L, double x, double y)
{
    WallVertex *v = wall_vertex_new(x, y, wall_new_id(L));
    wall_vec_push(&L->verts, v);
    L->events |= WALL_EV_POINT_ADD;
    return v;
}

static WallSeg *wall_add_seg(WallLayer *L, WallVertex *a, WallVertex *b, WallVertex *ctrl, int sides)
{
    WallSeg *s = wall_seg_new(a, b, ctrl, wall_new_id(L), sides);
    wall_vec_push(&L->segs, s);
    L->events |= WALL_EV_SEG_ADD;
    return s;
}

/* Splits a straight segment: it keeps its id up to the new vertex, the rest is a new segment
   appended last. */
WallSeg *wall_split(WallLayer *L, WallSeg *s, double x, double y)
{
    if (s->ctrl)
    {
        return NULL;
    }
    double t;
    double len = hypot(s->v1->x - s->v0->x, s->v1->y - s->v0->y);
    wall_dist_piece(x, y, s->v0->x, s->v0->y, s->v1->x, s->v1->y, &t);
    if (t * len < L->tol || (1 - t) * len < L->tol)
    {
        return NULL;
    }
    WallVertex *v = wall_add_vertex(L, s->v0->x + t * (s->v1->x - s->v0->x), s->v0->y + t * (s->v1->y - s->v0->y));
    WallVertex *end = s->v1;
    s->v1 = v;
    wall_seg_geometry(s);
    L->events |= WALL_EV_SEG_MOVE;
    return wall_add_seg(L, v, end, NULL, 2);
}

/* Snaps a point to a vertex, else onto a straight segment (splitting it); NULL on an arc. */
static WallVertex *wall_snap(WallLayer *L, double x, double y, int create)
{
    WallVertex *v = wall_vertex_near(L, x, y, L->tol, 0);
    if (v)
    {
        return v;
    }
    double cx, cy;
    WallSeg *s = wall_seg_near(L, x, y, L->tol, &cx, &cy);
    if (s)
    {
        if (s->ctrl || !create)
        {
            return NULL;
        }
        WallSeg *n = wall_split(L, s, cx, cy);
        return n ? n->v0 : NULL;
    }
    return create ? wall_add_vertex(L, x, y) : NULL;
}

typedef struct
{
    WallVertex *v;
    double t;
} WallOnLine;

static int wall_online_cmp(const void *a, const void *b)
{
    double x = ((const WallOnLine *)a)->t, y = ((const WallOnLine *)b)->t;
    return x < y ? -1 : x > y;
}

/* Adds a wall: ends snap to vertices or segments, crossed walls are split, pieces that already
   exist (collinear overlap) are not doubled. Returns the number of new segments. */
int wall_add_line(WallLayer *L, double ax, double ay, double bx, double by)
{
    double tol = L->tol;
    if (hypot(bx - ax, by - ay) < tol)
    {
        return 0;
    }
    /* where the ends would land, without changing anything yet */
    double e[4] = { ax, ay, bx, by };
    for (int k = 0; k < 2; k++)
    {
        WallVertex *v = wall_vertex_near(L, e[2 * k], e[2 * k + 1], tol, 0);
        double cx, cy;
        if (v)
        {
            e[2 * k] = v->x;
            e[2 * k + 1] = v->y;
        }
        else if (wall_seg_near(L, e[2 * k], e[2 * k + 1], tol, &cx, &cy))
        {
            e[2 * k] = cx;
            e[2 * k + 1] = cy;
        }
    }
    if (hypot(e[2] - e[0], e[3] - e[1]) < tol)
    {
        return 0;
    }
    /* arcs are not split: a line touching one other than at its ends is refused */
    for (int i = 0; i < L->segs.n; i++)
    {
        WallSeg *s = L->segs.items[i];
        if (!s->ctrl)
        {
            continue;
        }
        double shared[4];
        int ns = 0;
        for (int k = 0; k < 2; k++)
        {
            if (hypot(s->v0->x - e[2 * k], s->v0->y - e[2 * k + 1]) < tol)
            {
                shared[2 * ns] = s->v0->x;
                shared[2 * ns + 1] = s->v0->y;
                ns++;
            }
            else if (hypot(s->v1->x - e[2 * k], s->v1->y - e[2 * k + 1]) < tol)
            {
                shared[2 * ns] = s->v1->x;
                shared[2 * ns + 1] = s->v1->y;
                ns++;
            }
        }
        for (int j = 0; j + 1 < s->npts; j++)
        {
            if (wall_piece_conflict(e, s->pts + 2 * j, shared, ns, tol))
            {
                return 0;
            }
        }
    }
    WallVertex *p = wall_snap(L, ax, ay, 1);
    WallVertex *q = p ? wall_snap(L, bx, by, 1) : NULL;
    if (!p || !q || p == q)
    {
        wall_drop_orphans(L);
        return 0;
    }
    double px = p->x, py = p->y, dx = q->x - px, dy = q->y - py;
    double len = hypot(dx, dy);
    int n0 = L->segs.n;
    for (int i = 0; i < n0; i++)
    {
        WallSeg *s = L->segs.items[i];
        if (s->ctrl || s->v0 == p || s->v0 == q || s->v1 == p || s->v1 == q)
        {
            continue;
        }
        double sx = s->v1->x - s->v0->x, sy = s->v1->y - s->v0->y;
        double den = dx * sy - dy * sx;
        if (fabs(den) < 1e-12)
        {
            continue;
        }
        double wx = s->v0->x - px, wy = s->v0->y - py;
        double t = (wx * sy - wy * sx) / den, u = (wx * dy - wy * dx) / den;
        double slen = hypot(sx, sy);
        if (t * len > tol && (1 - t) * len > tol && u * slen > tol && (1 - u) * slen > tol)
        {
            wall_split(L, s, px + t * dx, py + t * dy);
        }
    }
    WallOnLine *on = malloc(sizeof(WallOnLine) * (size_t)(L->verts.n + 2));
    int non = 0;
    for (int i = 0; i < L->verts.n; i++)
    {
        WallVertex *v = L->verts.items[i];
        double t;
        if (v->ctrl)
        {
            continue;
        }
        if (v == p || v == q || wall_dist_piece(v->x, v->y, px, py, q->x, q->y, &t) < tol)
        {
            on[non].v = v;
            on[non].t = v == p ? -1 : (v == q ? 2 : t);
            non++;
        }
    }
    qsort(on, (size_t)non, sizeof(WallOnLine), wall_online_cmp);
    int made = 0;
    for (int i = 0; i + 1 < non; i++)
    {
        if (on[i].v != on[i + 1].v && !wall_line_between(L, on[i].v, on[i + 1].v))
        {
            wall_add_seg(L, on[i].v, on[i + 1].v, NULL, 2);
            made++;
        }
    }
    free(on);
    wall_drop_orphans(L);
    return made;
}

static int wall_degree(WallLayer *L, WallVertex *v, WallSeg **out, int max)
{
    int n = 0;
    for (int i = 0; i < L->segs.n; i++)
    {
        WallSeg *s = L->segs.items[i];
        if (s->v0 == v || s->v1 == v)
        {
            if (n < max)
            {
                out[n] = s;
            }
            n++;
        }
    }
    return n;
}

/* Removes plain vertices no segment uses any more and ctrl vertices whose arc is gone. */
void wall_drop_orphans(WallLayer *L)
{
    for (int i = 0; i < L->verts.n; i++)
    {
        ((WallVertex *)L->verts.items[i])->mark = 0;
    }
    for (int i = 0; i < L->segs.n; i++)
    {
        WallSeg *s = L->segs.items[i];
        s->v0->mark = s->v1->mark = 1;
        if (s->ctrl)
        {
            s->ctrl->mark = 1;
        }
    }
    for (int i = L->verts.n - 1; i >= 0; i--)
    {
        WallVertex *v = L->verts.items[i];
        if (!v->mark)
        {
            wall_kill_vertex(L, v);
        }
    }
}

void wall_delete_seg(WallLayer *L, WallSeg *s)
{
    wall_kill_seg(L, s);
    wall_drop_orphans(L);
}

/* A vertex that only joins two collinear straight walls is merged away (the first wall is
   stretched over it); any other vertex goes with all its walls. A ctrl vertex straightens its arc. */
void wall_delete_vertex(WallLayer *L, WallVertex *v)
{
    if (v->ctrl)
    {
        WallSeg *arc = wall_find_seg(L, v->curveId);
        if (arc && arc->ctrl == v)
        {
            WallVertex *a = arc->v0, *b = arc->v1;
            wall_kill_seg(L, arc);
            if (!wall_line_between(L, a, b))
            {
                WallSeg *line = wall_seg_new(a, b, NULL, 0, 2);
                if (wall_seg_valid(L, line, NULL))
                {
                    line->id = wall_new_id(L);
                    wall_vec_push(&L->segs, line);
                    L->events |= WALL_EV_SEG_ADD;
                }
                else
                {
                    wall_seg_free(line);
                }
            }
        }
        wall_kill_vertex(L, v);
        wall_drop_orphans(L);
        return;
    }
    WallSeg *inc[2];
    int n = wall_degree(L, v, inc, 2);
    if (n == 2 && !inc[0]->ctrl && !inc[1]->ctrl)
    {
        WallVertex *a = inc[0]->v0 == v ? inc[0]->v1 : inc[0]->v0;
        WallVertex *b = inc[1]->v0 == v ? inc[1]->v1 : inc[1]->v0;
        double ux = a->x - v->x, uy = a->y - v->y, wx = b->x - v->x, wy = b->y - v->y;
        double cosang = (ux * wx + uy * wy) / (hypot(ux, uy) * hypot(wx, wy));
        if (cosang < -0.9999 && !wall_line_between(L, a, b))
        {
            if (inc[0]->v0 == v)
            {
                inc[0]->v0 = b;
            }
            else
            {
                inc[0]->v1 = b;
            }
            wall_seg_geometry(inc[0]);
            wall_kill_seg(L, inc[1]);
            wall_kill_vertex(L, v);
            L->events |= WALL_EV_SEG_MOVE;
            return;
        }
    }
    for (int i = L->segs.n - 1; i >= 0; i--)
    {
        WallSeg *s = L->segs.items[i];
        if (s->v0 == v || s->v1 == v)
        {
            wall_kill_seg(L, s);
        }
    }
    wall_kill_vertex(L, v);
    wall_drop_orphans(L);
}

/* Removes the ring's outline walls that no other room uses. */
void wall_delete_ring(WallLayer *L, WallRing *r)
{
    int n = r->outer.n;
    WallSeg **segs = malloc(sizeof(WallSeg *) * (size_t)(n + 1));
    memcpy(segs, r->outer.segs, sizeof(WallSeg *) * (size_t)n);
    for (int i = 0; i < n; i++)
    {
        if (!segs[i]->dead && segs[i]->nrings <= 1)
        {
            wall_kill_seg(L, segs[i]);
        }
    }
    free(segs);
    wall_drop_orphans(L);
}

/* Keeps an arc's ctrl point where it was relative to the chord. */
typedef struct
{
    WallVertex *v;
    double x, y;
} WallSaved;

typedef struct
{
    WallSeg *s;
    WallVertex *v0, *v1;
    double t, h;
    int sides;
} WallSavedSeg;

/*
 * Moves the given vertices (each to its own target) as one step. Arcs touching them keep their
 * ctrl point's place relative to the chord. A moved plain vertex that lands on another vertex is
 * merged into it. If any touched segment then crosses or overlaps another, everything is put back.
 */
static int wall_try_move(WallLayer *L, WallVertex **vs, const double *xy, int n, int events)
{
    int ns = 0, nsaved = 0;
    WallSavedSeg *ss = malloc(sizeof(WallSavedSeg) * (size_t)(L->segs.n + 1));
    WallSaved *sv = malloc(sizeof(WallSaved) * (size_t)(n + L->segs.n + 1));
    WallVertex **gone = malloc(sizeof(WallVertex *) * (size_t)(n + 1));
    int ngone = 0;
    for (int i = 0; i < L->verts.n; i++)
    {
        ((WallVertex *)L->verts.items[i])->mark = 0;
    }
    for (int k = 0; k < n; k++)
    {
        vs[k]->mark = 1;
        sv[nsaved].v = vs[k];
        sv[nsaved].x = vs[k]->x;
        sv[nsaved].y = vs[k]->y;
        nsaved++;
    }
    for (int i = 0; i < L->segs.n; i++)
    {
        WallSeg *s = L->segs.items[i];
        if (!(s->v0->mark || s->v1->mark || (s->ctrl && s->ctrl->mark)))
        {
            continue;
        }
        WallSavedSeg *p = &ss[ns++];
        p->s = s;
        p->v0 = s->v0;
        p->v1 = s->v1;
        p->sides = s->sides;
        p->t = p->h = 0;
        if (s->ctrl && !s->ctrl->mark)
        {
            double cx = s->v1->x - s->v0->x, cy = s->v1->y - s->v0->y, l2 = cx * cx + cy * cy;
            double rx = s->ctrl->x - s->v0->x, ry = s->ctrl->y - s->v0->y;
            p->t = (rx * cx + ry * cy) / l2;
            p->h = (cx * ry - cy * rx) / l2;
            sv[nsaved].v = s->ctrl;
            sv[nsaved].x = s->ctrl->x;
            sv[nsaved].y = s->ctrl->y;
            nsaved++;
        }
    }
    for (int k = 0; k < n; k++)
    {
        vs[k]->x = xy[2 * k];
        vs[k]->y = xy[2 * k + 1];
    }
    int ok = 1;
    for (int k = 0; k < n && ok; k++)
    {
        WallVertex *v = vs[k];
        if (v->ctrl)
        {
            continue;
        }
        WallVertex *w = NULL;
        for (int i = 0; i < L->verts.n; i++)
        {
            WallVertex *c = L->verts.items[i];
            if (!c->ctrl && !c->mark && hypot(c->x - v->x, c->y - v->y) < L->tol)
            {
                w = c;
            }
        }
        if (!w)
        {
            continue;
        }
        for (int i = 0; i < ns && ok; i++)
        {
            WallSeg *s = ss[i].s;
            if ((s->v0 == v && s->v1 == w) || (s->v1 == v && s->v0 == w))
            {
                ok = 0;
            }
            if (s->v0 == v)
            {
                s->v0 = w;
            }
            if (s->v1 == v)
            {
                s->v1 = w;
            }
        }
        gone[ngone++] = v;
    }
    for (int i = 0; i < ns; i++)
    {
        WallSeg *s = ss[i].s;
        if (s->ctrl && !s->ctrl->mark)
        {
            double cx = s->v1->x - s->v0->x, cy = s->v1->y - s->v0->y;
            s->ctrl->x = s->v0->x + ss[i].t * cx - ss[i].h * cy;
            s->ctrl->y = s->v0->y + ss[i].t * cy + ss[i].h * cx;
        }
        wall_seg_geometry(s);
    }
    for (int i = 0; i < ns && ok; i++)
    {
        ok = wall_seg_valid(L, ss[i].s, NULL);
    }
    if (!ok)
    {
        for (int i = 0; i < nsaved; i++)
        {
            sv[i].v->x = sv[i].x;
            sv[i].v->y = sv[i].y;
        }
        for (int i = 0; i < ns; i++)
        {
            ss[i].s->v0 = ss[i].v0;
            ss[i].s->v1 = ss[i].v1;
            wall_seg_geometry(ss[i].s);
        }
    }
    else
    {
        for (int i = 0; i < ngone; i++)
        {
            wall_kill_vertex(L, gone[i]);
        }
        L->events |= events;
    }
    free(ss);
    free(sv);
    free(gone);
    if (ok)
    {
        wall_finish(L, 1);
    }
    return ok;
}

int wall_move_vertex(WallLayer *L, WallVertex *v, double x, double y)
{
    if (v->ctrl)
    {
        return wall_move_ctrl(L, v, x, y, -1);
    }
    if (v->x == x && v->y == y)
    {
        return 0;
    }
    double xy[2] = { x, y };
    return wall_try_move(L, &v, xy, 1, WALL_EV_POINT_MOVE | WALL_EV_SEG_MOVE);
}

/* Moves a wall by d. An end joined to exactly one other straight wall slides along that wall,
   so the neighbour keeps its direction; other ends are translated. */
int wall_move_seg(WallLayer *L, WallSeg *s, double dx, double dy)
{
    if (hypot(dx, dy) < 1e-7)
    {
        return 0;
    }
    WallVertex *vs[3] = { s->v0, s->v1, s->ctrl };
    double xy[6];
    double ux = s->v1->x - s->v0->x, uy = s->v1->y - s->v0->y;
    for (int k = 0; k < 2; k++)
    {
        WallVertex *e = vs[k];
        WallSeg *inc[3];
        xy[2 * k] = e->x + dx;
        xy[2 * k + 1] = e->y + dy;
        if (wall_degree(L, e, inc, 3) != 2)
        {
            continue;
        }
        WallSeg *t = inc[0] == s ? inc[1] : inc[0];
        if (t->ctrl)
        {
            continue;
        }
        WallVertex *o = t->v0 == e ? t->v1 : t->v0;
        double tx = e->x - o->x, ty = e->y - o->y;
        double den = ux * ty - uy * tx;
        if (fabs(den) < 1e-6 * hypot(ux, uy) * hypot(tx, ty))
        {
            continue;
        }
        /* intersection of the moved wall's line with the neighbour's line */
        double wx = o->x - (e->x + dx), wy = o->y - (e->y + dy);
        double a = (wx * ty - wy * tx) / den;
        xy[2 * k] = e->x + dx + a * ux;
        xy[2 * k + 1] = e->y + dy + a * uy;
    }
    int n = 2;
    if (s->ctrl)
    {
        xy[4] = s->ctrl->x + dx;
        xy[5] = s->ctrl->y + dy;
        n = 3;
    }
    return wall_try_move(L, vs, xy, n, WALL_EV_POINT_MOVE | WALL_EV_SEG_MOVE);
}

static WallSeg *wall_arc_of(WallLayer *L, WallVertex *c)
{
    for (int i = 0; i < L->segs.n; i++)
    {
        WallSeg *s = L->segs.items[i];
        if (s->ctrl == c)
        {
            return s;
        }
    }
    return NULL;
}

static int wall_ctrl_ok(WallLayer *L, WallSeg *s, double x, double y)
{
    double d = wall_dist_piece(x, y, s->v0->x, s->v0->y, s->v1->x, s->v1->y, NULL);
    double cx = s->v1->x - s->v0->x, cy = s->v1->y - s->v0->y;
    double h = fabs(cx * (y - s->v0->y) - cy * (x - s->v0->x)) / hypot(cx, cy);
    return d >= L->tol && h >= L->tol;
}

int wall_move_ctrl(WallLayer *L, WallVertex *c, double x, double y, int sides)
{
    WallSeg *s = wall_arc_of(L, c);
    if (!s || !wall_ctrl_ok(L, s, x, y))
    {
        return 0;
    }
    double ox = c->x, oy = c->y;
    int os = s->sides;
    c->x = x;
    c->y = y;
    if (sides >= 2)
    {
        s->sides = sides;
    }
    wall_seg_geometry(s);
    if (!wall_seg_valid(L, s, NULL))
    {
        c->x = ox;
        c->y = oy;
        s->sides = os;
        wall_seg_geometry(s);
        return 0;
    }
    L->events |= WALL_EV_POINT_MOVE | WALL_EV_SEG_MOVE | WALL_EV_CURVE_UPDATE;
    wall_finish(L, 1);
    return 1;
}

/* Replaces a wall with an arc through ctrl (new arc id, appended last; new ctrl vertex). */
int wall_to_arc(WallLayer *L, WallSeg *s, double x, double y, int sides)
{
    if (!wall_ctrl_ok(L, s, x, y))
    {
        return 0;
    }
    if (sides < 2)
    {
        sides = 16;
    }
    WallVertex *c = wall_vertex_new(x, y, 0);
    WallSeg *arc = wall_seg_new(s->v0, s->v1, c, 0, sides);
    if (!wall_seg_valid(L, arc, s))
    {
        wall_seg_free(arc);
        wall_vertex_free(c);
        return 0;
    }
    wall_kill_seg(L, s);
    c->id = wall_new_id(L);
    arc->id = wall_new_id(L);
    c->curveId = arc->id;
    wall_vec_push(&L->verts, c);
    wall_vec_push(&L->segs, arc);
    L->events |= WALL_EV_POINT_ADD | WALL_EV_SEG_ADD | WALL_EV_CURVE_UPDATE;
    wall_finish(L, 0);
    return 1;
}

void wall_mirror(WallLayer *L, double cx, double cy, int flipX)
{
    for (int i = 0; i < L->verts.n; i++)
    {
        WallVertex *v = L->verts.items[i];
        if (flipX)
        {
            v->x = 2 * cx - v->x;
        }
        else
        {
            v->y = 2 * cy - v->y;
        }
    }
    L->events |= WALL_EV_POINT_MOVE | WALL_EV_SEG_MOVE;
    wall_finish(L, 1);
}
