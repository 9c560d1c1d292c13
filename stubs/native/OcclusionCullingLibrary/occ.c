/* Stand-in for the OcclusionCullingLibrary: culls nothing, every occludee is reported visible. */
#include <stdlib.h>
#include <stdint.h>

#define API __attribute__((visibility("default")))

typedef struct
{
    int width, height, aabbCount, cap;
    int32_t *visible;
} Occ;

static int s_tessJobs;

API void *OCC_CreateOcclusionCullingInst(void) { return calloc(1, sizeof(Occ)); }

API void OCC_DestroyOcclusionCullingInst(void *inst)
{
    Occ *o = inst;
    if (o)
    {
        free(o->visible);
        free(o);
    }
}

API void OCC_Init(void *inst, int32_t width, int32_t height)
{
    Occ *o = inst;
    if (o)
    {
        o->width = width;
        o->height = height;
    }
}

API void OCC_ChangeResolution(void *inst, int32_t width, int32_t height) { OCC_Init(inst, width, height); }
API void OCC_SetCameraPostion(void *inst, const float *pos) { (void)inst; (void)pos; }
API void OCC_SetCameraFov(void *inst, float v) { (void)inst; (void)v; }
API void OCC_SetCameraAspect(void *inst, float v) { (void)inst; (void)v; }
API void OCC_SetCameraNearClip(void *inst, float v) { (void)inst; (void)v; }
API void OCC_SetCameraFarClip(void *inst, float v) { (void)inst; (void)v; }
API void OCC_SetCameraParentMatrix(void *inst, const float *m) { (void)inst; (void)m; }
API void OCC_Update(void *inst) { (void)inst; }

API void OCC_AddDBRModel(void *inst, int32_t ic, int32_t vc, void *idx, void *vtx, const float *m, const float *c, const float *h)
{
    (void)inst; (void)ic; (void)vc; (void)idx; (void)vtx; (void)m; (void)c; (void)h;
}

API void OCC_DeleteDBRModel(void *inst, int32_t i) { (void)inst; (void)i; }
API void OCC_DeleteDBRAllModel(void *inst) { (void)inst; }
API void OCC_DBRResetAllModelsInfo(void *inst) { (void)inst; }

/* The visibility array always holds one 4-byte 1 per occludee added. */
API void OCC_AddAABBModel(void *inst, int32_t ic, int32_t vc, void *idx, void *vtx, const float *m, const float *c, const float *h)
{
    Occ *o = inst;
    (void)ic; (void)vc; (void)idx; (void)vtx; (void)m; (void)c; (void)h;
    if (!o)
    {
        return;
    }
    if (o->aabbCount == o->cap)
    {
        o->cap = o->cap ? o->cap * 2 : 64;
        o->visible = realloc(o->visible, sizeof(int32_t) * o->cap);
    }
    o->visible[o->aabbCount++] = 1;
}

API void OCC_DeleteAABBModel(void *inst, int32_t i)
{
    Occ *o = inst;
    if (o && i >= 0 && i < o->aabbCount)
    {
        o->aabbCount--;
    }
}

API void OCC_DeleteAABBAllModel(void *inst)
{
    Occ *o = inst;
    if (o)
    {
        o->aabbCount = 0;
    }
}

API void OCC_UpdateAABBModelInfo(void *inst, int32_t i, void *vtx, const float *m, const float *c, const float *h)
{
    (void)inst; (void)i; (void)vtx; (void)m; (void)c; (void)h;
}

API int32_t OCC_GetAABBModelsCount(void *inst) { return inst ? ((Occ *)inst)->aabbCount : 0; }
API void OCC_AABBResetAllModelsInfo(void *inst) { (void)inst; }

API void *OCC_GetModelVisible(void *inst)
{
    Occ *o = inst;
    if (!o)
    {
        return NULL;
    }
    if (!o->visible)
    {
        o->cap = 64;
        o->visible = malloc(sizeof(int32_t) * o->cap);
    }
    return o->visible;
}

API int32_t OCC_IsAllTaskFinished(void *inst) { (void)inst; return 1; }
API void OCC_WriteBmp(void *inst, void *path, int32_t size) { (void)inst; (void)path; (void)size; }
API void OCC_CreateMeshTessJob(int32_t threads) { (void)threads; s_tessJobs = 0; }
API void OCC_DestroyMeshTessJob(void) { s_tessJobs = 0; }

API void OCC_AddMeshTessJob(int32_t index, int32_t vc, void *vtx, int32_t ic, void *idx, const float *m, const float *c, const float *h)
{
    (void)index; (void)vc; (void)vtx; (void)ic; (void)idx; (void)m; (void)c; (void)h;
    s_tessJobs++;
}

API int32_t OCC_MeshTessComplete(void) { return 1; }

API int32_t OCC_AddMeshTessModel(void *inst, int32_t showAll, int32_t n, void *idx)
{
    (void)inst; (void)showAll; (void)n; (void)idx;
    return 1;
}
