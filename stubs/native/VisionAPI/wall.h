/* Stand-in for VisionAPI's 2D wall operation layer: internal types shared by wall_core.c and wall_api.c. */
#ifndef WALL_H
#define WALL_H

#include <stdint.h>

#define WALL_API __attribute__((visibility("default")))

/* OpeLayerEvent bits */
#define WALL_EV_POINT_REMOVE 0x01
#define WALL_EV_SEG_REMOVE 0x02
#define WALL_EV_RING_REMOVE 0x08
#define WALL_EV_POINT_ADD 0x10
#define WALL_EV_SEG_ADD 0x20
#define WALL_EV_RING_ADD 0x80
#define WALL_EV_POINT_MOVE 0x100
#define WALL_EV_SEG_MOVE 0x200
#define WALL_EV_RING_MOVE 0x800
#define WALL_EV_CURVE_UPDATE 0x1000

typedef struct { float x, y; } WallFVec2;              /* FVector2D */
typedef struct { double x, y; } WallGpcVertex;          /* gpc_vertex */
typedef struct { int num_vertices; WallGpcVertex *vertex; } WallGpcList;
typedef struct { int num_contours; int *hole; WallGpcList *contour; } WallGpcPolygon;

typedef struct WallVertex WallVertex;
typedef struct WallSeg WallSeg;

typedef struct
{
    WallVertex *v;
    double ang;
} WallLink;

struct WallVertex
{
    int id;
    int dead;
    double x, y;
    int ctrl;
    int curveId;
    WallLink *links;
    int nlinks, caplinks;
    int mark;
};

struct WallSeg
{
    int id;
    int dead;
    WallVertex *v0, *v1;
    WallVertex *ctrl;   /* non-NULL for an arc */
    int sides;
    double cx, cy, r;
    double *pts;        /* x,y pairs: 2 for a line, sides+1 for an arc */
    int npts;
    int *ringIds;
    int nrings, caprings;
    int mark;
};

typedef struct
{
    WallSeg **segs;
    unsigned char *fwd; /* 1: walked v0->v1 */
    int n, cap;
} WallLoop;

typedef struct
{
    int id;
    int dead;
    WallLoop outer;
    WallLoop *holes;
    int nholes, capholes;
    int building;       /* a hole is open between BeginAddRingHoles and EndAddRingHoles */
    WallGpcList *gpcLists;
    int *gpcHole;
    WallGpcVertex *gpcPts;
    int ngpc;
} WallRing;

typedef void (*WallObserver)(int eventID);

typedef struct
{
    void **items;
    int n, cap;
} WallVec;

typedef struct
{
    float tol;
    int nextId;
    WallVec verts, segs, rings;
    /* deleted objects, freed with the layer: managed wrappers may still hold them */
    WallVec deadVerts, deadSegs, deadRings;
    WallObserver *obs;
    int nobs, capobs;
    int events;
} WallLayer;

void wall_vec_push(WallVec *v, void *item);
void wall_loop_push(WallLoop *l, WallSeg *s, int fwd);
WallVertex *wall_loop_vert(const WallLoop *l, int i);

WallVertex *wall_vertex_new(double x, double y, int id);
WallSeg *wall_seg_new(WallVertex *a, WallVertex *b, WallVertex *ctrl, int id, int sides);
WallRing *wall_ring_new(int id);
void wall_vertex_free(WallVertex *v);
void wall_seg_free(WallSeg *s);
void wall_ring_free(WallRing *r);
void wall_seg_geometry(WallSeg *s);
void wall_ring_finish(WallRing *r);
void wall_ring_chain(WallLoop *l, int ccw);

WallLayer *wall_layer_new(void);
void wall_layer_free(WallLayer *L);
void wall_layer_clear(WallLayer *L);
WallLayer *wall_layer_copy(const WallLayer *L);
int wall_new_id(WallLayer *L);
void wall_fix_next_id(WallLayer *L);
void wall_kill_vertex(WallLayer *L, WallVertex *v);
void wall_kill_seg(WallLayer *L, WallSeg *s);
void wall_kill_ring(WallLayer *L, WallRing *r);
void wall_rebuild(WallLayer *L);
void wall_update_rings(WallLayer *L, int moved);
void wall_link_ring_ids(WallLayer *L);
void wall_notify(WallLayer *L, int always);

WallVertex *wall_find_vertex(WallLayer *L, int id);
WallSeg *wall_find_seg(WallLayer *L, int id);
WallRing *wall_find_ring(WallLayer *L, int id);
WallVertex *wall_vertex_near(WallLayer *L, double x, double y, double tol, int ctrlToo);
WallSeg *wall_line_between(WallLayer *L, WallVertex *a, WallVertex *b);
WallSeg *wall_seg_near(WallLayer *L, double x, double y, double tol, double *cx, double *cy);

int wall_add_line(WallLayer *L, double ax, double ay, double bx, double by);
WallSeg *wall_split(WallLayer *L, WallSeg *s, double x, double y);
void wall_delete_seg(WallLayer *L, WallSeg *s);
void wall_delete_vertex(WallLayer *L, WallVertex *v);
void wall_delete_ring(WallLayer *L, WallRing *r);
void wall_drop_orphans(WallLayer *L);
int wall_move_vertex(WallLayer *L, WallVertex *v, double x, double y);
int wall_move_seg(WallLayer *L, WallSeg *s, double dx, double dy);
int wall_move_ctrl(WallLayer *L, WallVertex *c, double x, double y, int sides);
int wall_to_arc(WallLayer *L, WallSeg *s, double x, double y, int sides);
void wall_mirror(WallLayer *L, double cx, double cy, int flipX);

#endif
