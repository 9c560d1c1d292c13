/* Stand-in for the UnityInterfaces library: shared internal declarations of the house builder. */
#ifndef BSP_H
#define BSP_H
#include <stdint.h>

typedef struct
{
    double p[3];
    double uv[2];
} BVert;

/* A convex planar polygon; face indexes the model's face table (brush, material, flags). */
typedef struct
{
    BVert *v;
    int n;
    double nrm[3];
    double w;
    int face;
} BPoly;

typedef struct
{
    BPoly *a;
    int n, cap;
} BList;

extern double bsp_eps;

void bsp_push(BList *l, BPoly p);
void bsp_free_list(BList *l);
int bsp_plane(BPoly *p);
void bsp_union(BList *a, BList *b, BList *out);
void bsp_subtract(BList *a, BList *b, BList *out);

#endif
