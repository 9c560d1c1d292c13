/* Stand-in for VisionAPI's 2D wall operation layer: the exported entry points (010_MinoLixCPPOPERATIONLAYER). */
#include <stdlib.h>
#include <string.h>
#include <math.h>
#include "wall.h"

static void wall_put(void *out, double x, double y)
{
    if (out)
    {
        WallFVec2 *p = out;
        p->x = (float)x;
        p->y = (float)y;
    }
}

/* Runs the ring update and observers only if the edit changed something. */
typedef struct
{
    int nextId, nv, ns;
} WallStamp;

static WallStamp wall_stamp(WallLayer *L)
{
    WallStamp s = { L->nextId, L->verts.n, L->segs.n };
    return s;
}

static void wall_done(WallLayer *L, WallStamp before)
{
    WallStamp now = wall_stamp(L);
    if (memcmp(&now, &before, sizeof(now)) != 0)
    {
        wall_rebuild(L);
        wall_update_rings(L, 0);
        wall_notify(L, 0);
    }
}

/* ---- layer lifecycle and observers ---- */

WALL_API void *CreateOperationLayerInstance(void)
{
    return wall_layer_new();
}

WALL_API void DestroyOperationLayerInstance(void *inst)
{
    if (inst)
    {
        wall_layer_free(inst);
    }
}

WALL_API void *CopyOperationLayer(void *inst)
{
    return inst ? wall_layer_copy(inst) : wall_layer_new();
}

WALL_API void ClearLayerData(void *inst)
{
    wall_layer_clear(inst);
}

WALL_API void InitLayerDefaultOperationRule(void *inst, float fPointTolerance)
{
    WallLayer *L = inst;
    L->tol = fPointTolerance > 0 ? fPointTolerance : 0.01f;
}

WALL_API void AddLayerObserverCallback(void *inst, void *onFinishOperation)
{
    WallLayer *L = inst;
    if (!onFinishOperation)
    {
        return;
    }
    for (int i = 0; i < L->nobs; i++)
    {
        if (L->obs[i] == (WallObserver)onFinishOperation)
        {
            return;
        }
    }
    if (L->nobs == L->capobs)
    {
        L->capobs = L->capobs ? L->capobs * 2 : 4;
        L->obs = realloc(L->obs, sizeof(WallObserver) * (size_t)L->capobs);
    }
    L->obs[L->nobs++] = (WallObserver)onFinishOperation;
}

WALL_API void ClearLayerObserverCallback(void *inst)
{
    ((WallLayer *)inst)->nobs = 0;
}

WALL_API void LayerResetEventID(void *inst)
{
    ((WallLayer *)inst)->events = 0;
}

WALL_API void LayerOnFinishOperation(void *inst)
{
    wall_notify(inst, 1);
}

/* ---- queries ---- */

static void wall_fill(WallVec *v, void *buffer)
{
    if (buffer && v->n)
    {
        memcpy(buffer, v->items, sizeof(void *) * (size_t)v->n);
    }
}

WALL_API int32_t GetLayerVerticesNum(void *inst)
{
    return ((WallLayer *)inst)->verts.n;
}

WALL_API void GetLayerVertices(void *inst, void *buffer)
{
    wall_fill(&((WallLayer *)inst)->verts, buffer);
}

WALL_API int32_t GetLayerSegmentsNum(void *inst)
{
    return ((WallLayer *)inst)->segs.n;
}

WALL_API void GetLayerSegments(void *inst, void *ppSegments)
{
    wall_fill(&((WallLayer *)inst)->segs, ppSegments);
}

WALL_API int32_t GetLayerRingsNum(void *inst)
{
    return ((WallLayer *)inst)->rings.n;
}

WALL_API void GetLayerRings(void *inst, void *ppRings)
{
    wall_fill(&((WallLayer *)inst)->rings, ppRings);
}

WALL_API void *GetLayerRing(void *inst, int32_t ringID)
{
    return wall_find_ring(inst, ringID);
}

WALL_API void *GetLayerVertexByID(void *inst, int32_t vertexID)
{
    return wall_find_vertex(inst, vertexID);
}

WALL_API void *GetLayerVertexByPoint(void *inst, void *pointPtr, float fTolerance)
{
    WallFVec2 *p = pointPtr;
    return p ? wall_vertex_near(inst, p->x, p->y, fTolerance, 1) : NULL;
}

WALL_API void *GetLayerSegmentByID(void *inst, int32_t segID)
{
    return wall_find_seg(inst, segID);
}

WALL_API void *GetLayerSegment(void *inst, void *startVertexPtr, void *endVertexPrt)
{
    return wall_line_between(inst, startVertexPtr, endVertexPrt);
}

WALL_API void *GetLayerSegmentByPoint(void *inst, void *startPointPtr, void *endPointPrt, float fTolerance)
{
    WallLayer *L = inst;
    WallFVec2 *a = startPointPtr, *b = endPointPrt;
    WallSeg *found = NULL;
    for (int i = 0; i < L->segs.n && a && b; i++)
    {
        WallSeg *s = L->segs.items[i];
        int same = hypot(s->v0->x - a->x, s->v0->y - a->y) <= fTolerance && hypot(s->v1->x - b->x, s->v1->y - b->y) <= fTolerance;
        int swapped = hypot(s->v1->x - a->x, s->v1->y - a->y) <= fTolerance && hypot(s->v0->x - b->x, s->v0->y - b->y) <= fTolerance;
        if ((same || swapped) && (!found || (found->ctrl && !s->ctrl)))
        {
            found = s;
        }
    }
    return found;
}

WALL_API void *GetLayerSegmentStart(void *inst, void *segment)
{
    (void)inst;
    return segment ? ((WallSeg *)segment)->v0 : NULL;
}

WALL_API void *GetLayerSegmentEnd(void *inst, void *segment)
{
    (void)inst;
    return segment ? ((WallSeg *)segment)->v1 : NULL;
}

WALL_API int32_t SegmentIsCircleCurve(void *inst)
{
    return inst && ((WallSeg *)inst)->ctrl != NULL;
}

WALL_API void *GetClosestSegment(void *inst, void *point, void *closestPoint, float fTolerance)
{
    WallFVec2 *p = point;
    double cx, cy;
    WallSeg *s = p ? wall_seg_near(inst, p->x, p->y, fTolerance, &cx, &cy) : NULL;
    if (s)
    {
        wall_put(closestPoint, cx, cy);
    }
    return s;
}

WALL_API int32_t LayerIsRingValid(void *inst, int32_t ringId)
{
    return wall_find_ring(inst, ringId) != NULL;
}

WALL_API int32_t LayerIsSegmentValid(void *inst, int32_t segId)
{
    return wall_find_seg(inst, segId) != NULL;
}

WALL_API int32_t LayerIsVertexValid(void *inst, int32_t vertexId)
{
    return wall_find_vertex(inst, vertexId) != NULL;
}

/* ---- edits ---- */

WALL_API void LayerAdsorbPoint(void *inst, void *pointPtr, void *resultPtr)
{
    WallLayer *L = inst;
    WallFVec2 *p = pointPtr;
    if (!p)
    {
        return;
    }
    WallVertex *v = wall_vertex_near(L, p->x, p->y, L->tol, 0);
    double cx = p->x, cy = p->y;
    if (v)
    {
        cx = v->x;
        cy = v->y;
    }
    else
    {
        wall_seg_near(L, p->x, p->y, L->tol, &cx, &cy);
    }
    wall_put(resultPtr, cx, cy);
}

WALL_API int32_t LayerAddLine(void *inst, void *startPointPtr, void *endPointPtr)
{
    WallLayer *L = inst;
    WallFVec2 *a = startPointPtr, *b = endPointPtr;
    if (!a || !b)
    {
        return 0;
    }
    WallStamp st = wall_stamp(L);
    int made = wall_add_line(L, a->x, a->y, b->x, b->y);
    wall_done(L, st);
    return made > 0;
}

WALL_API int32_t LayerAddRectangle(void *inst, void *vLTCornerPtr, void *vRBCornerPtr)
{
    WallLayer *L = inst;
    WallFVec2 *a = vLTCornerPtr, *b = vRBCornerPtr;
    if (!a || !b || fabsf(a->x - b->x) < L->tol || fabsf(a->y - b->y) < L->tol)
    {
        return 0;
    }
    double c[8] = { a->x, a->y, b->x, a->y, b->x, b->y, a->x, b->y };
    WallStamp st = wall_stamp(L);
    int made = 0;
    for (int i = 0; i < 4; i++)
    {
        int j = (i + 1) % 4;
        made += wall_add_line(L, c[2 * i], c[2 * i + 1], c[2 * j], c[2 * j + 1]);
    }
    wall_done(L, st);
    return made > 0;
}

WALL_API void LayerAddPolygon(void *inst, void *pointsPtr, int32_t pointsNum)
{
    WallLayer *L = inst;
    WallFVec2 *p = pointsPtr;
    if (!p || pointsNum < 2)
    {
        return;
    }
    WallStamp st = wall_stamp(L);
    int edges = pointsNum == 2 ? 1 : pointsNum;
    for (int i = 0; i < edges; i++)
    {
        int j = (i + 1) % pointsNum;
        wall_add_line(L, p[i].x, p[i].y, p[j].x, p[j].y);
    }
    wall_done(L, st);
}

WALL_API int32_t LayerTurnSegment2CircleCurve(void *inst, void *segmentPtr, void *ctrlPointPtr, int32_t sidesNum)
{
    WallSeg *s = segmentPtr;
    WallFVec2 *c = ctrlPointPtr;
    if (!s || s->dead || !c)
    {
        return 0;
    }
    return wall_to_arc(inst, s, c->x, c->y, sidesNum);
}

WALL_API int32_t LayerTestMoveCtrlPoint(void *inst, void *ctrlVertexPtr, void *destPosPtr, int32_t sidesNum)
{
    WallVertex *v = ctrlVertexPtr;
    WallFVec2 *d = destPosPtr;
    if (!v || v->dead || !v->ctrl || !d)
    {
        return 0;
    }
    return wall_move_ctrl(inst, v, d->x, d->y, sidesNum);
}

WALL_API int32_t LayerTestMovePoint(void *inst, void *vertexPtr, void *destPosPtr)
{
    WallVertex *v = vertexPtr;
    WallFVec2 *d = destPosPtr;
    if (!v || v->dead || !d)
    {
        return 0;
    }
    return wall_move_vertex(inst, v, d->x, d->y);
}

WALL_API int32_t LayerTestMoveSegment(void *inst, void *segmentPtr, void *moveDirPtr)
{
    WallSeg *s = segmentPtr;
    WallFVec2 *d = moveDirPtr;
    if (!s || s->dead || !d)
    {
        return 0;
    }
    return wall_move_seg(inst, s, d->x, d->y);
}

WALL_API void LayerDeletePoint(void *inst, void *pointPtr)
{
    WallVertex *v = pointPtr;
    if (!v || v->dead)
    {
        return;
    }
    WallStamp st = wall_stamp(inst);
    wall_delete_vertex(inst, v);
    wall_done(inst, st);
}

WALL_API void LayerDeleteSegment(void *inst, void *segmentPtr)
{
    WallSeg *s = segmentPtr;
    if (!s || s->dead)
    {
        return;
    }
    WallStamp st = wall_stamp(inst);
    wall_delete_seg(inst, s);
    wall_done(inst, st);
}

WALL_API void LayerDeleteRing(void *inst, void *ringPtr)
{
    WallRing *r = ringPtr;
    if (!r || r->dead)
    {
        return;
    }
    WallStamp st = wall_stamp(inst);
    wall_delete_ring(inst, r);
    wall_done(inst, st);
}

WALL_API int32_t LayerSplitSegmentWithPoint(void *inst, void *segmentPtr, void *pointPtr)
{
    WallSeg *s = segmentPtr;
    WallFVec2 *p = pointPtr;
    if (!s || s->dead || !p)
    {
        return 0;
    }
    WallStamp st = wall_stamp(inst);
    WallSeg *n = wall_split(inst, s, p->x, p->y);
    wall_done(inst, st);
    return n != NULL;
}

WALL_API void LayerUpdateCircleCurveSidesNum(void *inst, void *circleCurvePtr, int32_t sidesNum)
{
    WallLayer *L = inst;
    WallSeg *s = circleCurvePtr;
    if (!s || s->dead || !s->ctrl || sidesNum < 2 || s->sides == sidesNum)
    {
        return;
    }
    s->sides = sidesNum;
    L->events |= WALL_EV_CURVE_UPDATE;
    wall_rebuild(L);
    wall_update_rings(L, 1);
    wall_notify(L, 0);
}

WALL_API void LayerTurnOverHorizontal(void *inst, void *pointPtr)
{
    WallFVec2 *p = pointPtr;
    if (p)
    {
        wall_mirror(inst, p->x, p->y, 1);
    }
}

WALL_API void LayerTurnOverVertical(void *inst, void *pointPtr)
{
    WallFVec2 *p = pointPtr;
    if (p)
    {
        wall_mirror(inst, p->x, p->y, 0);
    }
}

/* ---- de-serialisation: objects are built outside the layer, then attached ---- */

WALL_API void *NewOperationVertex(void *pointPtr, int32_t nId)
{
    WallFVec2 *p = pointPtr;
    return wall_vertex_new(p ? p->x : 0, p ? p->y : 0, nId);
}

WALL_API void *NewCtrlVertex(void *pointPtr, int32_t nId, int32_t nCurveId)
{
    WallVertex *v = NewOperationVertex(pointPtr, nId);
    v->ctrl = 1;
    v->curveId = nCurveId;
    return v;
}

/* Links are re-derived from the segments when loading ends; this only records the link. */
WALL_API void AddOperationVertexLinkedVertex(void *opVertexPtr, void *linkedVertexPtr)
{
    WallVertex *v = opVertexPtr, *w = linkedVertexPtr;
    if (!v || !w || v == w)
    {
        return;
    }
    for (int i = 0; i < v->nlinks; i++)
    {
        if (v->links[i].v == w)
        {
            return;
        }
    }
    if (v->nlinks == v->caplinks)
    {
        v->caplinks = v->caplinks ? v->caplinks * 2 : 4;
        v->links = realloc(v->links, sizeof(WallLink) * (size_t)v->caplinks);
    }
    v->links[v->nlinks].v = w;
    v->links[v->nlinks].ang = atan2(w->y - v->y, w->x - v->x);
    v->nlinks++;
}

WALL_API void *NewSegment(void *StartVertexPtr, void *EndVeretxPtr, int32_t nId)
{
    if (!StartVertexPtr || !EndVeretxPtr)
    {
        return NULL;
    }
    return wall_seg_new(StartVertexPtr, EndVeretxPtr, NULL, nId, 2);
}

WALL_API void *NewCircleCurve(void *StartVertexPtr, void *EndVeretxPtr, void *CrtlVertexPtr, int32_t nId, int32_t nSideNum)
{
    if (!StartVertexPtr || !EndVeretxPtr)
    {
        return NULL;
    }
    return wall_seg_new(StartVertexPtr, EndVeretxPtr, CrtlVertexPtr, nId, nSideNum);
}

WALL_API void *NewRing(int32_t nId)
{
    return wall_ring_new(nId);
}

WALL_API void BeginAddRingSegments(void *ringPtr)
{
    ((WallRing *)ringPtr)->outer.n = 0;
}

WALL_API void AddRingSegmentPure(void *ringPtr, void *segPtr)
{
    if (segPtr)
    {
        wall_loop_push(&((WallRing *)ringPtr)->outer, segPtr, 1);
    }
}

WALL_API void EndAddRingSegments(void *ringPtr)
{
    wall_ring_chain(&((WallRing *)ringPtr)->outer, 1);
}

WALL_API void BeginAddRingHoles(void *ringPtr)
{
    WallRing *r = ringPtr;
    if (r->nholes == r->capholes)
    {
        r->capholes = r->capholes ? r->capholes * 2 : 4;
        r->holes = realloc(r->holes, sizeof(WallLoop) * (size_t)r->capholes);
    }
    memset(&r->holes[r->nholes++], 0, sizeof(WallLoop));
    r->building = 1;
}

WALL_API void AddRingHolePure(void *ringPtr, void *segPtr)
{
    WallRing *r = ringPtr;
    if (segPtr && r->building)
    {
        wall_loop_push(&r->holes[r->nholes - 1], segPtr, 1);
    }
}

WALL_API void EndAddRingHoles(void *ringPtr)
{
    WallRing *r = ringPtr;
    if (!r->building)
    {
        return;
    }
    r->building = 0;
    WallLoop *h = &r->holes[r->nholes - 1];
    if (h->n == 0)
    {
        free(h->segs);
        free(h->fwd);
        r->nholes--;
        return;
    }
    wall_ring_chain(h, 0);
}

WALL_API int32_t AddLayerVertexPure(void *inst, void *vertexPtr)
{
    WallVertex *v = vertexPtr;
    if (!v || wall_find_vertex(inst, v->id))
    {
        return 0;
    }
    wall_vec_push(&((WallLayer *)inst)->verts, v);
    return 1;
}

WALL_API void AddLayerSegmentPure(void *inst, void *segPtr)
{
    WallSeg *s = segPtr;
    if (s && !wall_find_seg(inst, s->id))
    {
        wall_vec_push(&((WallLayer *)inst)->segs, s);
    }
}

WALL_API void AddLayerRingPure(void *inst, void *ringPtr)
{
    WallRing *r = ringPtr;
    if (r && r->outer.n > 0 && !wall_find_ring(inst, r->id))
    {
        wall_vec_push(&((WallLayer *)inst)->rings, r);
    }
}

/* Loaded rings are kept as saved (their ids key the rooms); links, arcs and polygons are derived.
   Rings are found afresh only when none were saved. */
WALL_API void OnEndLayerSerializeIn(void *inst)
{
    WallLayer *L = inst;
    wall_fix_next_id(L);
    wall_rebuild(L);
    if (L->rings.n == 0 && L->segs.n > 0)
    {
        wall_update_rings(L, 0);
    }
    L->events = 0;
}

/* ---- vertex ---- */

WALL_API int32_t GetVertexID(void *inst)
{
    return inst ? ((WallVertex *)inst)->id : -1;
}

WALL_API void GetVertexVector(void *inst, void *size)
{
    WallVertex *v = inst;
    if (v)
    {
        wall_put(size, v->x, v->y);
    }
}

WALL_API int32_t GetVertexLinkedVerticesCount(void *inst)
{
    return ((WallVertex *)inst)->nlinks;
}

WALL_API void GetVertexLinkedVertices(void *inst, void *buffer)
{
    WallVertex *v = inst;
    void **out = buffer;
    for (int i = 0; out && i < v->nlinks; i++)
    {
        out[i] = v->links[i].v;
    }
}

WALL_API int32_t GetVertexLinkedIndex(void *inst, void *linkedVertexPtr)
{
    WallVertex *v = inst;
    for (int i = 0; i < v->nlinks; i++)
    {
        if (v->links[i].v == linkedVertexPtr)
        {
            return i;
        }
    }
    return -1;
}

/* Neighbours in CCW angle order: next is the following one counter-clockwise, cyclically. */
WALL_API void *GetVertexPreLinked(void *inst, int32_t nIndex)
{
    WallVertex *v = inst;
    if (v->nlinks == 0)
    {
        return NULL;
    }
    int i = nIndex < 0 ? 0 : (nIndex >= v->nlinks ? v->nlinks - 1 : nIndex);
    return v->links[(i + v->nlinks - 1) % v->nlinks].v;
}

WALL_API void *GetVertexNextLinked(void *inst, int32_t nIndex)
{
    WallVertex *v = inst;
    if (v->nlinks == 0)
    {
        return NULL;
    }
    int i = nIndex < 0 ? 0 : (nIndex >= v->nlinks ? v->nlinks - 1 : nIndex);
    return v->links[(i + 1) % v->nlinks].v;
}

WALL_API int32_t IsCtrlVertex(void *inst)
{
    return inst && ((WallVertex *)inst)->ctrl;
}

WALL_API int32_t GetCtrlVertexCurveID(void *inst)
{
    return inst ? ((WallVertex *)inst)->curveId : -1;
}

/* ---- segment ---- */

WALL_API int32_t GetSegmentID(void *inst)
{
    return inst ? ((WallSeg *)inst)->id : -1;
}

WALL_API int32_t GetSegmentStartID(void *inst)
{
    return ((WallSeg *)inst)->v0->id;
}

WALL_API int32_t GetSegmentEndID(void *inst)
{
    return ((WallSeg *)inst)->v1->id;
}

WALL_API int32_t GetSegmentPointsNum(void *inst)
{
    return ((WallSeg *)inst)->npts;
}

WALL_API void GetSegmentPoints(void *inst, void *buffer)
{
    WallSeg *s = inst;
    WallFVec2 *out = buffer;
    for (int i = 0; out && i < s->npts; i++)
    {
        out[i].x = (float)s->pts[2 * i];
        out[i].y = (float)s->pts[2 * i + 1];
    }
}

WALL_API int32_t GetSegmentReleatedRingsCount(void *inst)
{
    return ((WallSeg *)inst)->nrings;
}

WALL_API void GetSegmentReleatedRingIDs(void *inst, void *buffer)
{
    WallSeg *s = inst;
    if (buffer && s->nrings)
    {
        memcpy(buffer, s->ringIds, sizeof(int) * (size_t)s->nrings);
    }
}

/* ---- arc ---- */

WALL_API void GetCircleCurveSegmentCenter(void *inst, void *size)
{
    WallSeg *s = inst;
    wall_put(size, s->cx, s->cy);
}

WALL_API int32_t GetCircleCurveSegmentSidesNum(void *inst)
{
    return ((WallSeg *)inst)->sides;
}

WALL_API float GetCircleCurveSegmentRadius(void *inst)
{
    return (float)((WallSeg *)inst)->r;
}

WALL_API void GetCircleCurveLinkedPointByVertex(void *inst, void *vertexPtr, void *size)
{
    WallSeg *s = inst;
    int i = vertexPtr == s->v1 ? s->npts - 2 : 1;
    wall_put(size, s->pts[2 * i], s->pts[2 * i + 1]);
}

WALL_API int32_t GetCircleCurveCtrlVertexID(void *inst)
{
    WallSeg *s = inst;
    return s->ctrl ? s->ctrl->id : -1;
}

/* ---- ring ---- */

WALL_API int32_t GetRingID(void *inst)
{
    return inst ? ((WallRing *)inst)->id : -1;
}

WALL_API int32_t GetRingVertexIDArrayNum(void *inst)
{
    return ((WallRing *)inst)->outer.n;
}

WALL_API void GetRingVertexIDArray(void *inst, void *buffer)
{
    WallRing *r = inst;
    int *out = buffer;
    for (int i = 0; out && i < r->outer.n; i++)
    {
        out[i] = wall_loop_vert(&r->outer, i)->id;
    }
}

WALL_API int32_t GetRingSegmentIDsNum(void *inst)
{
    return ((WallRing *)inst)->outer.n;
}

static void wall_loop_seg_ids(const WallLoop *l, int *out)
{
    for (int i = 0; out && i < l->n; i++)
    {
        out[i] = l->segs[i]->id;
    }
}

WALL_API void GetRingSegmentIDs(void *inst, void *buffer)
{
    wall_loop_seg_ids(&((WallRing *)inst)->outer, buffer);
}

WALL_API int32_t GetRingAllHoleSegmentIDsNum(void *inst)
{
    return ((WallRing *)inst)->nholes;
}

WALL_API int32_t GetRingHoleSegmentIDsNum(void *inst, int32_t index)
{
    WallRing *r = inst;
    return index >= 0 && index < r->nholes ? r->holes[index].n : 0;
}

WALL_API void GetRingHoleSegmentIDs(void *inst, void *buffer, int32_t index)
{
    WallRing *r = inst;
    if (index >= 0 && index < r->nholes)
    {
        wall_loop_seg_ids(&r->holes[index], buffer);
    }
}

/* The contour and hole arrays stay owned by the ring (valid until the ring changes). */
WALL_API void GetRingGpcPolygon(void *inst, void *polygon)
{
    WallRing *r = inst;
    WallGpcPolygon *p = polygon;
    if (!p)
    {
        return;
    }
    if (!r->gpcLists)
    {
        wall_ring_finish(r);
    }
    p->num_contours = r->ngpc;
    p->hole = r->gpcHole;
    p->contour = r->gpcLists;
}

WALL_API int32_t RingContainsVertexID(void *inst, int32_t nVertexId)
{
    WallRing *r = inst;
    for (int i = 0; i < r->outer.n; i++)
    {
        if (wall_loop_vert(&r->outer, i)->id == nVertexId)
        {
            return 1;
        }
    }
    return 0;
}
