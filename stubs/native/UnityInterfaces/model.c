/* Stand-in for the UnityInterfaces library: brush models, their builders, the CSG build and the mesh callbacks. */
#include <stdlib.h>
#include <string.h>
#include <stdio.h>
#include <math.h>
#include "bsp.h"

#define API __attribute__((visibility("default")))
#define MAT_LEN 256
#define ATTR_LEN 64

typedef void (*CbFailed)(void *, int);
typedef void (*CbModel)(void *);
typedef void (*CbVec)(void *, int, float, float, float);
typedef void (*CbIndex)(void *, int, int);
typedef void (*CbMesh)(void *, int);
typedef void (*CbUV)(void *, int, float, float);
typedef void (*CbMat)(void *, int, const char *, uint32_t, uint32_t, int32_t, void *);
typedef int32_t (*CbPoly)(void *, int32_t, const char *, const char *, const float *, uint32_t, float *, float *,
                          uint8_t *, int32_t *, int32_t *, uint32_t *, char *, int32_t);

static struct
{
    CbFailed failed;
    CbModel created, clear;
    CbVec vertex, normal, tangent, binormal;
    CbIndex index;
    CbMesh reset, post;
    CbUV uv;
    CbMat mat;
    CbPoly poly;
} s_cb;

enum { B_CUBE, B_POLY, B_CONE, B_CYLINDER, B_SPHERE, B_LINEAR, B_SPIRAL, B_CURVED, B_LTYPE, B_UTYPE, B_U3TYPE, B_COUNT };

/* PolygonFlags values: a ceiling face, and one facing up, out of the room above (the builder's outer ceiling). */
enum { PF_CEILING = 7, PF_OUTER_CEILING = 10 };

typedef struct
{
    int sibling, builder, type, enabled, broken, alive;
    char *name;
    double pos[3], rot[4], scl[3];
    unsigned char attr[ATTR_LEN];
    float *poly;
    uint32_t count;
} Brush;

typedef struct Model
{
    double m[16], inv[16];
    int vdir;
    Brush **br;
    int nb;
    struct Model *next;
} Model;

typedef struct
{
    Brush *brush;
    int32_t matId, smooth;
    uint32_t flags;
    char mat[MAT_LEN];
} Face;

typedef struct
{
    Model *m;
    Brush *b;
    Face *faces;
    int nf, capf;
    BList piece, *solid;
    double xf[16];
} Ctx;

/* Builder attribute layouts as the C# side marshals them (sequential, bools as one byte). */
typedef struct { void *Polygon; uint32_t Count; float Height; } APoly;
typedef struct { float Size[3], WallThickness; uint8_t Hollow, Tessellated; } ACube;
typedef struct { float Z, CapZ, OuterRadius, InnerRadius; int32_t Sides; uint8_t AlignToSide, Hollow, Pyramid; } ACone;
typedef struct { float Z, OuterRadius, InnerRadius; int32_t Sides; uint8_t AlignToSide, Hollow, Prism; } ACylinder;
typedef struct { float Radius; int32_t Sides; uint8_t TexMapping; } ASphere;
typedef struct { float StepLength, StepHeight, StepWidth, StepTotalLength, AddToFirstStep; int32_t NumSteps, PlatIndex; uint8_t SideGround, SlopedCeiling; } ALinear;
typedef struct { float InnerRadius, StepWidth, StepHeight, StepThickness, TotalRadian; int32_t NumStepsPer360, NumSteps; uint8_t SlopedCeiling, SlopedFloor, CounterClockwise; } ASpiral;
typedef struct { float InnerRadius, StepHeight, StepWidth, AngleOfCurve, AddToFirstStep; int32_t NumSteps; uint8_t CounterClockwise; } ACurved;
typedef struct { float StepLength, StepHeight, StepWidth, StepTotalLength; int32_t NumSteps, RotateNum, PlatIndex; uint8_t TurnBack, RightAngle, SideGround, SlopedCeiling; } ALType;
typedef struct { float StepLength, StepHeight, StepWidth, StepTotalLength, PlatWidth; int32_t NumSteps, RotateNum, PlatIndex; uint8_t TurnBack, RightAngle, SideGround, SlopedCeiling; } AUType;
typedef struct { float StepLength, StepHeight, StepWidth, StepTotalLength; int32_t NumSteps, FirstRotateNum, SecondRotateNum, FirstPlatIndex, SecondPlatIndex; uint8_t TurnBack, RightAngle, SideGround, SlopedCeiling; } AU3Type;

static const size_t s_attrSize[B_COUNT] = { sizeof(ACube), sizeof(APoly), sizeof(ACone), sizeof(ACylinder), sizeof(ASphere),
    sizeof(ALinear), sizeof(ASpiral), sizeof(ACurved), sizeof(ALType), sizeof(AUType), sizeof(AU3Type) };

static Model *s_models;

API void selroRexSetOnCreateMeshFailed(void *cb) { s_cb.failed = (CbFailed)cb; }
API void selroRexSetOnMeshCreated(void *cb) { s_cb.created = (CbModel)cb; }
API void selroRexSetInsertVertex(void *cb) { s_cb.vertex = (CbVec)cb; }
API void selroRexSetInsertVertexIndex(void *cb) { s_cb.index = (CbIndex)cb; }
API void selroRexSetReset(void *cb) { s_cb.reset = (CbMesh)cb; }
API void selroRexSetInsertNormal(void *cb) { s_cb.normal = (CbVec)cb; }
API void selroRexSetInsertTangent(void *cb) { s_cb.tangent = (CbVec)cb; }
API void selroRexSetInsertBinormal(void *cb) { s_cb.binormal = (CbVec)cb; }
API void selroRexSetInsertUV(void *cb) { s_cb.uv = (CbUV)cb; }
API void selroRexSetInsertMaterial(void *cb) { s_cb.mat = (CbMat)cb; }
API void selroRexSetPostSetting(void *cb) { s_cb.post = (CbMesh)cb; }
API void selroRexSetClearMeshData(void *cb) { s_cb.clear = (CbModel)cb; }
API void selroRexSetOnPolygonCreated(void *cb) { s_cb.poly = (CbPoly)cb; }

/* ---- small vector and matrix helpers (matrices row-major, m[r*4+c]) ---- */

static void v_sub(double *o, const double *a, const double *b) { for (int k = 0; k < 3; k++) o[k] = a[k] - b[k]; }
static double v_dot(const double *a, const double *b) { return a[0] * b[0] + a[1] * b[1] + a[2] * b[2]; }
static void v_cross(double *o, const double *a, const double *b)
{
    double r[3] = { a[1] * b[2] - a[2] * b[1], a[2] * b[0] - a[0] * b[2], a[0] * b[1] - a[1] * b[0] };
    memcpy(o, r, sizeof(r));
}
static int v_norm(double *a)
{
    double l = sqrt(v_dot(a, a));
    if (l < 1e-12)
    {
        return 0;
    }
    for (int k = 0; k < 3; k++) a[k] /= l;
    return 1;
}
static void v_set(double *o, double x, double y, double z) { o[0] = x; o[1] = y; o[2] = z; }
static void v_mad(double *o, const double *a, const double *b, double s) { for (int k = 0; k < 3; k++) o[k] = a[k] + b[k] * s; }

static void m_mul(double *o, const double *a, const double *b)
{
    double r[16];
    for (int i = 0; i < 4; i++)
        for (int j = 0; j < 4; j++)
            r[i * 4 + j] = a[i * 4] * b[j] + a[i * 4 + 1] * b[4 + j] + a[i * 4 + 2] * b[8 + j] + a[i * 4 + 3] * b[12 + j];
    memcpy(o, r, sizeof(r));
}

static void m_point(double *o, const double *m, const double *p)
{
    double r[3];
    for (int i = 0; i < 3; i++) r[i] = m[i * 4] * p[0] + m[i * 4 + 1] * p[1] + m[i * 4 + 2] * p[2] + m[i * 4 + 3];
    memcpy(o, r, sizeof(r));
}

static void m_dir(double *o, const double *m, const double *p)
{
    double r[3];
    for (int i = 0; i < 3; i++) r[i] = m[i * 4] * p[0] + m[i * 4 + 1] * p[1] + m[i * 4 + 2] * p[2];
    memcpy(o, r, sizeof(r));
}

static double m_det3(const double *m)
{
    return m[0] * (m[5] * m[10] - m[6] * m[9]) - m[1] * (m[4] * m[10] - m[6] * m[8]) + m[2] * (m[4] * m[9] - m[5] * m[8]);
}

/* Inverse of an affine matrix (last row 0 0 0 1). */
static void m_inverse(double *o, const double *m)
{
    double d = m_det3(m);
    if (fabs(d) < 1e-30)
    {
        d = 1e-30;
    }
    double r[16] = { 0 };
    r[0] = (m[5] * m[10] - m[6] * m[9]) / d;
    r[1] = (m[2] * m[9] - m[1] * m[10]) / d;
    r[2] = (m[1] * m[6] - m[2] * m[5]) / d;
    r[4] = (m[6] * m[8] - m[4] * m[10]) / d;
    r[5] = (m[0] * m[10] - m[2] * m[8]) / d;
    r[6] = (m[2] * m[4] - m[0] * m[6]) / d;
    r[8] = (m[4] * m[9] - m[5] * m[8]) / d;
    r[9] = (m[1] * m[8] - m[0] * m[9]) / d;
    r[10] = (m[0] * m[5] - m[1] * m[4]) / d;
    for (int i = 0; i < 3; i++) r[i * 4 + 3] = -(r[i * 4] * m[3] + r[i * 4 + 1] * m[7] + r[i * 4 + 2] * m[11]);
    r[15] = 1;
    memcpy(o, r, sizeof(r));
}

static void m_trs(double *o, const double *t, const double *q, const double *s)
{
    double x = q[0], y = q[1], z = q[2], w = q[3];
    double r[9] = { 1 - 2 * (y * y + z * z), 2 * (x * y - w * z), 2 * (x * z + w * y),
                    2 * (x * y + w * z), 1 - 2 * (x * x + z * z), 2 * (y * z - w * x),
                    2 * (x * z - w * y), 2 * (y * z + w * x), 1 - 2 * (x * x + y * y) };
    memset(o, 0, sizeof(double) * 16);
    for (int i = 0; i < 3; i++)
    {
        for (int j = 0; j < 3; j++) o[i * 4 + j] = r[i * 3 + j] * s[j];
        o[i * 4 + 3] = t[i];
    }
    o[15] = 1;
}

/* ---- registry ---- */

static Model *find_model(void *p)
{
    for (Model *m = s_models; m; m = m->next)
        if (m == p) return m;
    return NULL;
}

static Brush *find_brush(void *p)
{
    for (Model *m = s_models; m; m = m->next)
        for (int i = 0; i < m->nb; i++)
            if (m->br[i] == p) return m->br[i];
    return NULL;
}

static Brush *model_brush(Model *m, void *p)
{
    for (int i = 0; m && i < m->nb; i++)
        if (m->br[i] == p) return m->br[i];
    return NULL;
}

static void apply_default(int builder, void *attr)
{
    if (!attr || builder < 0 || builder >= B_COUNT)
    {
        return;
    }
    memset(attr, 0, s_attrSize[builder]);
    switch (builder)
    {
    case B_CUBE: { ACube *a = attr; a->Size[0] = a->Size[1] = a->Size[2] = 1; a->WallThickness = 0.1f; break; }
    case B_POLY: { APoly *a = attr; a->Height = 1; break; }
    case B_CONE: { ACone *a = attr; a->Z = 1; a->CapZ = 0.2f; a->OuterRadius = 0.5f; a->InnerRadius = 0.4f; a->Sides = 8; a->AlignToSide = 1; break; }
    case B_CYLINDER: { ACylinder *a = attr; a->Z = 1; a->OuterRadius = 0.5f; a->InnerRadius = 0.4f; a->Sides = 8; a->AlignToSide = 1; break; }
    case B_SPHERE: { ASphere *a = attr; a->Radius = 0.5f; a->Sides = 8; break; }
    case B_LINEAR: { ALinear *a = attr; a->StepLength = 0.3f; a->StepHeight = 0.17f; a->StepWidth = 1; a->StepTotalLength = 0.6f; a->NumSteps = 10; a->SideGround = 1; break; }
    case B_SPIRAL: { ASpiral *a = attr; a->InnerRadius = 0.2f; a->StepWidth = 0.8f; a->StepHeight = 0.17f; a->StepThickness = 0.05f; a->TotalRadian = 360; a->NumStepsPer360 = 12; a->NumSteps = 12; break; }
    case B_CURVED: { ACurved *a = attr; a->InnerRadius = 1; a->StepHeight = 0.17f; a->StepWidth = 1; a->AngleOfCurve = 90; a->NumSteps = 10; break; }
    case B_LTYPE: { ALType *a = attr; a->StepLength = 0.3f; a->StepHeight = 0.17f; a->StepWidth = 1; a->StepTotalLength = 1; a->NumSteps = 16; a->PlatIndex = 8; a->SideGround = 1; break; }
    case B_UTYPE: { AUType *a = attr; a->StepLength = 0.3f; a->StepHeight = 0.17f; a->StepWidth = 1; a->StepTotalLength = 1; a->PlatWidth = 1; a->NumSteps = 16; a->PlatIndex = 8; a->SideGround = 1; break; }
    case B_U3TYPE: { AU3Type *a = attr; a->StepLength = 0.3f; a->StepHeight = 0.17f; a->StepWidth = 1; a->StepTotalLength = 1; a->NumSteps = 18; a->FirstPlatIndex = 6; a->SecondPlatIndex = 12; a->SideGround = 1; break; }
    }
}

API void *selroRexModelStart(const float *matrix, int32_t vDirection)
{
    Model *m = calloc(1, sizeof(Model));
    for (int c = 0; c < 4; c++)
        for (int r = 0; r < 4; r++)
            m->m[r * 4 + c] = matrix ? matrix[c * 4 + r] : (r == c);
    m_inverse(m->inv, m->m);
    m->vdir = vDirection;
    m->next = s_models;
    s_models = m;
    return m;
}

static void free_model(Model *m)
{
    for (int i = 0; i < m->nb; i++)
    {
        free(m->br[i]->name);
        free(m->br[i]->poly);
        free(m->br[i]);
    }
    free(m->br);
    free(m);
}

API void selroRexModelOnDestroy(void *data)
{
    for (Model **pp = &s_models; *pp; pp = &(*pp)->next)
    {
        if (*pp == data)
        {
            Model *m = *pp;
            *pp = m->next;
            free_model(m);
            return;
        }
    }
}

API void selroRexCleanup(void)
{
    while (s_models)
    {
        Model *m = s_models;
        s_models = m->next;
        free_model(m);
    }
}

API void *selroRexBrushCreate(void *model, int32_t siblingIndex, int32_t builderType, int32_t brushType, const char *brushName, int32_t bCallback)
{
    Model *m = find_model(model);
    if (!m)
    {
        return NULL;
    }
    Brush *b = calloc(1, sizeof(Brush));
    b->sibling = siblingIndex;
    b->builder = builderType;
    b->type = brushType;
    b->name = strdup(brushName ? brushName : "");
    b->enabled = b->alive = 1;
    b->rot[3] = 1;
    b->scl[0] = b->scl[1] = b->scl[2] = 1;
    if (bCallback)
    {
        apply_default(builderType, b->attr);
    }
    /* Brushes stay allocated until their model goes. */
    m->br = realloc(m->br, sizeof(Brush *) * (m->nb + 1));
    m->br[m->nb++] = b;
    return b;
}

API void *selroRexBrushOnDestroy(void *model, void *brush)
{
    Brush *b = model_brush(find_model(model), brush);
    if (b)
    {
        b->alive = 0;
        free(b->poly);
        b->poly = NULL;
        b->count = 0;
    }
    return NULL;
}

API void selroRexBrushEnable(void *brush, int32_t bEnable)
{
    Brush *b = find_brush(brush);
    if (b) b->enabled = bEnable != 0;
}

API void selroRexBrushSetType(void *brush, int32_t brushType)
{
    Brush *b = find_brush(brush);
    if (b) b->type = brushType;
}

API void selroRexBrushSetMatBrokenSurf(void *brush, int32_t brokenSurf)
{
    Brush *b = find_brush(brush);
    if (b) b->broken = brokenSurf != 0;
}

API void selroRexBrushSetPosition(void *model, void *brush, const float *v)
{
    Brush *b = model_brush(find_model(model), brush);
    if (b && v) for (int k = 0; k < 3; k++) b->pos[k] = v[k];
}

API void selroRexBrushSetRotation(void *model, void *brush, const float *q)
{
    Brush *b = model_brush(find_model(model), brush);
    if (b && q) for (int k = 0; k < 4; k++) b->rot[k] = q[k];
}

API void selroRexBrushSetScale(void *model, void *brush, const float *v)
{
    Brush *b = model_brush(find_model(model), brush);
    if (b && v) for (int k = 0; k < 3; k++) b->scl[k] = v[k];
}

API void selroRexBuilderApplyData(void *modelData, void *brushData, void *attrData)
{
    Brush *b = model_brush(find_model(modelData), brushData);
    if (!b || !attrData || b->builder < 0 || b->builder >= B_COUNT)
    {
        return;
    }
    memcpy(b->attr, attrData, s_attrSize[b->builder]);
    if (b->builder == B_POLY)
    {
        APoly *a = (APoly *)b->attr;
        free(b->poly);
        b->count = a->Polygon ? a->Count : 0;
        b->poly = malloc(sizeof(float) * 3 * (b->count + 1));
        if (b->count) memcpy(b->poly, a->Polygon, sizeof(float) * 3 * b->count);
        a->Polygon = NULL;
    }
}

API void selroRexBuilderApplyDefault(void *modelData, int32_t builderType, void *attrData)
{
    (void)modelData;
    apply_default(builderType, attrData);
}

/* ---- faces ---- */

static void default_uv(const double *n, const double *p, int vdir, double *uv)
{
    double ax = fabs(n[0]), ay = fabs(n[1]), az = fabs(n[2]);
    if (ay >= ax && ay >= az)
    {
        uv[0] = p[0];
        uv[1] = p[2];
    }
    else if (ax >= az)
    {
        uv[0] = p[2];
        uv[1] = p[1];
    }
    else
    {
        uv[0] = p[0];
        uv[1] = p[1];
    }
    if (vdir)
    {
        uv[1] = -uv[1];
    }
}

static int face_normal(double (*p)[3], int n, double *nrm)
{
    BPoly t;
    BVert v[n];
    for (int i = 0; i < n; i++) memcpy(v[i].p, p[i], sizeof(v[i].p));
    t.v = v;
    t.n = n;
    if (!bsp_plane(&t))
    {
        return 0;
    }
    memcpy(nrm, t.nrm, sizeof(t.nrm));
    return 1;
}

static void push_poly(Ctx *c, BVert *v, int n, int face)
{
    BPoly p;
    p.v = malloc(sizeof(BVert) * n);
    memcpy(p.v, v, sizeof(BVert) * n);
    p.n = n;
    p.face = face;
    /* A sliver (collinear points, its normal mere rounding) lies off its own plane: dropped. */
    int flat = bsp_plane(&p);
    for (int i = 0; flat && i < n; i++) flat = fabs(v_dot(p.nrm, p.v[i].p) - p.w) <= bsp_eps;
    if (flat)
    {
        bsp_push(&c->piece, p);
    }
    else
    {
        free(p.v);
    }
}

/* Splits a planar polygon into convex parts (itself, or ear-clipped triangles). */
static void push_convex(Ctx *c, BVert *v, int n, const double *nrm, int face)
{
    int convex = 1;
    for (int i = 0; i < n && convex; i++)
    {
        double e0[3], e1[3], x[3];
        v_sub(e0, v[(i + 1) % n].p, v[i].p);
        v_sub(e1, v[(i + 2) % n].p, v[(i + 1) % n].p);
        v_cross(x, e0, e1);
        convex = v_dot(x, nrm) > -1e-9;
    }
    if (convex)
    {
        push_poly(c, v, n, face);
        return;
    }
    int idx[n], m = n;
    for (int i = 0; i < n; i++) idx[i] = i;
    int guard = 0;
    for (int i = 0; m > 3 && guard < 2 * n * n; guard++)
    {
        int a = idx[i % m], b = idx[(i + 1) % m], d = idx[(i + 2) % m];
        double e0[3], e1[3], x[3];
        v_sub(e0, v[b].p, v[a].p);
        v_sub(e1, v[d].p, v[b].p);
        v_cross(x, e0, e1);
        int ear = v_dot(x, nrm) > 1e-12;
        for (int k = 0; k < m && ear; k++)
        {
            int q = idx[k];
            if (q == a || q == b || q == d) continue;
            int inside = 1;
            const int tri[3] = { a, b, d };
            for (int j = 0; j < 3; j++)
            {
                double e[3], f[3], t[3];
                v_sub(e, v[tri[(j + 1) % 3]].p, v[tri[j]].p);
                v_sub(f, v[q].p, v[tri[j]].p);
                v_cross(t, e, f);
                if (v_dot(t, nrm) < 0) inside = 0;
            }
            if (inside) ear = 0;
        }
        if (ear)
        {
            BVert t[3] = { v[a], v[b], v[d] };
            push_poly(c, t, 3, face);
            memmove(&idx[(i + 1) % m], &idx[(i + 1) % m + 1], sizeof(int) * (m - (i + 1) % m - 1));
            m--;
        }
        else
        {
            i++;
        }
    }
    if (m >= 3)
    {
        BVert t[3] = { v[idx[0]], v[idx[1]], v[idx[2]] };
        push_poly(c, t, 3, face);
    }
}

/* Where set, the normal that OnPolygonCreated is told instead of the face's own. */
static const double *s_told_normal;

/* Reports one face of a brush through OnPolygonCreated, records its attributes and adds its
   native-space polygon to the current piece. Points are brush-local. */
static void add_face(Ctx *c, const char *item, double (*p)[3], int n)
{
    double nrm[3];
    if (n < 3 || !face_normal(p, n, nrm))
    {
        return;
    }
    const double *told = s_told_normal ? s_told_normal : nrm;
    float pts[3 * n], uvs[2 * n], fn[3] = { (float)told[0], (float)told[1], (float)told[2] };
    for (int i = 0; i < n; i++)
    {
        double uv[2];
        default_uv(nrm, p[i], c->m->vdir, uv);
        for (int k = 0; k < 3; k++) pts[i * 3 + k] = (float)p[i][k];
        uvs[i * 2] = (float)uv[0];
        uvs[i * 2 + 1] = (float)uv[1];
    }
    if (c->nf == c->capf)
    {
        c->capf = c->capf ? c->capf * 2 : 64;
        c->faces = realloc(c->faces, sizeof(Face) * c->capf);
    }
    Face *f = &c->faces[c->nf];
    memset(f, 0, sizeof(Face));
    f->brush = c->b;
    uint8_t uvMode = 0;
    if (s_cb.poly)
    {
        s_cb.poly(c->m, c->b->sibling, c->b->name, item, fn, (uint32_t)n, pts, uvs, &uvMode, &f->smooth, &f->matId, &f->flags, f->mat, MAT_LEN);
        f->mat[MAT_LEN - 1] = 0;
    }
    if (f->flags == PF_CEILING)
    {
        /* The face's normal in the world: the model's matrix after the brush's native-space one. */
        double w[16], up[3];
        m_mul(w, c->m->m, c->xf);
        m_dir(up, w, nrm);
        if (up[1] > 0)
        {
            f->flags = PF_OUTER_CEILING;
        }
    }
    int face = c->nf++;
    BVert v[n];
    int rev = m_det3(c->xf) < 0;
    for (int i = 0; i < n; i++)
    {
        int j = rev ? n - 1 - i : i;
        m_point(v[j].p, c->xf, p[i]);
        v[j].uv[0] = uvs[i * 2];
        v[j].uv[1] = uvs[i * 2 + 1];
    }
    BPoly t = { .v = v, .n = n };
    if (bsp_plane(&t))
    {
        push_convex(c, v, n, t.nrm, face);
    }
}

/* Merges the closed piece built so far into the brush's solid. */
static void end_piece(Ctx *c)
{
    BList res = { 0 };
    bsp_union(c->solid, &c->piece, &res);
    *c->solid = res;
    memset(&c->piece, 0, sizeof(c->piece));
}

typedef void (*SideName)(char *buf, const double *outward, const double *center, int idx, const void *ud);

/* Where set, the normal both caps of the next prism are told (see add_face). */
static const double *s_caps_told;

/* A prism: bottom polygon p (its outward normal points away from d), top = p + d. */
static void prism(Ctx *c, double (*p)[3], int n, const double *d, const char *bottom, const char *top, SideName sn, const void *ud, int idx)
{
    double q[n][3], rq[n][3], s[4][3];
    char name[64];
    for (int i = 0; i < n; i++) v_mad(q[i], p[i], d, 1);
    for (int i = 0; i < n; i++) memcpy(rq[i], q[n - 1 - i], sizeof(rq[i]));
    s_told_normal = s_caps_told;
    add_face(c, bottom, p, n);
    add_face(c, top, rq, n);
    s_told_normal = NULL;
    for (int i = 0; i < n; i++)
    {
        int j = (i + 1) % n;
        memcpy(s[0], p[j], sizeof(s[0]));
        memcpy(s[1], p[i], sizeof(s[1]));
        memcpy(s[2], q[i], sizeof(s[2]));
        memcpy(s[3], q[j], sizeof(s[3]));
        double nrm[3], ctr[3];
        if (!face_normal(s, 4, nrm))
        {
            continue;
        }
        for (int k = 0; k < 3; k++) ctr[k] = (s[0][k] + s[1][k] + s[2][k] + s[3][k]) / 4;
        if (sn)
        {
            sn(name, nrm, ctr, idx, ud);
        }
        else
        {
            snprintf(name, sizeof(name), "Side_%d", i + 1);
        }
        add_face(c, name, s, 4);
    }
    end_piece(c);
}

/* Makes the horizontal polygon p face down (outward for a bottom) and extrudes it up by h. */
static void prism_up(Ctx *c, double (*p)[3], int n, double h, const char *bottom, const char *top, SideName sn, const void *ud, int idx)
{
    double nrm[3], d[3] = { 0, h, 0 };
    if (h <= 0 || !face_normal(p, n, nrm))
    {
        return;
    }
    if (nrm[1] > 0)
    {
        for (int i = 0, j = n - 1; i < j; i++, j--)
        {
            double t[3];
            memcpy(t, p[i], sizeof(t));
            memcpy(p[i], p[j], sizeof(t));
            memcpy(p[j], t, sizeof(t));
        }
    }
    prism(c, p, n, d, bottom, top, sn, ud, idx);
}

typedef struct { double o[3], f[3], r[3]; } Walker;

static void step_side(char *buf, const double *out, const double *ctr, int idx, const void *ud)
{
    const Walker *w = ud;
    (void)ctr;
    double df = v_dot(out, w->f), dr = v_dot(out, w->r);
    const char *s = fabs(df) > fabs(dr) ? (df < 0 ? "front" : "back") : (dr < 0 ? "left" : "right");
    snprintf(buf, 64, "%s_%d", s, idx);
}

static void step_box(Ctx *c, const Walker *w, double depth, double width, double y0, double y1, int idx)
{
    double p[4][3];
    char top[32], bottom[32];
    memcpy(p[0], w->o, sizeof(p[0]));
    v_mad(p[1], w->o, w->f, depth);
    v_mad(p[2], p[1], w->r, width);
    v_mad(p[3], w->o, w->r, width);
    for (int i = 0; i < 4; i++) p[i][1] = y0;
    snprintf(top, sizeof(top), "top_%d", idx);
    snprintf(bottom, sizeof(bottom), "bottom_%d", idx);
    prism_up(c, p, 4, y1 - y0, bottom, top, step_side, w, idx);
}

static void arc_side(char *buf, const double *out, const double *ctr, int idx, const void *ud)
{
    const double *sgn = ud;
    double rad[3] = { ctr[0], 0, ctr[2] }, tan[3];
    v_norm(rad);
    v_set(tan, -rad[2] * sgn[0], 0, rad[0] * sgn[0]);
    double dr = v_dot(out, rad), dt = v_dot(out, tan);
    const char *s = fabs(dr) > fabs(dt) ? (dr > 0 ? "outer" : "inner") : (dt < 0 ? "front" : "back");
    snprintf(buf, 64, "%s_%d", s, idx);
}

static void spiral(Ctx *c, double ri, double width, double h, double thick, double step, int n, int ccw, double first)
{
    double sgn = ccw ? 1 : -1, ro = ri + width;
    for (int i = 0; i < n; i++)
    {
        double a0 = i * step * sgn, a1 = (i + 1) * step * sgn, top = (i + 1) * h, p[4][3];
        v_set(p[0], ri * cos(a0), 0, ri * sin(a0));
        v_set(p[1], ro * cos(a0), 0, ro * sin(a0));
        v_set(p[2], ro * cos(a1), 0, ro * sin(a1));
        v_set(p[3], ri * cos(a1), 0, ri * sin(a1));
        double y0 = fmax(0, top - h - thick - (i == 0 ? first : 0));
        for (int k = 0; k < 4; k++) p[k][1] = y0;
        char tn[32], bn[32];
        snprintf(tn, sizeof(tn), "top_%d", i);
        snprintf(bn, sizeof(bn), "bottom_%d", i);
        prism_up(c, p, 4, top - y0, bn, tn, arc_side, &sgn, i);
    }
}

/* Straight flights with landings: at each landing index the walker turns 90 (or 180) degrees. */
static void flights(Ctx *c, double len, double h, double width, double land, int n, const int *plat, int nplat, int uturn, int left, int ground)
{
    Walker w;
    v_set(w.o, 0, 0, 0);
    v_set(w.f, 0, 0, 1);
    v_set(w.r, 1, 0, 0);
    for (int i = 0; i < n; i++)
    {
        double top = (i + 1) * h, y0 = ground ? 0 : fmax(0, top - 2 * h);
        int isPlat = 0;
        for (int k = 0; k < nplat; k++) isPlat |= plat[k] == i;
        if (!isPlat)
        {
            step_box(c, &w, len, width, y0, top, i);
            v_mad(w.o, w.o, w.f, len);
            continue;
        }
        Walker l = w;
        double f[3], r[3];
        memcpy(f, w.f, sizeof(f));
        memcpy(r, w.r, sizeof(r));
        if (uturn)
        {
            double depth = land > 0 ? land : width;
            if (left) v_mad(l.o, w.o, r, -width);
            step_box(c, &l, depth, 2 * width, y0, top, i);
            v_mad(w.o, w.o, f, depth);
            if (!left) v_mad(w.o, w.o, r, 2 * width);
            for (int k = 0; k < 3; k++) { w.f[k] = -f[k]; w.r[k] = -r[k]; }
        }
        else
        {
            step_box(c, &l, width, width, y0, top, i);
            if (!left)
            {
                v_mad(w.o, w.o, f, width);
                v_mad(w.o, w.o, r, width);
            }
            for (int k = 0; k < 3; k++)
            {
                w.f[k] = left ? -r[k] : r[k];
                w.r[k] = left ? f[k] : -f[k];
            }
        }
    }
}

static int plat_or_half(int p, int n)
{
    return p > 0 && p < n ? p : n / 2;
}

/* Builds the brush's solid from its closed pieces (one prism, or steps and landings). */
static void build_brush(Ctx *c)
{
    Brush *b = c->b;
    const void *a = b->attr;
    switch (b->builder)
    {
    case B_POLY:
    {
        const APoly *ap = a;
        int n = (int)b->count;
        if (n < 3 || ap->Height <= 0 || !b->poly) break;
        double p[n][3], nrm[3], d[3];
        for (int i = 0; i < n; i++) for (int k = 0; k < 3; k++) p[i][k] = b->poly[i * 3 + k];
        if (!face_normal(p, n, nrm)) break;
        /* The input polygon is the bottom; it faces away from the extrusion. */
        for (int k = 0; k < 3; k++) d[k] = -nrm[k] * ap->Height;
        /* Both caps are told the extrusion's direction, as the caps' flag setters read it. */
        double up[3] = { -nrm[0], -nrm[1], -nrm[2] };
        s_caps_told = up;
        prism(c, p, n, d, "Bottom", "Top", NULL, NULL, 0);
        s_caps_told = NULL;
        break;
    }
    case B_CUBE:
    {
        const ACube *ac = a;
        double sx = ac->Size[0] / 2, sz = ac->Size[2] / 2;
        double p[4][3] = { { -sx, -ac->Size[1] / 2, -sz }, { sx, -ac->Size[1] / 2, -sz }, { sx, -ac->Size[1] / 2, sz }, { -sx, -ac->Size[1] / 2, sz } };
        prism_up(c, p, 4, ac->Size[1], "Bottom", "Top", NULL, NULL, 0);
        break;
    }
    case B_CYLINDER:
    case B_CONE:
    {
        const ACylinder *cy = a;
        const ACone *co = a;
        int cone = b->builder == B_CONE, n = cone ? co->Sides : cy->Sides;
        double ro = cone ? co->OuterRadius : cy->OuterRadius, z = cone ? co->Z : cy->Z;
        int align = cone ? co->AlignToSide : cy->AlignToSide;
        if (n < 3 || n > 512 || ro <= 0 || z <= 0) break;
        double off = align ? M_PI / n : 0, p[n][3];
        for (int i = 0; i < n; i++) v_set(p[i], ro * cos(off + 2 * M_PI * i / n), 0, -ro * sin(off + 2 * M_PI * i / n));
        if (!cone)
        {
            prism_up(c, p, n, z, "Cap", "Cap", NULL, NULL, 0);
            break;
        }
        double apex[3] = { 0, z, 0 }, t[3][3];
        char name[32];
        /* The base runs clockwise seen from above so that it faces down. */
        for (int i = 0; i < n; i++) p[i][2] = -p[i][2];
        add_face(c, "Cap", p, n);
        for (int i = 0; i < n; i++)
        {
            memcpy(t[0], p[(i + 1) % n], sizeof(t[0]));
            memcpy(t[1], p[i], sizeof(t[1]));
            memcpy(t[2], apex, sizeof(t[2]));
            snprintf(name, sizeof(name), "Side_%d", i + 1);
            add_face(c, name, t, 3);
        }
        break;
    }
    case B_SPHERE:
    {
        const ASphere *as = a;
        int n = as->Sides < 4 ? 4 : as->Sides > 64 ? 64 : as->Sides, rows = n / 2;
        double r = as->Radius, q[4][3];
        char name[32];
        if (r <= 0) break;
        for (int i = 0; i < rows; i++)
        {
            double t0 = M_PI * i / rows, t1 = M_PI * (i + 1) / rows;
            for (int j = 0; j < n; j++)
            {
                double p0 = 2 * M_PI * j / n, p1 = 2 * M_PI * (j + 1) / n;
                v_set(q[0], r * sin(t0) * cos(p0), r * cos(t0), r * sin(t0) * sin(p0));
                v_set(q[1], r * sin(t0) * cos(p1), r * cos(t0), r * sin(t0) * sin(p1));
                v_set(q[2], r * sin(t1) * cos(p1), r * cos(t1), r * sin(t1) * sin(p1));
                v_set(q[3], r * sin(t1) * cos(p0), r * cos(t1), r * sin(t1) * sin(p0));
                snprintf(name, sizeof(name), "Side_%d", i * n + j + 1);
                if (i == 0) add_face(c, name, q + 1, 3);
                else if (i == rows - 1) { memcpy(q[2], q[3], sizeof(q[2])); add_face(c, name, q, 3); }
                else add_face(c, name, q, 4);
            }
        }
        break;
    }
    case B_LINEAR:
    {
        const ALinear *al = a;
        Walker w;
        v_set(w.o, 0, 0, 0);
        v_set(w.f, 0, 0, 1);
        v_set(w.r, 1, 0, 0);
        for (int i = 0; i < al->NumSteps && i < 1000; i++)
        {
            double top = (i + 1) * al->StepHeight, depth = al->StepLength + (i == 0 ? al->AddToFirstStep : 0);
            if (al->PlatIndex > 0 && i == al->PlatIndex && al->StepTotalLength > depth) depth = al->StepTotalLength;
            step_box(c, &w, depth, al->StepWidth, al->SideGround ? 0 : fmax(0, top - 2 * al->StepHeight), top, i);
            v_mad(w.o, w.o, w.f, depth);
        }
        break;
    }
    case B_SPIRAL:
    {
        const ASpiral *sp = a;
        int per = sp->NumStepsPer360 > 0 ? sp->NumStepsPer360 : 12;
        int n = sp->NumSteps > 0 ? sp->NumSteps : (int)(sp->TotalRadian / 360.0 * per);
        spiral(c, sp->InnerRadius, sp->StepWidth, sp->StepHeight, sp->StepThickness, 2 * M_PI / per, n < 1000 ? n : 1000, sp->CounterClockwise, 0);
        break;
    }
    case B_CURVED:
    {
        const ACurved *cu = a;
        int n = cu->NumSteps > 0 && cu->NumSteps < 1000 ? cu->NumSteps : 1;
        spiral(c, cu->InnerRadius, cu->StepWidth, cu->StepHeight, cu->StepHeight, cu->AngleOfCurve * M_PI / 180 / n, n, cu->CounterClockwise, cu->AddToFirstStep);
        break;
    }
    case B_LTYPE:
    {
        const ALType *l = a;
        int n = l->NumSteps < 1000 ? l->NumSteps : 1000, p = plat_or_half(l->PlatIndex, n);
        flights(c, l->StepLength, l->StepHeight, l->StepWidth, 0, n, &p, 1, 0, l->TurnBack, l->SideGround);
        break;
    }
    case B_UTYPE:
    {
        const AUType *u = a;
        int n = u->NumSteps < 1000 ? u->NumSteps : 1000, p = plat_or_half(u->PlatIndex, n);
        flights(c, u->StepLength, u->StepHeight, u->StepWidth, u->PlatWidth, n, &p, 1, 1, u->TurnBack, u->SideGround);
        break;
    }
    case B_U3TYPE:
    {
        const AU3Type *u = a;
        int n = u->NumSteps < 1000 ? u->NumSteps : 1000;
        int p[2] = { plat_or_half(u->FirstPlatIndex, n), u->SecondPlatIndex > 0 && u->SecondPlatIndex < n ? u->SecondPlatIndex : n * 2 / 3 };
        flights(c, u->StepLength, u->StepHeight, u->StepWidth, 0, n, p, 2, 0, u->TurnBack, u->SideGround);
        break;
    }
    }
    end_piece(c);
}

/* ---- build and mesh output ---- */

typedef struct
{
    int face;
    int *polys;
    int n, cap;
} Group;

static int same_key(const Face *a, const Face *b)
{
    return a->brush == b->brush && a->matId == b->matId && a->flags == b->flags && strcmp(a->mat, b->mat) == 0;
}

static void emit_group(Model *m, int k, Group *g, BList *res, Face *faces)
{
    int nv = 0;
    for (int i = 0; i < g->n; i++) nv += res->a[g->polys[i]].n;
    double (*pos)[3] = malloc(sizeof(double) * 3 * nv), (*nrm)[3] = malloc(sizeof(double) * 3 * nv);
    int *smooth = malloc(sizeof(int) * nv), v = 0;
    for (int i = 0; i < g->n; i++)
    {
        BPoly *p = &res->a[g->polys[i]];
        double fn[3];
        m_dir(fn, m->m, p->nrm);
        v_norm(fn);
        for (int j = 0; j < p->n; j++, v++)
        {
            m_point(pos[v], m->m, p->v[j].p);
            memcpy(nrm[v], fn, sizeof(fn));
            smooth[v] = faces[p->face].smooth;
        }
    }
    /* Faces sharing a non-zero smoothing group average their normals at shared positions. */
    double (*sn)[3] = malloc(sizeof(double) * 3 * nv);
    double tol = bsp_eps * cbrt(fabs(m_det3(m->m))) * 10;
    for (int a = 0; a < nv; a++)
    {
        memcpy(sn[a], nrm[a], sizeof(sn[a]));
        if (!smooth[a]) continue;
        double seen[8][3];
        int ns = 1;
        memcpy(seen[0], nrm[a], sizeof(seen[0]));
        for (int b = 0; b < nv && ns < 8; b++)
        {
            double d[3];
            v_sub(d, pos[a], pos[b]);
            if (smooth[b] != smooth[a] || v_dot(d, d) > tol * tol) continue;
            int dup = 0;
            for (int s = 0; s < ns; s++) dup |= v_dot(seen[s], nrm[b]) > 0.9999;
            if (dup) continue;
            memcpy(seen[ns++], nrm[b], sizeof(seen[0]));
            for (int q = 0; q < 3; q++) sn[a][q] += nrm[b][q];
        }
        if (!v_norm(sn[a])) memcpy(sn[a], nrm[a], sizeof(sn[a]));
    }
    if (s_cb.reset) s_cb.reset(m, k);
    v = 0;
    int tris = 0;
    for (int i = 0; i < g->n; i++)
    {
        BPoly *p = &res->a[g->polys[i]];
        double t[3] = { 0, 0, 0 }, bn[3], *n0 = nrm[v];
        /* Tangent frame from how u and v run over the polygon. */
        for (int j = 1; j + 1 < p->n; j++)
        {
            double e1[3], e2[3];
            v_sub(e1, pos[v + j], pos[v]);
            v_sub(e2, pos[v + j + 1], pos[v]);
            double du1 = p->v[j].uv[0] - p->v[0].uv[0], dv1 = p->v[j].uv[1] - p->v[0].uv[1];
            double du2 = p->v[j + 1].uv[0] - p->v[0].uv[0], dv2 = p->v[j + 1].uv[1] - p->v[0].uv[1];
            double det = du1 * dv2 - du2 * dv1;
            if (fabs(det) < 1e-12) continue;
            for (int q = 0; q < 3; q++) t[q] = (e1[q] * dv2 - e2[q] * dv1) / det;
            break;
        }
        v_mad(t, t, n0, -v_dot(t, n0));
        if (!v_norm(t))
        {
            double ax[3] = { fabs(n0[0]) < 0.9 ? 1 : 0, fabs(n0[0]) < 0.9 ? 0 : 1, 0 };
            v_cross(t, ax, n0);
            v_norm(t);
        }
        v_cross(bn, n0, t);
        for (int j = 0; j < p->n; j++)
        {
            double *q = pos[v + j];
            if (s_cb.vertex) s_cb.vertex(m, k, (float)q[0], (float)q[1], (float)q[2]);
            if (s_cb.normal) s_cb.normal(m, k, (float)sn[v + j][0], (float)sn[v + j][1], (float)sn[v + j][2]);
            if (s_cb.tangent) s_cb.tangent(m, k, (float)t[0], (float)t[1], (float)t[2]);
            if (s_cb.binormal) s_cb.binormal(m, k, (float)bn[0], (float)bn[1], (float)bn[2]);
            if (s_cb.uv) s_cb.uv(m, k, (float)p->v[j].uv[0], (float)p->v[j].uv[1]);
        }
        for (int j = 1; j + 1 < p->n; j++)
        {
            double e1[3], e2[3], x[3];
            v_sub(e1, pos[v + j], pos[v]);
            v_sub(e2, pos[v + j + 1], pos[v]);
            v_cross(x, e1, e2);
            if (v_dot(x, x) < 1e-16) continue;
            if (s_cb.index)
            {
                s_cb.index(m, k, v);
                s_cb.index(m, k, v + j);
                s_cb.index(m, k, v + j + 1);
            }
            tris++;
        }
        v += p->n;
    }
    Face *f = &faces[g->face];
    if (s_cb.mat) s_cb.mat(m, k, f->mat, 0, (uint32_t)tris, (int32_t)f->flags, f->brush);
    if (s_cb.post) s_cb.post(m, k);
    free(pos);
    free(nrm);
    free(sn);
    free(smooth);
}

static int by_sibling(const void *a, const void *b)
{
    const Brush *x = *(Brush *const *)a, *y = *(Brush *const *)b;
    return x->sibling - y->sibling;
}

API void selroRexModelUpdate(void *data)
{
    Model *m = find_model(data);
    if (!m)
    {
        return;
    }
    /* About 0.05 mm, expressed in the model's native units. */
    double scale = cbrt(fabs(m_det3(m->m)));
    bsp_eps = 5e-5 / (scale > 0 ? scale : 1);

    Brush **order = malloc(sizeof(Brush *) * (m->nb + 1));
    int n = 0;
    for (int i = 0; i < m->nb; i++)
        if (m->br[i]->alive && m->br[i]->enabled) order[n++] = m->br[i];
    /* Stable sort by sibling index: insertion order breaks ties. */
    for (int i = 1; i < n; i++)
        for (int j = i; j > 0 && by_sibling(&order[j - 1], &order[j]) > 0; j--)
        {
            Brush *t = order[j];
            order[j] = order[j - 1];
            order[j - 1] = t;
        }

    Ctx c;
    memset(&c, 0, sizeof(c));
    c.m = m;
    BList result = { 0 };
    for (int i = 0; i < n; i++)
    {
        Brush *b = order[i];
        BList solid = { 0 }, next = { 0 };
        double trs[16];
        c.b = b;
        c.solid = &solid;
        m_trs(trs, b->pos, b->rot, b->scl);
        m_mul(c.xf, m->inv, trs);
        build_brush(&c);
        if (b->type == 2)
        {
            bsp_subtract(&result, &solid, &next);
        }
        else
        {
            bsp_union(&result, &solid, &next);
        }
        result = next;
    }
    free(order);

    Group *groups = NULL;
    int ng = 0;
    for (int i = 0; i < result.n; i++)
    {
        int f = result.a[i].face, g = 0;
        while (g < ng && !same_key(&c.faces[groups[g].face], &c.faces[f])) g++;
        if (g == ng)
        {
            groups = realloc(groups, sizeof(Group) * (ng + 1));
            memset(&groups[ng], 0, sizeof(Group));
            groups[ng++].face = f;
        }
        Group *gr = &groups[g];
        if (gr->n == gr->cap)
        {
            gr->cap = gr->cap ? gr->cap * 2 : 8;
            gr->polys = realloc(gr->polys, sizeof(int) * gr->cap);
        }
        gr->polys[gr->n++] = i;
    }
    /* Meshes of an earlier build must not survive into this one. */
    if (s_cb.clear) s_cb.clear(m);
    for (int g = 0; g < ng; g++)
    {
        emit_group(m, g, &groups[g], &result, c.faces);
        free(groups[g].polys);
    }
    free(groups);
    bsp_free_list(&result);
    free(c.faces);
    if (s_cb.created) s_cb.created(m);
}
