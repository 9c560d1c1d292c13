/* Stand-in for the UnityInterfaces library: BSP-tree CSG (union, subtraction) on convex polygons. */
#include <stdlib.h>
#include <string.h>
#include <math.h>
#include "bsp.h"

enum { COPLANAR = 0, FRONT = 1, BACK = 2, SPANNING = 3 };

typedef struct BNode
{
    double n[3], w;
    int has;
    struct BNode *front, *back;
    BList polys;
} BNode;

double bsp_eps = 1e-3;

void bsp_push(BList *l, BPoly p)
{
    if (l->n == l->cap)
    {
        l->cap = l->cap ? l->cap * 2 : 16;
        l->a = realloc(l->a, sizeof(BPoly) * l->cap);
    }
    l->a[l->n++] = p;
}

void bsp_free_list(BList *l)
{
    for (int i = 0; i < l->n; i++)
    {
        free(l->a[i].v);
    }
    free(l->a);
    l->a = NULL;
    l->n = l->cap = 0;
}

static void append(BList *dst, BList *src)
{
    for (int i = 0; i < src->n; i++)
    {
        bsp_push(dst, src->a[i]);
    }
    free(src->a);
    src->a = NULL;
    src->n = src->cap = 0;
}

/* Newell normal; returns 0 for a degenerate or non-planar polygon. */
int bsp_plane(BPoly *p)
{
    double n[3] = { 0, 0, 0 };
    for (int i = 0; i < p->n; i++)
    {
        const double *a = p->v[i].p, *b = p->v[(i + 1) % p->n].p;
        n[0] += (a[1] - b[1]) * (a[2] + b[2]);
        n[1] += (a[2] - b[2]) * (a[0] + b[0]);
        n[2] += (a[0] - b[0]) * (a[1] + b[1]);
    }
    double len = sqrt(n[0] * n[0] + n[1] * n[1] + n[2] * n[2]);
    if (len < 1e-12)
    {
        return 0;
    }
    for (int k = 0; k < 3; k++)
    {
        p->nrm[k] = n[k] / len;
    }
    p->w = p->nrm[0] * p->v[0].p[0] + p->nrm[1] * p->v[0].p[1] + p->nrm[2] * p->v[0].p[2];
    /* A sliver whose normal is rounding noise does not hold its own points: no plane (else the
       tree would split it without end). */
    for (int i = 1; i < p->n; i++)
    {
        if (fabs(p->nrm[0] * p->v[i].p[0] + p->nrm[1] * p->v[i].p[1] + p->nrm[2] * p->v[i].p[2] - p->w) > bsp_eps)
        {
            return 0;
        }
    }
    return 1;
}

static void flip(BPoly *p)
{
    for (int i = 0, j = p->n - 1; i < j; i++, j--)
    {
        BVert t = p->v[i];
        p->v[i] = p->v[j];
        p->v[j] = t;
    }
    for (int k = 0; k < 3; k++)
    {
        p->nrm[k] = -p->nrm[k];
    }
    p->w = -p->w;
}

static void split(const double *n, double w, BPoly *p, BList *cf, BList *cb, BList *f, BList *b)
{
    int type = 0;
    int *types = malloc(sizeof(int) * p->n);
    for (int i = 0; i < p->n; i++)
    {
        double t = n[0] * p->v[i].p[0] + n[1] * p->v[i].p[1] + n[2] * p->v[i].p[2] - w;
        types[i] = t < -bsp_eps ? BACK : t > bsp_eps ? FRONT : COPLANAR;
        type |= types[i];
    }
    if (type == COPLANAR)
    {
        bsp_push(n[0] * p->nrm[0] + n[1] * p->nrm[1] + n[2] * p->nrm[2] > 0 ? cf : cb, *p);
    }
    else if (type == FRONT)
    {
        bsp_push(f, *p);
    }
    else if (type == BACK)
    {
        bsp_push(b, *p);
    }
    else
    {
        BPoly fp = *p, bp = *p;
        fp.v = malloc(sizeof(BVert) * p->n * 2);
        bp.v = malloc(sizeof(BVert) * p->n * 2);
        fp.n = bp.n = 0;
        for (int i = 0; i < p->n; i++)
        {
            int j = (i + 1) % p->n;
            BVert *vi = &p->v[i], *vj = &p->v[j];
            if (types[i] != BACK)
            {
                fp.v[fp.n++] = *vi;
            }
            if (types[i] != FRONT)
            {
                bp.v[bp.n++] = *vi;
            }
            if ((types[i] | types[j]) == SPANNING)
            {
                double di = n[0] * vi->p[0] + n[1] * vi->p[1] + n[2] * vi->p[2];
                double dj = n[0] * vj->p[0] + n[1] * vj->p[1] + n[2] * vj->p[2];
                double t = (w - di) / (dj - di);
                BVert v;
                for (int k = 0; k < 3; k++)
                {
                    v.p[k] = vi->p[k] + (vj->p[k] - vi->p[k]) * t;
                }
                for (int k = 0; k < 2; k++)
                {
                    v.uv[k] = vi->uv[k] + (vj->uv[k] - vi->uv[k]) * t;
                }
                fp.v[fp.n++] = v;
                bp.v[bp.n++] = v;
            }
        }
        if (fp.n >= 3)
        {
            bsp_push(f, fp);
        }
        else
        {
            free(fp.v);
        }
        if (bp.n >= 3)
        {
            bsp_push(b, bp);
        }
        else
        {
            free(bp.v);
        }
        free(p->v);
    }
    free(types);
}

static void build(BNode *nd, BList *in)
{
    if (in->n == 0)
    {
        free(in->a);
        return;
    }
    int first = 0;
    if (!nd->has)
    {
        memcpy(nd->n, in->a[0].nrm, sizeof(nd->n));
        nd->w = in->a[0].w;
        nd->has = 1;
        /* The polygon that gives the plane lies in it, even where rounding puts a corner past
           bsp_eps: split, its pieces would carry the same plane down without end. */
        bsp_push(&nd->polys, in->a[0]);
        first = 1;
    }
    BList f = { 0 }, b = { 0 };
    for (int i = first; i < in->n; i++)
    {
        split(nd->n, nd->w, &in->a[i], &nd->polys, &nd->polys, &f, &b);
    }
    free(in->a);
    if (f.n)
    {
        if (!nd->front)
        {
            nd->front = calloc(1, sizeof(BNode));
        }
        build(nd->front, &f);
    }
    if (b.n)
    {
        if (!nd->back)
        {
            nd->back = calloc(1, sizeof(BNode));
        }
        build(nd->back, &b);
    }
}

/* Keeps the parts of in that lie outside the solid of nd. */
static void clip_polys(BNode *nd, BList *in, BList *out)
{
    if (!nd->has)
    {
        append(out, in);
        return;
    }
    BList f = { 0 }, b = { 0 };
    for (int i = 0; i < in->n; i++)
    {
        split(nd->n, nd->w, &in->a[i], &f, &b, &f, &b);
    }
    free(in->a);
    in->a = NULL;
    in->n = in->cap = 0;
    if (nd->front)
    {
        clip_polys(nd->front, &f, out);
    }
    else
    {
        append(out, &f);
    }
    if (nd->back)
    {
        clip_polys(nd->back, &b, out);
    }
    else
    {
        bsp_free_list(&b);
    }
}

static void clip_to(BNode *a, BNode *b)
{
    BList out = { 0 };
    clip_polys(b, &a->polys, &out);
    a->polys = out;
    if (a->front)
    {
        clip_to(a->front, b);
    }
    if (a->back)
    {
        clip_to(a->back, b);
    }
}

static void invert(BNode *nd)
{
    for (int i = 0; i < nd->polys.n; i++)
    {
        flip(&nd->polys.a[i]);
    }
    for (int k = 0; k < 3; k++)
    {
        nd->n[k] = -nd->n[k];
    }
    nd->w = -nd->w;
    if (nd->front)
    {
        invert(nd->front);
    }
    if (nd->back)
    {
        invert(nd->back);
    }
    BNode *t = nd->front;
    nd->front = nd->back;
    nd->back = t;
}

/* Moves every polygon of the tree into out and frees the tree. */
static void take_all(BNode *nd, BList *out)
{
    append(out, &nd->polys);
    if (nd->front)
    {
        take_all(nd->front, out);
    }
    if (nd->back)
    {
        take_all(nd->back, out);
    }
    free(nd);
}

static void bounds(BList *l, double *mn, double *mx)
{
    for (int k = 0; k < 3; k++)
    {
        mn[k] = 1e300;
        mx[k] = -1e300;
    }
    for (int i = 0; i < l->n; i++)
    {
        for (int j = 0; j < l->a[i].n; j++)
        {
            for (int k = 0; k < 3; k++)
            {
                mn[k] = fmin(mn[k], l->a[i].v[j].p[k]);
                mx[k] = fmax(mx[k], l->a[i].v[j].p[k]);
            }
        }
    }
}

static int disjoint(BList *a, BList *b)
{
    double amn[3], amx[3], bmn[3], bmx[3];
    bounds(a, amn, amx);
    bounds(b, bmn, bmx);
    for (int k = 0; k < 3; k++)
    {
        if (amn[k] > bmx[k] + bsp_eps || bmn[k] > amx[k] + bsp_eps)
        {
            return 1;
        }
    }
    return 0;
}

/* a and b are consumed; out receives the boundary of the result. */
void bsp_union(BList *a, BList *b, BList *out)
{
    if (a->n == 0 || b->n == 0 || disjoint(a, b))
    {
        append(out, a);
        append(out, b);
        return;
    }
    BNode *A = calloc(1, sizeof(BNode)), *B = calloc(1, sizeof(BNode));
    build(A, a);
    build(B, b);
    clip_to(A, B);
    clip_to(B, A);
    invert(B);
    clip_to(B, A);
    invert(B);
    BList tmp = { 0 };
    take_all(B, &tmp);
    build(A, &tmp);
    take_all(A, out);
    a->a = b->a = NULL;
    a->n = b->n = a->cap = b->cap = 0;
}

void bsp_subtract(BList *a, BList *b, BList *out)
{
    if (a->n == 0 || b->n == 0 || disjoint(a, b))
    {
        append(out, a);
        bsp_free_list(b);
        return;
    }
    BNode *A = calloc(1, sizeof(BNode)), *B = calloc(1, sizeof(BNode));
    build(A, a);
    build(B, b);
    invert(A);
    clip_to(A, B);
    clip_to(B, A);
    invert(B);
    clip_to(B, A);
    invert(B);
    BList tmp = { 0 };
    take_all(B, &tmp);
    build(A, &tmp);
    invert(A);
    take_all(A, out);
    a->a = b->a = NULL;
    a->n = b->n = a->cap = b->cap = 0;
}
