/* Stand-in for VisionAPI's 2D wall operation layer: rooms (rings) found as faces of the wall graph. */
#include <stdlib.h>
#include <string.h>
#include <math.h>
#include "wall.h"

typedef struct
{
    WallLoop loop;
    double area;
    int comp;
    WallGpcVertex *poly;
    int npoly;
    WallLoop *holes;
    int nholes;
    int *ids;           /* sorted outline segment ids */
    WallRing *ring;
} WallFace;

typedef struct
{
    int *adjStart, *adjEdge, *adjTo;
    int *disc, *low, *comp;
    char *bridge;
    int timer;
} WallGraph;

static void wall_bridges(WallGraph *g, int v, int parentEdge, int comp)
{
    g->disc[v] = g->low[v] = ++g->timer;
    g->comp[v] = comp;
    for (int k = g->adjStart[v]; k < g->adjStart[v + 1]; k++)
    {
        int e = g->adjEdge[k], w = g->adjTo[k];
        if (e == parentEdge)
        {
            continue;
        }
        if (g->disc[w])
        {
            if (g->disc[w] < g->low[v])
            {
                g->low[v] = g->disc[w];
            }
        }
        else
        {
            wall_bridges(g, w, e, comp);
            if (g->low[w] < g->low[v])
            {
                g->low[v] = g->low[w];
            }
            if (g->low[w] > g->disc[v])
            {
                g->bridge[e] = 1;
            }
        }
    }
}

static int wall_int_cmp(const void *a, const void *b)
{
    int x = *(const int *)a, y = *(const int *)b;
    return x < y ? -1 : x > y;
}

static int wall_point_in(const WallGpcVertex *p, int n, double x, double y)
{
    int in = 0;
    for (int i = 0, j = n - 1; i < n; j = i++)
    {
        if ((p[i].y > y) != (p[j].y > y) && x < (p[j].x - p[i].x) * (y - p[i].y) / (p[j].y - p[i].y) + p[i].x)
        {
            in = !in;
        }
    }
    return in;
}

static WallFace *wall_gpc_face_points(WallFace *f)
{
    int n = 0;
    for (int i = 0; i < f->loop.n; i++)
    {
        n += f->loop.segs[i]->npts - 1;
    }
    f->poly = malloc(sizeof(WallGpcVertex) * (size_t)(n + 1));
    int k = 0;
    for (int i = 0; i < f->loop.n; i++)
    {
        WallSeg *s = f->loop.segs[i];
        for (int j = 0; j < s->npts - 1; j++)
        {
            int p = f->loop.fwd[i] ? j : s->npts - 1 - j;
            f->poly[k].x = s->pts[2 * p];
            f->poly[k].y = s->pts[2 * p + 1];
            k++;
        }
    }
    f->npoly = k;
    double a = 0;
    for (int i = 0; i < k; i++)
    {
        int j = (i + 1) % k;
        a += f->poly[i].x * f->poly[j].y - f->poly[j].x * f->poly[i].y;
    }
    f->area = a * 0.5;
    return f;
}

static int *wall_loop_ids(const WallLoop *l)
{
    int *ids = malloc(sizeof(int) * (size_t)(l->n + 1));
    for (int i = 0; i < l->n; i++)
    {
        ids[i] = l->segs[i]->id;
    }
    qsort(ids, (size_t)l->n, sizeof(int), wall_int_cmp);
    return ids;
}

static int wall_common(const int *a, int na, const int *b, int nb)
{
    int i = 0, j = 0, c = 0;
    while (i < na && j < nb)
    {
        if (a[i] == b[j])
        {
            c++;
            i++;
            j++;
        }
        else if (a[i] < b[j])
        {
            i++;
        }
        else
        {
            j++;
        }
    }
    return c;
}

static void wall_ring_set(WallRing *r, WallFace *f)
{
    free(r->outer.segs);
    free(r->outer.fwd);
    for (int h = 0; h < r->nholes; h++)
    {
        free(r->holes[h].segs);
        free(r->holes[h].fwd);
    }
    free(r->holes);
    r->outer = f->loop;
    r->holes = f->holes;
    r->nholes = r->capholes = f->nholes;
    memset(&f->loop, 0, sizeof(WallLoop));
    f->holes = NULL;
    f->nholes = 0;
}

/*
 * Faces come from walking half-edges: from u->v continue with the edge that comes just before
 * v->u in v's CCW order, which keeps the face on the left. Bridges (dangling walls and walls that
 * only join two separate loops) bound no room and are left out. Bounded faces (positive area)
 * are rooms; a component's outer face (negative area) becomes a hole of the smallest room of
 * another component that contains it. A room keeps its ring (id and address) when its outline
 * segment set is unchanged, or else when it shares at least half of it (split piece, arc swap).
 */
void wall_update_rings(WallLayer *L, int moved)
{
    int nv = L->verts.n, ne = L->segs.n;
    for (int i = 0; i < nv; i++)
    {
        ((WallVertex *)L->verts.items[i])->mark = i;
    }
    WallGraph g;
    memset(&g, 0, sizeof(g));
    g.adjStart = calloc((size_t)nv + 1, sizeof(int));
    g.adjEdge = malloc(sizeof(int) * (size_t)(2 * ne + 1));
    g.adjTo = malloc(sizeof(int) * (size_t)(2 * ne + 1));
    g.disc = calloc((size_t)nv + 1, sizeof(int));
    g.low = calloc((size_t)nv + 1, sizeof(int));
    g.comp = calloc((size_t)nv + 1, sizeof(int));
    g.bridge = calloc((size_t)ne + 1, 1);
    for (int e = 0; e < ne; e++)
    {
        WallSeg *s = L->segs.items[e];
        g.adjStart[s->v0->mark + 1]++;
        g.adjStart[s->v1->mark + 1]++;
    }
    for (int i = 0; i < nv; i++)
    {
        g.adjStart[i + 1] += g.adjStart[i];
    }
    int *fill = calloc((size_t)nv + 1, sizeof(int));
    for (int e = 0; e < ne; e++)
    {
        WallSeg *s = L->segs.items[e];
        int a = s->v0->mark, b = s->v1->mark;
        int ka = g.adjStart[a] + fill[a]++, kb = g.adjStart[b] + fill[b]++;
        g.adjEdge[ka] = e;
        g.adjTo[ka] = b;
        g.adjEdge[kb] = e;
        g.adjTo[kb] = a;
    }
    int ncomp = 0;
    for (int v = 0; v < nv; v++)
    {
        if (!g.disc[v])
        {
            wall_bridges(&g, v, -1, ++ncomp);
        }
    }

    /* outgoing half-edges per vertex, CCW by the direction they leave the vertex */
    int nh = 2 * ne;
    double *ang = malloc(sizeof(double) * (size_t)(nh + 1));
    int *order = malloc(sizeof(int) * (size_t)(nh + 1));
    int *pos = malloc(sizeof(int) * (size_t)(nh + 1));
    char *seen = calloc((size_t)nh + 1, 1);
    memset(fill, 0, sizeof(int) * (size_t)(nv + 1));
    for (int h = 0; h < nh; h++)
    {
        WallSeg *s = L->segs.items[h / 2];
        double *p = s->pts;
        int n = s->npts;
        ang[h] = (h & 1) ? atan2(p[2 * n - 3] - p[2 * n - 1], p[2 * n - 4] - p[2 * n - 2]) : atan2(p[3] - p[1], p[2] - p[0]);
    }
    for (int h = 0; h < nh; h++)
    {
        if (g.bridge[h / 2])
        {
            continue;
        }
        WallSeg *s = L->segs.items[h / 2];
        int o = (h & 1) ? s->v1->mark : s->v0->mark;
        /* insertion into the origin's slot range, kept sorted by angle */
        int base = g.adjStart[o], k = fill[o]++;
        while (k > 0 && ang[order[base + k - 1]] > ang[h])
        {
            order[base + k] = order[base + k - 1];
            k--;
        }
        order[base + k] = h;
    }
    for (int v = 0; v < nv; v++)
    {
        for (int k = 0; k < fill[v]; k++)
        {
            pos[order[g.adjStart[v] + k]] = k;
        }
    }

    WallFace *faces = NULL;
    int nf = 0, capf = 0;
    for (int h0 = 0; h0 < nh; h0++)
    {
        if (g.bridge[h0 / 2] || seen[h0])
        {
            continue;
        }
        WallFace f;
        memset(&f, 0, sizeof(f));
        int h = h0, guard = 0;
        do
        {
            seen[h] = 1;
            WallSeg *s = L->segs.items[h / 2];
            wall_loop_push(&f.loop, s, !(h & 1));
            int twin = h ^ 1;
            int v = (h & 1) ? s->v0->mark : s->v1->mark;
            int cnt = fill[v];
            h = order[g.adjStart[v] + (pos[twin] - 1 + cnt) % cnt];
        } while (h != h0 && ++guard <= nh);
        f.comp = g.comp[((WallVertex *)wall_loop_vert(&f.loop, 0))->mark];
        wall_gpc_face_points(&f);
        if (nf == capf)
        {
            capf = capf ? capf * 2 : 16;
            faces = realloc(faces, sizeof(WallFace) * (size_t)capf);
        }
        faces[nf++] = f;
    }

    /* outer faces become holes of the smallest room of another component around them */
    for (int i = 0; i < nf; i++)
    {
        if (faces[i].area > 1e-9)
        {
            continue;
        }
        WallVertex *t = wall_loop_vert(&faces[i].loop, 0);
        int best = -1;
        for (int j = 0; j < nf; j++)
        {
            if (faces[j].area > 1e-9 && faces[j].comp != faces[i].comp
                && wall_point_in(faces[j].poly, faces[j].npoly, t->x, t->y)
                && (best < 0 || faces[j].area < faces[best].area))
            {
                best = j;
            }
        }
        if (best >= 0)
        {
            WallFace *r = &faces[best];
            r->holes = realloc(r->holes, sizeof(WallLoop) * (size_t)(r->nholes + 1));
            r->holes[r->nholes++] = faces[i].loop;
            memset(&faces[i].loop, 0, sizeof(WallLoop));
        }
    }

    int nold = L->rings.n;
    WallRing **old = malloc(sizeof(WallRing *) * (size_t)(nold + 1));
    int **oldIds = malloc(sizeof(int *) * (size_t)(nold + 1));
    char *taken = calloc((size_t)nold + 1, 1);
    for (int i = 0; i < nold; i++)
    {
        old[i] = L->rings.items[i];
        oldIds[i] = wall_loop_ids(&old[i]->outer);
    }
    for (int i = 0; i < nf; i++)
    {
        if (faces[i].area <= 1e-9)
        {
            continue;
        }
        faces[i].ids = wall_loop_ids(&faces[i].loop);
        for (int j = 0; j < nold && !faces[i].ring; j++)
        {
            if (!taken[j] && old[j]->outer.n == faces[i].loop.n
                && memcmp(oldIds[j], faces[i].ids, sizeof(int) * (size_t)faces[i].loop.n) == 0)
            {
                faces[i].ring = old[j];
                taken[j] = 1;
            }
        }
    }
    for (;;)
    {
        double bestScore = 0.5 - 1e-9;
        int bi = -1, bj = -1;
        for (int i = 0; i < nf; i++)
        {
            if (faces[i].area <= 1e-9 || faces[i].ring)
            {
                continue;
            }
            for (int j = 0; j < nold; j++)
            {
                if (taken[j])
                {
                    continue;
                }
                int c = wall_common(faces[i].ids, faces[i].loop.n, oldIds[j], old[j]->outer.n);
                double score = (double)c / (faces[i].loop.n + old[j]->outer.n - c);
                if (score > bestScore)
                {
                    bestScore = score;
                    bi = i;
                    bj = j;
                }
            }
        }
        if (bi < 0)
        {
            break;
        }
        faces[bi].ring = old[bj];
        taken[bj] = 1;
    }

    int kept = 0;
    for (int j = 0; j < nold; j++)
    {
        if (!taken[j])
        {
            wall_kill_ring(L, old[j]);
        }
        else
        {
            kept++;
        }
    }
    for (int i = 0; i < nf; i++)
    {
        if (faces[i].area <= 1e-9)
        {
            continue;
        }
        if (!faces[i].ring)
        {
            faces[i].ring = wall_ring_new(wall_new_id(L));
            wall_vec_push(&L->rings, faces[i].ring);
            L->events |= WALL_EV_RING_ADD;
        }
        wall_ring_set(faces[i].ring, &faces[i]);
    }
    if (moved && kept)
    {
        L->events |= WALL_EV_RING_MOVE;
    }
    for (int i = 0; i < L->rings.n; i++)
    {
        wall_ring_finish(L->rings.items[i]);
    }
    wall_link_ring_ids(L);

    for (int i = 0; i < nf; i++)
    {
        free(faces[i].loop.segs);
        free(faces[i].loop.fwd);
        for (int h = 0; h < faces[i].nholes; h++)
        {
            free(faces[i].holes[h].segs);
            free(faces[i].holes[h].fwd);
        }
        free(faces[i].holes);
        free(faces[i].poly);
        free(faces[i].ids);
    }
    for (int j = 0; j < nold; j++)
    {
        free(oldIds[j]);
    }
    free(faces);
    free(old);
    free(oldIds);
    free(taken);
    free(ang);
    free(order);
    free(pos);
    free(seen);
    free(fill);
    free(g.adjStart);
    free(g.adjEdge);
    free(g.adjTo);
    free(g.disc);
    free(g.low);
    free(g.comp);
    free(g.bridge);
}
