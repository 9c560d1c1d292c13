/* Stand-in for the VisionAPI offline-renderer export: per-handle stores that keep what they are given, and scene writers that dump it. */
#include <stdlib.h>
#include <string.h>
#include <stdint.h>
#include <stdio.h>
#include <unistd.h>

#define API __attribute__((visibility("default")))
/* FILEINFO is a Pack=1 struct holding one ByValTStr path of 260 bytes (UTF-8). */
#define EX_FILEINFO 260
#define EX_TGAFILE (EX_FILEINFO + 16)
#define EX_MAGIC 0x45584247u

typedef struct
{
    char *key;
    size_t n;
    unsigned char *d;
    char type;
} ExVal;

typedef struct
{
    uint32_t magic;
    const char *kind;
    ExVal *v;
    int nv;
} ExBag;

static char ex_base[1024];

static ExBag *ex_bag(void *h)
{
    ExBag *b = h;
    return b && b->magic == EX_MAGIC ? b : NULL;
}

static void *ex_new(const char *kind)
{
    ExBag *b = calloc(1, sizeof(ExBag));
    b->magic = EX_MAGIC;
    b->kind = kind;
    return b;
}

static void ex_free(void *h)
{
    ExBag *b = ex_bag(h);
    if (!b)
    {
        return;
    }
    for (int i = 0; i < b->nv; i++)
    {
        free(b->v[i].key);
        free(b->v[i].d);
    }
    free(b->v);
    b->magic = 0;
    free(b);
}

static ExVal *ex_val(void *h, const char *key, int create)
{
    ExBag *b = ex_bag(h);
    if (!b)
    {
        return NULL;
    }
    for (int i = 0; i < b->nv; i++)
        if (strcmp(b->v[i].key, key) == 0) return &b->v[i];
    if (!create)
    {
        return NULL;
    }
    b->v = realloc(b->v, sizeof(ExVal) * (b->nv + 1));
    ExVal *v = &b->v[b->nv++];
    memset(v, 0, sizeof(*v));
    v->key = strdup(key);
    return v;
}

static void ex_set(void *h, const char *key, const void *p, size_t n, char type)
{
    ExVal *v = ex_val(h, key, 1);
    if (!v)
    {
        return;
    }
    v->d = realloc(v->d, n ? n : 1);
    if (p && n) memcpy(v->d, p, n);
    else memset(v->d, 0, n ? n : 1);
    v->n = n;
    v->type = type;
}

static void ex_add(void *h, const char *key, const void *p, size_t n, char type)
{
    ExVal *v = ex_val(h, key, 1);
    if (!v)
    {
        return;
    }
    v->d = realloc(v->d, v->n + n);
    if (p) memcpy(v->d + v->n, p, n);
    else memset(v->d + v->n, 0, n);
    v->n += n;
    v->type = type;
}

static void ex_copy(void *h, const char *key, void *out, size_t n)
{
    ExVal *v = ex_val(h, key, 0);
    if (!out)
    {
        return;
    }
    memset(out, 0, n);
    if (v) memcpy(out, v->d, v->n < n ? v->n : n);
}

static void *ex_ptr(void *h, const char *key)
{
    ExVal *v = ex_val(h, key, 0);
    return v && v->n ? v->d : NULL;
}

static int32_t ex_count(void *h, const char *key, size_t item)
{
    ExVal *v = ex_val(h, key, 0);
    return v ? (int32_t)(v->n / item) : 0;
}

static void *ex_handle(void *h, const char *key, int32_t i)
{
    if (i < 0 || i >= ex_count(h, key, sizeof(void *)))
    {
        return NULL;
    }
    void *r;
    memcpy(&r, (unsigned char *)ex_ptr(h, key) + i * sizeof(void *), sizeof(r));
    return r;
}

static void ex_get_item(void *h, const char *key, int32_t i, void *out, size_t n)
{
    if (!out)
    {
        return;
    }
    memset(out, 0, n);
    if (i >= 0 && i < ex_count(h, key, n)) memcpy(out, (unsigned char *)ex_ptr(h, key) + i * n, n);
}

static void ex_dump(FILE *f, void *h, int depth)
{
    ExBag *b = ex_bag(h);
    if (!b || depth > 6)
    {
        fprintf(f, "null\n");
        return;
    }
    fprintf(f, "%s {\n", b->kind);
    for (int i = 0; i < b->nv; i++)
    {
        ExVal *v = &b->v[i];
        fprintf(f, "%*s%s:", depth * 2 + 2, "", v->key);
        if (v->type == 'h')
        {
            fprintf(f, " [%zu]\n", v->n / sizeof(void *));
            for (size_t k = 0; k + sizeof(void *) <= v->n; k += sizeof(void *))
            {
                void *r;
                memcpy(&r, v->d + k, sizeof(r));
                fprintf(f, "%*s", depth * 2 + 4, "");
                ex_dump(f, r, depth + 2);
            }
            continue;
        }
        size_t k = 0;
        if (v->type == 's' || v->type == 'S')
        {
            fprintf(f, " \"%.*s\"", (int)strnlen((char *)v->d, v->n < EX_FILEINFO ? v->n : EX_FILEINFO), (char *)v->d);
            k = v->type == 's' ? v->n : EX_FILEINFO;
        }
        for (; k + 4 <= v->n && v->type != 'b'; k += 4)
        {
            if (v->type == 'i')
            {
                int32_t x;
                memcpy(&x, v->d + k, 4);
                fprintf(f, " %d", x);
            }
            else
            {
                float x;
                memcpy(&x, v->d + k, 4);
                fprintf(f, " %g", x);
            }
        }
        for (; v->type == 'b' && k < v->n; k++) fprintf(f, " %u", v->d[k]);
        fprintf(f, "\n");
    }
    fprintf(f, "%*s}\n", depth * 2, "");
}

/* Writes the scene handle and the listed mesh and material handles as text. */
static int ex_write(const char *path, const char *what, void *scene, void *models, int32_t nm, void *mats, int32_t nmat, int32_t ntex)
{
    FILE *f = path ? fopen(path, "w") : NULL;
    if (!f)
    {
        return 1;
    }
    fprintf(f, "%s\nscene: ", what);
    ex_dump(f, scene, 0);
    fprintf(f, "meshes: %d\n", models ? nm : 0);
    for (int32_t i = 0; models && i < nm; i++) ex_dump(f, ((void **)models)[i], 0);
    fprintf(f, "materials: %d\n", mats ? nmat : 0);
    for (int32_t i = 0; mats && i < nmat; i++) ex_dump(f, ((void **)mats)[i], 0);
    fprintf(f, "textures: %d\n", ntex);
    return fclose(f) == 0 ? 0 : 1;
}

/* ---- scene ---- */

API void AddMeshInfo(void *inst, void *info) { ex_add(inst, "MeshInfo", &info, sizeof(info), 'h'); }
API void *GetMeshInfo(void *inst, int32_t i) { return ex_handle(inst, "MeshInfo", i); }
API int32_t GetSceneMeshCount(void *inst) { return ex_count(inst, "MeshInfo", sizeof(void *)); }
/* POINTLIGHT 36, SPOTLIGHT 316 (FILEINFO first), AREALIGHT 72, DIRECTIONLIHGT 32 bytes, all Pack=1. */
API void AddPointLight(void *inst, void *l) { if (l) ex_add(inst, "PointLight", l, 36, 'f'); }
API void AddSpotLight(void *inst, void *l) { if (l) ex_add(inst, "SpotLight", l, EX_FILEINFO + 56, 'S'); }
API void AddAreaLight(void *inst, void *l) { if (l) ex_add(inst, "AreaLight", l, 72, 'f'); }
API void AddDirectionalLight(void *inst, void *l) { if (l) ex_add(inst, "DirectionalLight", l, 32, 'f'); }
API int32_t GetPointLightCount(void *inst) { return ex_count(inst, "PointLight", 36); }
API int32_t GetSpotLightCount(void *inst) { return ex_count(inst, "SpotLight", EX_FILEINFO + 56); }
API int32_t GetAreaLightCount(void *inst) { return ex_count(inst, "AreaLight", 72); }
API int32_t GetDirectionalLightCount(void *inst) { return ex_count(inst, "DirectionalLight", 32); }
API void GetPointLight(void *inst, int32_t i, void *l) { ex_get_item(inst, "PointLight", i, l, 36); }
API void GetSpotLight(void *inst, int32_t i, void *l) { ex_get_item(inst, "SpotLight", i, l, EX_FILEINFO + 56); }
API void GetAreaLight(void *inst, int32_t i, void *l) { ex_get_item(inst, "AreaLight", i, l, 72); }
API void GetDirectionalLight(void *inst, int32_t i, void *l) { ex_get_item(inst, "DirectionalLight", i, l, 32); }
API void SetCameraInfo(void *inst, void *h) { ex_set(inst, "CameraInfo", &h, sizeof(h), 'h'); }
API void SetPostProcessSetting(void *inst, void *h) { ex_set(inst, "PostProcessSetting", &h, sizeof(h), 'h'); }
API void SetLightSULSetting(void *inst, void *h) { ex_set(inst, "LightSULSetting", &h, sizeof(h), 'h'); }

API void SetEmissiveTypes(void *inst, void *types, int32_t n) { ex_set(inst, "EmissiveTypes", types, n > 0 ? n * 4 : 0, 'i'); }
API void SetLocalToWorld(void *inst, void *m, int32_t n) { ex_set(inst, "LocalToWorld", m, n > 0 ? n * 4 : 0, 'f'); }

API int32_t GetLocalToWorld(void *inst, float *m)
{
    int32_t n = ex_count(inst, "LocalToWorld", 4);
    n = n > 16 ? 16 : n;
    if (m && n) memcpy(m, ex_ptr(inst, "LocalToWorld"), n * 4);
    return n;
}

API void SetReplaceMaterial(void *inst, int32_t id, void *file)
{
    char key[32];
    snprintf(key, sizeof(key), "ReplaceMaterial%d", id);
    ex_set(inst, key, file, EX_FILEINFO, 's');
}

/* ---- meshes ---- */

API void AddMeshData(void *id, void *data) { ex_add(id, "MeshData", &data, sizeof(data), 'h'); }
API void *GetMeshData(void *id, int32_t i) { return ex_handle(id, "MeshData", i); }
API int32_t GetMeshDataCount(void *id) { return ex_count(id, "MeshData", sizeof(void *)); }
API void SetVertexBuffer(void *inst, void *p, int32_t n) { ex_set(inst, "Vertex", p, n > 0 ? n * 12 : 0, 'f'); }
API void SetVertexIndexBuffer(void *inst, void *p, int32_t n) { ex_set(inst, "Index", p, n > 0 ? n * 4 : 0, 'i'); }
API void SetUVBuffer(void *inst, void *p, int32_t n) { ex_set(inst, "UV", p, n > 0 ? n * 8 : 0, 'f'); }

API void SetNormalsBuffer(void *inst, void *nrm, void *tan, void *bin, int32_t n)
{
    size_t s = n > 0 ? n * 12 : 0;
    ex_set(inst, "Normal", nrm, s, 'f');
    ex_set(inst, "Tangent", tan, s, 'f');
    ex_set(inst, "Binormal", bin, s, 'f');
}

API int32_t GetVertexCount(void *inst) { return ex_count(inst, "Vertex", 12); }
API int32_t GetVertexIndexCount(void *inst) { return ex_count(inst, "Index", 4); }
API int32_t GetNormalCount(void *inst) { return ex_count(inst, "Normal", 12); }
API int32_t GetUVCount(void *inst) { return ex_count(inst, "UV", 8); }
API void *GetVertexBuffer(void *inst) { return ex_ptr(inst, "Vertex"); }
API void *GetVertexIndexBuffer(void *inst) { return ex_ptr(inst, "Index"); }
API void *GetNormalBuffer(void *inst) { return ex_ptr(inst, "Normal"); }
API void *GetTangentBuffer(void *inst) { return ex_ptr(inst, "Tangent"); }
API void *GetBinormalBuffer(void *inst) { return ex_ptr(inst, "Binormal"); }
API void *GetUVBuffer(void *inst) { return ex_ptr(inst, "UV"); }
API void SetMeshElements(void *inst, void *p, int32_t n) { ex_set(inst, "MeshElement", p, n > 0 ? n * sizeof(void *) : 0, 'h'); }
API int32_t GetMeshElementCount(void *inst) { return ex_count(inst, "MeshElement", sizeof(void *)); }
API void *GetMeshElement(void *inst, int32_t i) { return ex_handle(inst, "MeshElement", i); }

API void SetTriangles(void *id, int32_t first, int32_t num)
{
    ex_set(id, "FirstIndex", &first, 4, 'i');
    ex_set(id, "NumTriangles", &num, 4, 'i');
}

API int32_t GetFirstIndex(void *id) { int32_t v = 0; ex_copy(id, "FirstIndex", &v, 4); return v; }
API int32_t GetNumTriangles(void *id) { int32_t v = 0; ex_copy(id, "NumTriangles", &v, 4); return v; }

/* ---- light settings ---- */

API void SetIndirectLightingBoost(void *id, void *p) { ex_set(id, "IndirectLightingBoost", p, 80, 'f'); }

API void *GetIndirectLightingBoost(void *inst)
{
    if (!ex_ptr(inst, "IndirectLightingBoost"))
    {
        ex_set(inst, "IndirectLightingBoost", NULL, 80, 'f');
    }
    return ex_ptr(inst, "IndirectLightingBoost");
}

/* ---- packages ---- */

API void AddMesh(void *id, void *h) { ex_add(id, "Mesh", &h, sizeof(h), 'h'); }
API void AddMaterial(void *id, void *h) { ex_add(id, "Material", &h, sizeof(h), 'h'); }
API void AddTgaData(void *id, void *tga) { if (tga) ex_add(id, "Texture", tga, EX_TGAFILE, 'S'); }
API void *GetMesh(void *id, int32_t i) { return ex_handle(id, "Mesh", i); }
API void *GetMaterial(void *id, int32_t i) { return ex_handle(id, "Material", i); }
API int32_t GetMeshCount(void *id) { return ex_count(id, "Mesh", sizeof(void *)); }
API int32_t GetMaterialCount(void *id) { return ex_count(id, "Material", sizeof(void *)); }
API int32_t GetTextureCount(void *id) { return ex_count(id, "Texture", EX_TGAFILE); }
API void GetTexture(void *id, int32_t i, void *out) { ex_get_item(id, "Texture", i, out, EX_TGAFILE); }

API int32_t SeralizePackageOut(void *id, const char *name)
{
    return ex_write(name, "package", id, NULL, 0, NULL, 0, GetTextureCount(id)) == 0;
}

API int32_t SeralizePackageIn(void *id, const char *name)
{
    (void)id;
    return name && access(name, R_OK) == 0;
}

/* ---- writers (0 means success) ---- */

API int32_t OutputScene(const char *path, void *info, void *models, int32_t nm, void *mats, int32_t nmat, void *tex, int32_t ntex)
{
    (void)info; (void)models; (void)mats; (void)tex;
    return ex_write(path, "scene-info", NULL, NULL, nm, NULL, nmat, ntex);
}

API int32_t OutputSceneNew(const char *path, void *scene, void *models, int32_t nm, void *mats, int32_t nmat, void *tex, int32_t ntex)
{
    (void)tex;
    return ex_write(path, "scene", scene, models, nm, mats, nmat, ntex);
}

API int32_t OutputVrayScene(const char *path, void *info, void *models, int32_t nm, void *mats, int32_t nmat, void *tex, int32_t ntex)
{
    (void)info; (void)models; (void)mats; (void)tex;
    return ex_write(path, "vray-scene-info", NULL, NULL, nm, NULL, nmat, ntex);
}

API int32_t OutputVraySceneNew(const char *path, void *scene, void *models, int32_t nm, void *mats, int32_t nmat, void *tex, int32_t ntex)
{
    (void)tex;
    return ex_write(path, "vray-scene", scene, models, nm, mats, nmat, ntex);
}

API int32_t BeginResourceExport(const char *base, const char *temp)
{
    (void)temp;
    snprintf(ex_base, sizeof(ex_base), "%s", base ? base : "");
    return 0;
}

API void EndResourceExport(void) { ex_base[0] = 0; }

static int32_t ex_write_res(const char *name, const char *what, void *h)
{
    char path[2048];
    snprintf(path, sizeof(path), "%s%s%s", ex_base, ex_base[0] ? "/" : "", name ? name : what);
    return ex_write(path, what, h, NULL, 0, NULL, 0, 0);
}

API int32_t WriteResourceModelNew(void *model, const char *name) { return ex_write_res(name, "model", model); }

API int32_t WriteResourceMaterial(void *mat, const char *name, void *png)
{
    (void)png;
    return ex_write_res(name, "material", mat);
}

API int32_t WriteResourcePack(void *pack, const char *name, const char *dir)
{
    (void)pack; (void)dir;
    return ex_write_res(name, "pack", NULL);
}

API int32_t LoadPackage(const char *path, void *pp)
{
    (void)path;
    if (pp) *(void **)pp = NULL;
    return 1;
}

API void UnloadPackage(const char *path) { (void)path; }
API int32_t GetErrorCode(void *inst) { (void)inst; return 0; }

/* ---- plain properties ---- */

API void *CreateCameraInfoInstance(void) { return ex_new("CameraInfo"); }
API void DestroyCameraInfoInstance(void *id) { ex_free(id); }
API void SetPos(void *id, void *p) { ex_set(id, "Pos", p, 12, 'f'); }
API void GetPos(void *id, void *p) { ex_copy(id, "Pos", p, 12); }
API void SetUDir(void *id, void *p) { ex_set(id, "UDir", p, 12, 'f'); }
API void GetUDir(void *id, void *p) { ex_copy(id, "UDir", p, 12); }
API void SetVDir(void *id, void *p) { ex_set(id, "VDir", p, 12, 'f'); }
API void GetVDir(void *id, void *p) { ex_copy(id, "VDir", p, 12); }
API void SetWDir(void *id, void *p) { ex_set(id, "WDir", p, 12, 'f'); }
API void GetWDir(void *id, void *p) { ex_copy(id, "WDir", p, 12); }
API void SetScreenSize(void *id, void *p) { ex_set(id, "ScreenSize", p, 8, 'f'); }
API void GetScreenSize(void *id, void *p) { ex_copy(id, "ScreenSize", p, 8); }
API void SetLensRadius(void *id, float v) { ex_set(id, "LensRadius", &v, sizeof(v), 'f'); }
API float GetLensRadius(void *id) { float v = 0; ex_copy(id, "LensRadius", &v, sizeof(v)); return v; }
API void SetFocalDistance(void *id, float v) { ex_set(id, "FocalDistance", &v, sizeof(v), 'f'); }
API float GetFocalDistance(void *id) { float v = 0; ex_copy(id, "FocalDistance", &v, sizeof(v)); return v; }
API void SetFOV(void *id, float v) { ex_set(id, "FOV", &v, sizeof(v), 'f'); }
API float GetFOV(void *id) { float v = 0; ex_copy(id, "FOV", &v, sizeof(v)); return v; }
API void SetStereo360(void *id, float v) { ex_set(id, "Stereo360", &v, sizeof(v), 'f'); }
API float GetStereo360(void *id) { float v = 0; ex_copy(id, "Stereo360", &v, sizeof(v)); return v; }
API void SetHalfEyeDistance(void *id, float v) { ex_set(id, "HalfEyeDistance", &v, sizeof(v), 'f'); }
API float GetHalfEyeDistance(void *id) { float v = 0; ex_copy(id, "HalfEyeDistance", &v, sizeof(v)); return v; }
API void *CreateLightSULSettingInstance(void) { return ex_new("LightSULSetting"); }
API void DestroyLightSULSettingInstance(void *id) { ex_free(id); }
API void SetSkyLightColor(void *id, void *p) { ex_set(id, "SkyLightColor", p, 12, 'f'); }
API void GetSkyLightColor(void *id, void *p) { ex_copy(id, "SkyLightColor", p, 12); }
API void SetBackGroundColor(void *id, void *p) { ex_set(id, "BackGroundColor", p, 12, 'f'); }
API void GetBackGroundColor(void *id, void *p) { ex_copy(id, "BackGroundColor", p, 12); }
API void SetSkyLightBoost(void *id, float v) { ex_set(id, "SkyLightBoost", &v, sizeof(v), 'f'); }
API float GetSkyLightBoost(void *id) { float v = 0; ex_copy(id, "SkyLightBoost", &v, sizeof(v)); return v; }
API void SetDisplayGamma(void *id, float v) { ex_set(id, "DisplayGamma", &v, sizeof(v), 'f'); }
API float GetDisplayGamma(void *id) { float v = 0; ex_copy(id, "DisplayGamma", &v, sizeof(v)); return v; }
API void SetCausticBoost(void *id, float v) { ex_set(id, "CausticBoost", &v, sizeof(v), 'f'); }
API float GetCausticBoost(void *id) { float v = 0; ex_copy(id, "CausticBoost", &v, sizeof(v)); return v; }
API void SetSoftShadowMapRange(void *id, float v) { ex_set(id, "SoftShadowMapRange", &v, sizeof(v), 'f'); }
API float GetSoftShadowMapRange(void *id) { float v = 0; ex_copy(id, "SoftShadowMapRange", &v, sizeof(v)); return v; }
API void SetPointLightAttenuation(void *id, float v) { ex_set(id, "PointLightAttenuation", &v, sizeof(v), 'f'); }
API float GetPointLightAttenuation(void *id) { float v = 0; ex_copy(id, "PointLightAttenuation", &v, sizeof(v)); return v; }
API void SetSkyLightShadowRayCount(void *id, int32_t v) { ex_set(id, "SkyLightShadowRayCount", &v, sizeof(v), 'i'); }
API int32_t GetSkyLightShadowRayCount(void *id) { int32_t v = 0; ex_copy(id, "SkyLightShadowRayCount", &v, sizeof(v)); return v; }
API void SetNumIndirectLightingBounces(void *id, int32_t v) { ex_set(id, "NumIndirectLightingBounces", &v, sizeof(v), 'i'); }
API int32_t GetNumIndirectLightingBounces(void *id) { int32_t v = 0; ex_copy(id, "NumIndirectLightingBounces", &v, sizeof(v)); return v; }
API void SetIndirectLightingSampleCount(void *id, int32_t v) { ex_set(id, "IndirectLightingSampleCount", &v, sizeof(v), 'i'); }
API int32_t GetIndirectLightingSampleCount(void *id) { int32_t v = 0; ex_copy(id, "IndirectLightingSampleCount", &v, sizeof(v)); return v; }
API void SetPointLightShadowRayCount(void *id, int32_t v) { ex_set(id, "PointLightShadowRayCount", &v, sizeof(v), 'i'); }
API int32_t GetPointLightShadowRayCount(void *id) { int32_t v = 0; ex_copy(id, "PointLightShadowRayCount", &v, sizeof(v)); return v; }
API void SetSpotLightShadowRayCount(void *id, int32_t v) { ex_set(id, "SpotLightShadowRayCount", &v, sizeof(v), 'i'); }
API int32_t GetSpotLightShadowRayCount(void *id) { int32_t v = 0; ex_copy(id, "SpotLightShadowRayCount", &v, sizeof(v)); return v; }
API void SetDirectionalLightShadowRayCount(void *id, int32_t v) { ex_set(id, "DirectionalLightShadowRayCount", &v, sizeof(v), 'i'); }
API int32_t GetDirectionalLightShadowRayCount(void *id) { int32_t v = 0; ex_copy(id, "DirectionalLightShadowRayCount", &v, sizeof(v)); return v; }
API void SetMaxIterationCount(void *id, int32_t v) { ex_set(id, "MaxIterationCount", &v, sizeof(v), 'i'); }
API int32_t GetMaxIterationCount(void *id) { int32_t v = 0; ex_copy(id, "MaxIterationCount", &v, sizeof(v)); return v; }
API void SetCube360MaxIteration(void *id, int32_t v) { ex_set(id, "Cube360MaxIteration", &v, sizeof(v), 'i'); }
API int32_t GetCube360MaxIteration(void *id) { int32_t v = 0; ex_copy(id, "Cube360MaxIteration", &v, sizeof(v)); return v; }
API void SetUseAntiAlias(void *id, uint8_t v) { ex_set(id, "UseAntiAlias", &v, sizeof(v), 'b'); }
API uint8_t GetUseAntiAlias(void *id) { uint8_t v = 0; ex_copy(id, "UseAntiAlias", &v, sizeof(v)); return v; }
API void SetUseShadowMap(void *id, uint8_t v) { ex_set(id, "UseShadowMap", &v, sizeof(v), 'b'); }
API uint8_t GetUseShadowMap(void *id) { uint8_t v = 0; ex_copy(id, "UseShadowMap", &v, sizeof(v)); return v; }
API void SetIsCube360(void *id, uint8_t v) { ex_set(id, "IsCube360", &v, sizeof(v), 'b'); }
API uint8_t GetIsCube360(void *id) { uint8_t v = 0; ex_copy(id, "IsCube360", &v, sizeof(v)); return v; }
API void SetIsSphere360(void *id, uint8_t v) { ex_set(id, "IsSphere360", &v, sizeof(v), 'b'); }
API uint8_t GetIsSphere360(void *id) { uint8_t v = 0; ex_copy(id, "IsSphere360", &v, sizeof(v)); return v; }
API void SetUseHDR(void *id, uint8_t v) { ex_set(id, "UseHDR", &v, sizeof(v), 'b'); }
API uint8_t GetUseHDR(void *id) { uint8_t v = 0; ex_copy(id, "UseHDR", &v, sizeof(v)); return v; }
API void *CreateMaterialInstance(void) { return ex_new("Material"); }
API void DestroyMaterialInstance(void *id) { ex_free(id); }
API void GetMaterialName(void *id, void *p) { ex_copy(id, "MaterialName", p, EX_FILEINFO); }
API void SetMaterialName(void *id, void *p) { ex_set(id, "MaterialName", p, EX_FILEINFO, 's'); }
API void SetEmissiveTexture(void *id, void *p) { ex_set(id, "EmissiveTexture", p, EX_FILEINFO, 's'); }
API void GetEmissiveTexture(void *id, void *p) { ex_copy(id, "EmissiveTexture", p, EX_FILEINFO); }
API void SetDiffuseTexture(void *id, void *p) { ex_set(id, "DiffuseTexture", p, EX_FILEINFO, 's'); }
API void GetDiffuseTexture(void *id, void *p) { ex_copy(id, "DiffuseTexture", p, EX_FILEINFO); }
API void SetSpecularTexture(void *id, void *p) { ex_set(id, "SpecularTexture", p, EX_FILEINFO, 's'); }
API void GetSpecularTexture(void *id, void *p) { ex_copy(id, "SpecularTexture", p, EX_FILEINFO); }
API void SetMaskTexture(void *id, void *p) { ex_set(id, "MaskTexture", p, EX_FILEINFO, 's'); }
API void GetMaskTexture(void *id, void *p) { ex_copy(id, "MaskTexture", p, EX_FILEINFO); }
API void SetNormalTexture(void *id, void *p) { ex_set(id, "NormalTexture", p, EX_FILEINFO, 's'); }
API void GetNormalTexture(void *id, void *p) { ex_copy(id, "NormalTexture", p, EX_FILEINFO); }
API void SetGlossTexture(void *id, void *p) { ex_set(id, "GlossTexture", p, EX_FILEINFO, 's'); }
API void GetGlossTexture(void *id, void *p) { ex_copy(id, "GlossTexture", p, EX_FILEINFO); }
API void SetRefractGlossTexture(void *id, void *p) { ex_set(id, "RefractGlossTexture", p, EX_FILEINFO, 's'); }
API void GetRefractGlossTexture(void *id, void *p) { ex_copy(id, "RefractGlossTexture", p, EX_FILEINFO); }
API void GetTemplateType(void *id, void *p) { ex_copy(id, "TemplateType", p, EX_FILEINFO); }
API void SetSpecularColor(void *id, void *p) { ex_set(id, "SpecularColor", p, 16, 'f'); }
API void GetSpecularColor(void *id, void *p) { ex_copy(id, "SpecularColor", p, 16); }
API void SetTransmissionColor(void *id, void *p) { ex_set(id, "TransmissionColor", p, 16, 'f'); }
API void GetTransmissionColor(void *id, void *p) { ex_copy(id, "TransmissionColor", p, 16); }
API void SetSubSurfaceScatteColor(void *id, void *p) { ex_set(id, "SubSurfaceScatteColor", p, 12, 'f'); }
API void GetSubSurfaceScatteColor(void *id, void *p) { ex_copy(id, "SubSurfaceScatteColor", p, 12); }
API void SetDiffuseColor(void *id, void *p) { ex_set(id, "DiffuseColor", p, 12, 'f'); }
API void GetDiffuseColor(void *id, void *p) { ex_copy(id, "DiffuseColor", p, 12); }
API void SetEmissiveColor(void *id, void *p) { ex_set(id, "EmissiveColor", p, 12, 'f'); }
API void GetEmissiveColor(void *id, void *p) { ex_copy(id, "EmissiveColor", p, 12); }
API void SetEmissiveSize(void *id, void *p) { ex_set(id, "EmissiveSize", p, 8, 'f'); }
API void GetEmissiveSize(void *id, void *p) { ex_copy(id, "EmissiveSize", p, 8); }
API void SetDiffuseSize(void *id, void *p) { ex_set(id, "DiffuseSize", p, 8, 'f'); }
API void GetDiffuseSize(void *id, void *p) { ex_copy(id, "DiffuseSize", p, 8); }
API void SetSpecularSize(void *id, void *p) { ex_set(id, "SpecularSize", p, 8, 'f'); }
API void GetSpecularSize(void *id, void *p) { ex_copy(id, "SpecularSize", p, 8); }
API void SetTransmissionSize(void *id, void *p) { ex_set(id, "TransmissionSize", p, 8, 'f'); }
API void GetTransmissionSize(void *id, void *p) { ex_copy(id, "TransmissionSize", p, 8); }
API void SetNormalSize(void *id, void *p) { ex_set(id, "NormalSize", p, 8, 'f'); }
API void GetNormalSize(void *id, void *p) { ex_copy(id, "NormalSize", p, 8); }
API void SetGlossSize(void *id, void *p) { ex_set(id, "GlossSize", p, 8, 'f'); }
API void GetGlossSize(void *id, void *p) { ex_copy(id, "GlossSize", p, 8); }
API void SetRefractGlossSize(void *id, void *p) { ex_set(id, "RefractGlossSize", p, 8, 'f'); }
API void GetRefractGlossSize(void *id, void *p) { ex_copy(id, "RefractGlossSize", p, 8); }
API void SetDiffuseTextureUVScale(void *id, void *p) { ex_set(id, "DiffuseTextureUVScale", p, 8, 'f'); }
API void GetDiffuseTextureUVScale(void *id, void *p) { ex_copy(id, "DiffuseTextureUVScale", p, 8); }
API void SetEmissiveTextureUVScale(void *id, void *p) { ex_set(id, "EmissiveTextureUVScale", p, 8, 'f'); }
API void GetEmissiveTextureUVScale(void *id, void *p) { ex_copy(id, "EmissiveTextureUVScale", p, 8); }
API void SetMaskTextureUVScale(void *id, void *p) { ex_set(id, "MaskTextureUVScale", p, 8, 'f'); }
API void GetMaskTextureUVScale(void *id, void *p) { ex_copy(id, "MaskTextureUVScale", p, 8); }
API void SetNormalTextureUVScale(void *id, void *p) { ex_set(id, "NormalTextureUVScale", p, 8, 'f'); }
API void GetNormalTextureUVScale(void *id, void *p) { ex_copy(id, "NormalTextureUVScale", p, 8); }
API void SetSpecularTextureUVScale(void *id, void *p) { ex_set(id, "SpecularTextureUVScale", p, 8, 'f'); }
API void GetSpecularTextureUVScale(void *id, void *p) { ex_copy(id, "SpecularTextureUVScale", p, 8); }
API void SetGlossTextureUVScale(void *id, void *p) { ex_set(id, "GlossTextureUVScale", p, 8, 'f'); }
API void GetGlossTextureUVScale(void *id, void *p) { ex_copy(id, "GlossTextureUVScale", p, 8); }
API void SetRefractGlossTextureUVScale(void *id, void *p) { ex_set(id, "RefractGlossTextureUVScale", p, 8, 'f'); }
API void GetRefractGlossTextureUVScale(void *id, void *p) { ex_copy(id, "RefractGlossTextureUVScale", p, 8); }
API void SetDiffuseTextureUVOffset(void *id, void *p) { ex_set(id, "DiffuseTextureUVOffset", p, 8, 'f'); }
API void GetDiffuseTextureUVOffset(void *id, void *p) { ex_copy(id, "DiffuseTextureUVOffset", p, 8); }
API void SetEmissiveTextureUVOffset(void *id, void *p) { ex_set(id, "EmissiveTextureUVOffset", p, 8, 'f'); }
API void GetEmissiveTextureUVOffset(void *id, void *p) { ex_copy(id, "EmissiveTextureUVOffset", p, 8); }
API void SetMaskTextureUVOffset(void *id, void *p) { ex_set(id, "MaskTextureUVOffset", p, 8, 'f'); }
API void GetMaskTextureUVOffset(void *id, void *p) { ex_copy(id, "MaskTextureUVOffset", p, 8); }
API void SetNormalTextureUVOffset(void *id, void *p) { ex_set(id, "NormalTextureUVOffset", p, 8, 'f'); }
API void GetNormalTextureUVOffset(void *id, void *p) { ex_copy(id, "NormalTextureUVOffset", p, 8); }
API void SetSpecularTextureUVOffset(void *id, void *p) { ex_set(id, "SpecularTextureUVOffset", p, 8, 'f'); }
API void GetSpecularTextureUVOffset(void *id, void *p) { ex_copy(id, "SpecularTextureUVOffset", p, 8); }
API void SetGlossTextureUVOffset(void *id, void *p) { ex_set(id, "GlossTextureUVOffset", p, 8, 'f'); }
API void GetGlossTextureUVOffset(void *id, void *p) { ex_copy(id, "GlossTextureUVOffset", p, 8); }
API void SetRefractGlossTextureUVOffset(void *id, void *p) { ex_set(id, "RefractGlossTextureUVOffset", p, 8, 'f'); }
API void GetRefractGlossTextureUVOffset(void *id, void *p) { ex_copy(id, "RefractGlossTextureUVOffset", p, 8); }
API void SetEmissiveBoost(void *id, float v) { ex_set(id, "EmissiveBoost", &v, sizeof(v), 'f'); }
API float GetEmissiveBoost(void *id) { float v = 0; ex_copy(id, "EmissiveBoost", &v, sizeof(v)); return v; }
API void SetDiffuseBoost(void *id, float v) { ex_set(id, "DiffuseBoost", &v, sizeof(v), 'f'); }
API float GetDiffuseBoost(void *id) { float v = 0; ex_copy(id, "DiffuseBoost", &v, sizeof(v)); return v; }
API void SetSpecularBoost(void *id, float v) { ex_set(id, "SpecularBoost", &v, sizeof(v), 'f'); }
API float GetSpecularBoost(void *id) { float v = 0; ex_copy(id, "SpecularBoost", &v, sizeof(v)); return v; }
API void SetNormalBoost(void *id, float v) { ex_set(id, "NormalBoost", &v, sizeof(v), 'f'); }
API float GetNormalBoost(void *id) { float v = 0; ex_copy(id, "NormalBoost", &v, sizeof(v)); return v; }
API void SetReflectBoost(void *id, float v) { ex_set(id, "ReflectBoost", &v, sizeof(v), 'f'); }
API float GetReflectBoost(void *id) { float v = 0; ex_copy(id, "ReflectBoost", &v, sizeof(v)); return v; }
API void SetOpacityMaskClipValue(void *id, float v) { ex_set(id, "OpacityMaskClipValue", &v, sizeof(v), 'f'); }
API float GetOpacityMaskClipValue(void *id) { float v = 0; ex_copy(id, "OpacityMaskClipValue", &v, sizeof(v)); return v; }
API void SetROI(void *id, float v) { ex_set(id, "ROI", &v, sizeof(v), 'f'); }
API float GetROI(void *id) { float v = 0; ex_copy(id, "ROI", &v, sizeof(v)); return v; }
API void SetGloss(void *id, float v) { ex_set(id, "Gloss", &v, sizeof(v), 'f'); }
API float GetGloss(void *id) { float v = 0; ex_copy(id, "Gloss", &v, sizeof(v)); return v; }
API void SetInnerGloss(void *id, float v) { ex_set(id, "InnerGloss", &v, sizeof(v), 'f'); }
API float GetInnerGloss(void *id) { float v = 0; ex_copy(id, "InnerGloss", &v, sizeof(v)); return v; }
API void SetHilightGloss(void *id, float v) { ex_set(id, "HilightGloss", &v, sizeof(v), 'f'); }
API float GetHilightGloss(void *id) { float v = 0; ex_copy(id, "HilightGloss", &v, sizeof(v)); return v; }
API void SetDiffuseBrightnessFallOffEnd(void *id, float v) { ex_set(id, "DiffuseBrightnessFallOffEnd", &v, sizeof(v), 'f'); }
API float GetDiffuseBrightnessFallOffEnd(void *id) { float v = 0; ex_copy(id, "DiffuseBrightnessFallOffEnd", &v, sizeof(v)); return v; }
API void SetDiffuseSaturationFallOffCoffe(void *id, float v) { ex_set(id, "DiffuseSaturationFallOffCoffe", &v, sizeof(v), 'f'); }
API float GetDiffuseSaturationFallOffCoffe(void *id) { float v = 0; ex_copy(id, "DiffuseSaturationFallOffCoffe", &v, sizeof(v)); return v; }
API void SetTransmissionAlpha(void *id, float v) { ex_set(id, "TransmissionAlpha", &v, sizeof(v), 'f'); }
API float GetTransmissionAlpha(void *id) { float v = 0; ex_copy(id, "TransmissionAlpha", &v, sizeof(v)); return v; }
API void SetFresnelPow(void *id, float v) { ex_set(id, "FresnelPow", &v, sizeof(v), 'f'); }
API float GetFresnelPow(void *id) { float v = 0; ex_copy(id, "FresnelPow", &v, sizeof(v)); return v; }
API void SetEmissiveFresnel(void *id, float v) { ex_set(id, "EmissiveFresnel", &v, sizeof(v), 'f'); }
API float GetEmissiveFresnel(void *id) { float v = 0; ex_copy(id, "EmissiveFresnel", &v, sizeof(v)); return v; }
API void SetSubSurfaceScatteBound(void *id, float v) { ex_set(id, "SubSurfaceScatteBound", &v, sizeof(v), 'f'); }
API float GetSubSurfaceScatteBound(void *id) { float v = 0; ex_copy(id, "SubSurfaceScatteBound", &v, sizeof(v)); return v; }
API void SetSubSurfaceScatteFallDownCoffe(void *id, float v) { ex_set(id, "SubSurfaceScatteFallDownCoffe", &v, sizeof(v), 'f'); }
API float GetSubSurfaceScatteFallDownCoffe(void *id) { float v = 0; ex_copy(id, "SubSurfaceScatteFallDownCoffe", &v, sizeof(v)); return v; }
API void SetSubSurfaceScatteColorBrightness(void *id, float v) { ex_set(id, "SubSurfaceScatteColorBrightness", &v, sizeof(v), 'f'); }
API float GetSubSurfaceScatteColorBrightness(void *id) { float v = 0; ex_copy(id, "SubSurfaceScatteColorBrightness", &v, sizeof(v)); return v; }
API void SetSubSurfaceScatteStrength(void *id, float v) { ex_set(id, "SubSurfaceScatteStrength", &v, sizeof(v), 'f'); }
API float GetSubSurfaceScatteStrength(void *id) { float v = 0; ex_copy(id, "SubSurfaceScatteStrength", &v, sizeof(v)); return v; }
API void SetBlendMode(void *id, int32_t v) { ex_set(id, "BlendMode", &v, sizeof(v), 'i'); }
API int32_t GetBlendMode(void *id) { int32_t v = 0; ex_copy(id, "BlendMode", &v, sizeof(v)); return v; }
API void SetFresnelSwitch(void *id, uint8_t v) { ex_set(id, "FresnelSwitch", &v, sizeof(v), 'b'); }
API uint8_t GetFresnelSwitch(void *id) { uint8_t v = 0; ex_copy(id, "FresnelSwitch", &v, sizeof(v)); return v; }
API void SetTwoSided(void *id, uint8_t v) { ex_set(id, "TwoSided", &v, sizeof(v), 'b'); }
API uint8_t GetTwoSided(void *id) { uint8_t v = 0; ex_copy(id, "TwoSided", &v, sizeof(v)); return v; }
API void SetVisibilityForCamera(void *id, uint8_t v) { ex_set(id, "VisibilityForCamera", &v, sizeof(v), 'b'); }
API uint8_t GetVisibilityForCamera(void *id) { uint8_t v = 0; ex_copy(id, "VisibilityForCamera", &v, sizeof(v)); return v; }
API void SetVisibilityForLight(void *id, uint8_t v) { ex_set(id, "VisibilityForLight", &v, sizeof(v), 'b'); }
API uint8_t GetVisibilityForLight(void *id) { uint8_t v = 0; ex_copy(id, "VisibilityForLight", &v, sizeof(v)); return v; }
API void *CreatePackageInstance(void) { return ex_new("Package"); }
API void DestroyPackageInstance(void *id) { ex_free(id); }
API void SetPlacement(void *id, int32_t v) { ex_set(id, "Placement", &v, sizeof(v), 'i'); }
API int32_t GetPlacement(void *id) { int32_t v = 0; ex_copy(id, "Placement", &v, sizeof(v)); return v; }
API void SetPackgeName(void *id, void *p) { ex_set(id, "PackgeName", p, EX_FILEINFO, 's'); }
API void *CreatePostProcessSettingInstance(void) { return ex_new("PostProcessSetting"); }
API void DestroyPostProcessSettingInstance(void *id) { ex_free(id); }
API void SetBrightnessKey(void *id, float v) { ex_set(id, "BrightnessKey", &v, sizeof(v), 'f'); }
API float GetBrightnessKey(void *id) { float v = 0; ex_copy(id, "BrightnessKey", &v, sizeof(v)); return v; }
API void SetBrightPassThreshold(void *id, float v) { ex_set(id, "BrightPassThreshold", &v, sizeof(v), 'f'); }
API float GetBrightPassThreshold(void *id) { float v = 0; ex_copy(id, "BrightPassThreshold", &v, sizeof(v)); return v; }
API void SetBrightPassOffset(void *id, float v) { ex_set(id, "BrightPassOffset", &v, sizeof(v), 'f'); }
API float GetBrightPassOffset(void *id) { float v = 0; ex_copy(id, "BrightPassOffset", &v, sizeof(v)); return v; }
API void SetBloomScale(void *id, float v) { ex_set(id, "BloomScale", &v, sizeof(v), 'f'); }
API float GetBloomScale(void *id) { float v = 0; ex_copy(id, "BloomScale", &v, sizeof(v)); return v; }
API void SetWhiteCutOff(void *id, float v) { ex_set(id, "WhiteCutOff", &v, sizeof(v), 'f'); }
API float GetWhiteCutOff(void *id) { float v = 0; ex_copy(id, "WhiteCutOff", &v, sizeof(v)); return v; }
API void *CreateVrayRenderingSettingInstance(void) { return ex_new("VrayRenderingSetting"); }
API void DestroyVrayRenderingSettingInstance(void *id) { ex_free(id); }
API void SetFilterSize(void *id, float v) { ex_set(id, "FilterSize", &v, sizeof(v), 'f'); }
API void SetFilterParamA(void *id, float v) { ex_set(id, "FilterParamA", &v, sizeof(v), 'f'); }
API void SetFilterParamB(void *id, float v) { ex_set(id, "FilterParamB", &v, sizeof(v), 'f'); }
API void SetFilterParamC(void *id, float v) { ex_set(id, "FilterParamC", &v, sizeof(v), 'f'); }
API void SetGiAoAmount(void *id, float v) { ex_set(id, "GiAoAmount", &v, sizeof(v), 'f'); }
API void SetGiAoRadius(void *id, float v) { ex_set(id, "GiAoRadius", &v, sizeof(v), 'f'); }
API void SetGiAoSubdivs(void *id, float v) { ex_set(id, "GiAoSubdivs", &v, sizeof(v), 'f'); }
API void SetDmcEarlyTerminationAmount(void *id, float v) { ex_set(id, "DmcEarlyTerminationAmount", &v, sizeof(v), 'f'); }
API void SetDmcEarlyTerminationThreshold(void *id, float v) { ex_set(id, "DmcEarlyTerminationThreshold", &v, sizeof(v), 'f'); }
API void SetDmcSubdivsMult(void *id, float v) { ex_set(id, "DmcSubdivsMult", &v, sizeof(v), 'f'); }
API void SetColorMappingDarkMult(void *id, float v) { ex_set(id, "ColorMappingDarkMult", &v, sizeof(v), 'f'); }
API void SetColorMappingBrightMult(void *id, float v) { ex_set(id, "ColorMappingBrightMult", &v, sizeof(v), 'f'); }
API void SetColorMappingGamma(void *id, float v) { ex_set(id, "ColorMappingGamma", &v, sizeof(v), 'f'); }
API void SetLightcacheSampleSize(void *id, float v) { ex_set(id, "LightcacheSampleSize", &v, sizeof(v), 'f'); }
API void SetImageSamplerType(void *id, int32_t v) { ex_set(id, "ImageSamplerType", &v, sizeof(v), 'i'); }
API void SetImageSamplerShadingRate(void *id, int32_t v) { ex_set(id, "ImageSamplerShadingRate", &v, sizeof(v), 'i'); }
API void SetFilterKernel(void *id, int32_t v) { ex_set(id, "FilterKernel", &v, sizeof(v), 'i'); }
API void SetGiIrradmapPreset(void *id, int32_t v) { ex_set(id, "GiIrradmapPreset", &v, sizeof(v), 'i'); }
API void SetGiIrradmapSubdivs(void *id, int32_t v) { ex_set(id, "GiIrradmapSubdivs", &v, sizeof(v), 'i'); }
API void SetGiIrradmapInterpSamples(void *id, int32_t v) { ex_set(id, "GiIrradmapInterpSamples", &v, sizeof(v), 'i'); }
API void SetGiIrradmapMinRate(void *id, int32_t v) { ex_set(id, "GiIrradmapMinRate", &v, sizeof(v), 'i'); }
API void SetGiIrradmapMaxRate(void *id, int32_t v) { ex_set(id, "GiIrradmapMaxRate", &v, sizeof(v), 'i'); }
API void SetColorMappingType(void *id, int32_t v) { ex_set(id, "ColorMappingType", &v, sizeof(v), 'i'); }
API void SetLightcacheSubdivs(void *id, int32_t v) { ex_set(id, "LightcacheSubdivs", &v, sizeof(v), 'i'); }
API void SetDmcEarlyTerminationMinSamples(void *id, int32_t v) { ex_set(id, "DmcEarlyTerminationMinSamples", &v, sizeof(v), 'i'); }
API void SetFilterOn(void *id, uint8_t v) { ex_set(id, "FilterOn", &v, sizeof(v), 'b'); }
API void SetGiAoOn(void *id, uint8_t v) { ex_set(id, "GiAoOn", &v, sizeof(v), 'b'); }
API void SetDmcTimeDependent(void *id, uint8_t v) { ex_set(id, "DmcTimeDependent", &v, sizeof(v), 'b'); }
API void SetLightcacheStoreDirectLight(void *id, uint8_t v) { ex_set(id, "LightcacheStoreDirectLight", &v, sizeof(v), 'b'); }
API void *CreateMeshInstance(void) { return ex_new("Mesh"); }
API void DestroyMeshInstance(void *id) { ex_free(id); }
API void GetMeshName(void *id, void *p) { ex_copy(id, "MeshName", p, EX_FILEINFO); }
API void SetMeshName(void *id, void *p) { ex_set(id, "MeshName", p, EX_FILEINFO, 's'); }
API void *CreateMeshDataInstance(void) { return ex_new("MeshData"); }
API void DestroyMeshDataInstance(void *id) { ex_free(id); }
API void *CreateMeshElementInstance(void) { return ex_new("MeshElement"); }
API void DestroyMeshElementInstance(void *id) { ex_free(id); }
API void GetElementMaterial(void *id, void *p) { ex_copy(id, "ElementMaterial", p, EX_FILEINFO); }
API void SetElementMaterial(void *id, void *p) { ex_set(id, "ElementMaterial", p, EX_FILEINFO, 's'); }
API void *CreateSceneInstance(void) { return ex_new("Scene"); }
API void DestroySceneInstance(void *id) { ex_free(id); }
API void *CreateSceneMeshInfoInstance(void) { return ex_new("SceneMeshInfo"); }
API void DestroySceneMeshInfoInstance(void *id) { ex_free(id); }
API void SetMeshFile(void *id, void *p) { ex_set(id, "MeshFile", p, EX_FILEINFO, 's'); }
API void GetMeshFile(void *id, void *p) { ex_copy(id, "MeshFile", p, EX_FILEINFO); }
