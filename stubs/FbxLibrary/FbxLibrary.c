/* Stands in for the FBX SDK wrapper library (FbxLibrary): keeps the nodes and keys it is given and writes them as BVH or ASCII FBX. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <math.h>

/* As CloneExporter.cs passes them: translation in cm, Euler angles in degrees (Unity's order: R = Ry Rx Rz),
   key times in milliseconds, interpolation 1 constant, 2 cubic, 3 linear, bools as 4-byte ints. */
enum { T, R, S };
typedef struct { double time, v[3][3]; int interp, apply[3]; } Key;
typedef struct { char *name, *parent; double rest[3][3]; Key *keys; int nkeys; } Node;
typedef struct { Node *nodes; int count; } Animator;
typedef struct { int n; double *t, (*v)[3]; int *interp; } Curve;

void *CloneAnimator_New(void) { return calloc(1, sizeof(Animator)); }

int TestInt(void) { return 1; }

static int find(Animator *a, const char *name)
{
    for (int i = 0; i < a->count; i++) if (!strcmp(a->nodes[i].name, name)) return i;
    return -1;
}

void CloneAnimator_SetNode(Animator *a, const char *parent, const char *name, const double *t, const double *r, const double *s)
{
    int i = find(a, name);
    if (i < 0) {
        a->nodes = realloc(a->nodes, (a->count + 1) * sizeof(Node));
        i = a->count++;
        memset(&a->nodes[i], 0, sizeof(Node));
        a->nodes[i].name = strdup(name);
    }
    Node *n = &a->nodes[i];
    free(n->parent);
    n->parent = strdup(parent);
    memcpy(n->rest[T], t, sizeof n->rest[T]); memcpy(n->rest[R], r, sizeof n->rest[R]); memcpy(n->rest[S], s, sizeof n->rest[S]);
}

/* Keys for a node that was never set are dropped. */
void CloneAnimator_AddKey(Animator *a, const char *name, double time, const double *t, const double *r, const double *s,
                          int interp, int applyT, int applyR, int applyS)
{
    int i = find(a, name);
    if (i < 0) return;
    Node *n = &a->nodes[i];
    n->keys = realloc(n->keys, (n->nkeys + 1) * sizeof(Key));
    Key *k = &n->keys[n->nkeys++];
    k->time = time; k->interp = interp;
    memcpy(k->v[T], t, sizeof k->v[T]); memcpy(k->v[R], r, sizeof k->v[R]); memcpy(k->v[S], s, sizeof k->v[S]);
    k->apply[T] = applyT; k->apply[R] = applyR; k->apply[S] = applyS;
}

void CloneAnimator_Destroy(Animator *a)
{
    if (!a) return;
    for (int i = 0; i < a->count; i++) { free(a->nodes[i].name); free(a->nodes[i].parent); free(a->nodes[i].keys); }
    free(a->nodes);
    free(a);
}

/* A node whose parent was never set hangs from the scene root. */
static int parent_of(Animator *a, int i) { return a->nodes[i].parent[0] ? find(a, a->nodes[i].parent) : -1; }

/* One channel's keys in time order; rotations unrolled so no step jumps more than 180 degrees. */
static Curve curve_of(Node *n, int ch)
{
    Curve c = { 0, malloc((n->nkeys + 1) * sizeof(double)), malloc((n->nkeys + 1) * sizeof *c.v), malloc((n->nkeys + 1) * sizeof(int)) };
    for (int k = 0; k < n->nkeys; k++) {
        if (!n->keys[k].apply[ch]) continue;
        int j = c.n++;
        while (j > 0 && c.t[j - 1] > n->keys[k].time) { c.t[j] = c.t[j - 1]; memcpy(c.v[j], c.v[j - 1], sizeof c.v[j]); c.interp[j] = c.interp[j - 1]; j--; }
        c.t[j] = n->keys[k].time; memcpy(c.v[j], n->keys[k].v[ch], sizeof c.v[j]); c.interp[j] = n->keys[k].interp;
    }
    for (int j = 1; ch == R && j < c.n; j++)
        for (int x = 0; x < 3; x++) c.v[j][x] -= 360 * round((c.v[j][x] - c.v[j - 1][x]) / 360);
    return c;
}

static void free_curve(Curve *c) { free(c->t); free(c->v); free(c->interp); c->n = 0; }

/* The value at a time: held by a constant key, else a straight line to the next key; held at both ends. */
static void sample(const Curve *c, const double *rest, double time, double *out)
{
    if (c->n == 0) { memcpy(out, rest, 3 * sizeof(double)); return; }
    int j = 0;
    while (j + 1 < c->n && c->t[j + 1] <= time) j++;
    double f = (j + 1 < c->n && time > c->t[j] && c->interp[j] != 1) ? (time - c->t[j]) / (c->t[j + 1] - c->t[j]) : 0;
    for (int x = 0; x < 3; x++) out[x] = c->v[j][x] + (f > 0 ? f * (c->v[j + 1][x] - c->v[j][x]) : 0);
}

static void resample(Curve *c, const double *rest, int fps)
{
    if (c->n < 2 || fps <= 0) return;
    double step = 1000.0 / fps;
    Curve r = { (int)floor((c->t[c->n - 1] - c->t[0]) / step + 1e-6) + 1 };
    r.t = malloc(r.n * sizeof(double)); r.v = malloc(r.n * sizeof *r.v); r.interp = malloc(r.n * sizeof(int));
    for (int i = 0, j = 0; i < r.n; i++) {
        r.t[i] = c->t[0] + i * step;
        sample(c, rest, r.t[i], r.v[i]);
        while (j + 1 < c->n && c->t[j + 1] <= r.t[i]) j++;
        r.interp[i] = c->interp[j];
    }
    free_curve(c);
    *c = r;
}

/* Drops the keys that a straight line between their kept neighbours gives back to within 0.01. */
static void reduce(Curve *c)
{
    int kept = c->n ? 1 : 0;
    for (int i = 1; i < c->n; i++) {
        int last = kept - 1, drop = i + 1 < c->n;
        for (int x = 0; drop && x < 3; x++) {
            double f = (c->t[i] - c->t[last]) / (c->t[i + 1] - c->t[last]);
            drop = fabs(c->v[last][x] + f * (c->v[i + 1][x] - c->v[last][x]) - c->v[i][x]) < 0.01;
        }
        if (drop) continue;
        c->t[kept] = c->t[i]; memcpy(c->v[kept], c->v[i], sizeof c->v[i]); c->interp[kept] = c->interp[i];
        kept++;
    }
    c->n = kept;
}

static void bvh_joint(FILE *f, Animator *a, int i, int depth)
{
    Node *n = &a->nodes[i];
    fprintf(f, "%*s%s %s\n%*s{\n%*sOFFSET %.6f %.6f %.6f\n", depth, "", depth ? "JOINT" : "ROOT", n->name, depth, "",
            depth + 1, "", n->rest[T][0], n->rest[T][1], n->rest[T][2]);
    fprintf(f, "%*sCHANNELS %s\n", depth + 1, "", depth ? "3 Yrotation Xrotation Zrotation" : "6 Xposition Yposition Zposition Yrotation Xrotation Zrotation");
    int children = 0;
    for (int c = 0; c < a->count; c++)
        if (parent_of(a, c) == i) { bvh_joint(f, a, c, depth + 1); children++; }
    if (!children) fprintf(f, "%*sEnd Site\n%*s{\n%*sOFFSET 0 0 0\n%*s}\n", depth + 1, "", depth + 1, "", depth + 2, "", depth + 1, "");
    fprintf(f, "%*s}\n", depth, "");
}

/* The joints in the order their channels are written: depth first from the hips. */
static int bvh_order(Animator *a, int i, int *order, int count)
{
    order[count++] = i;
    for (int c = 0; c < a->count; c++) if (parent_of(a, c) == i) count = bvh_order(a, c, order, count);
    return count;
}

/* Writes the tree under the hips sampled every spf seconds from the first key, with enough frames that the last one
   reaches the last key (a time past it holds the last key's value, so the file ends on the take's last pose); 1 if written. */
int CloneAnimator_ExportBVH(Animator *a, const char *hip, double spf, const char *filename)
{
    int h = find(a, hip);
    if (h < 0 || spf <= 0) return 0;
    int *order = malloc(a->count * sizeof(int)), joints = bvh_order(a, h, order, 0);
    Curve *curves = calloc(2 * joints, sizeof(Curve));
    double start = INFINITY, end = -INFINITY;
    for (int j = 0; j < joints; j++)
        for (int ch = T; ch <= R; ch++) {
            Curve *c = &curves[2 * j + ch];
            *c = curve_of(&a->nodes[order[j]], ch);
            if (c->n) { start = fmin(start, c->t[0]); end = fmax(end, c->t[c->n - 1]); }
        }
    FILE *f = start <= end ? fopen(filename, "w") : NULL;
    if (f) {
        int frames = 1;
        while (start + (frames - 1) * spf * 1000 < end) frames++;
        fprintf(f, "HIERARCHY\n");
        bvh_joint(f, a, h, 0);
        fprintf(f, "MOTION\nFrames: %d\nFrame Time: %.6f\n", frames, spf);
        for (int i = 0; i < frames; i++) {
            double time = start + i * spf * 1000, v[3];
            for (int j = 0; j < joints; j++) {
                Node *n = &a->nodes[order[j]];
                if (j == 0) { sample(&curves[T], n->rest[T], time, v); fprintf(f, "%.6f %.6f %.6f ", v[0], v[1], v[2]); }
                sample(&curves[2 * j + R], n->rest[R], time, v);
                fprintf(f, "%.6f %.6f %.6f%s", v[1], v[0], v[2], j + 1 < joints ? " " : "\n");
            }
        }
        fclose(f);
    }
    for (int j = 0; j < 2 * joints; j++) free_curve(&curves[j]);
    free(curves); free(order);
    return f != NULL;
}

static const char *channel_names[] = { "T", "R", "S" }, *properties[] = { "Lcl Translation", "Lcl Rotation", "Lcl Scaling" };

static void fbx_array(FILE *f, const char *name, int n, const Curve *c, int what, int x)
{
    fprintf(f, "\t\t%s: *%d {\n\t\t\ta: ", name, n);
    for (int k = 0; k < n; k++) {
        if (what == 0) fprintf(f, "%lld", (long long)llround(c->t[k] * 46186158.0)); /* KTime: 46186158000 a second */
        else if (what == 1) fprintf(f, "%.6f", c->v[k][x]);
        else if (what == 2) fprintf(f, "%d", c->interp[k] == 1 ? 2 : c->interp[k] == 2 ? 264 : 4); /* constant, cubic auto, linear */
        else if (what == 3) fprintf(f, "0,0,218434821,0");
        else fprintf(f, "1");
        fprintf(f, k + 1 < n ? "," : "\n\t\t}\n");
    }
}

/* Writes every node as a Model, with an AnimationCurveNode (and three AnimationCurves) for each keyed channel.
   Always ASCII whatever fileFormat asks; fileVersion "FBX2014xx" picks 7.4, "FBX2016xx" 7.5 and so on. */
void CloneAnimator_Export(Animator *a, int fileFormat, const char *filename, const char *fileVersion,
                          int useUnroll, int useKeyReducer, int useResampler, int fps)
{
    if (!a->count) return;
    Curve *curves = calloc(3 * a->count, sizeof(Curve));
    int nodes = 0;
    double end = 0;
    for (int i = 0; i < a->count; i++)
        for (int ch = T; ch <= S; ch++) {
            Curve *c = &curves[3 * i + ch];
            *c = curve_of(&a->nodes[i], ch);
            if (useResampler) resample(c, a->nodes[i].rest[ch], fps);
            if (useKeyReducer) reduce(c);
            for (int k = 0; ch == R && !useUnroll && k < c->n; k++)
                for (int x = 0; x < 3; x++) c->v[k][x] -= 360 * floor(c->v[k][x] / 360);
            if (c->n) { nodes++; end = fmax(end, c->t[c->n - 1]); }
        }
    FILE *f = fopen(filename, "w");
    if (!f) { for (int i = 0; i < 3 * a->count; i++) free_curve(&curves[i]); free(curves); return; }
    int year = 0;
    sscanf(fileVersion, "FBX%4d", &year);
    int version = year >= 2016 ? 7500 : year >= 2011 ? 7100 + (year - 2011) * 100 : 7400;
    long long stop = llround(end * 46186158.0);
    fprintf(f, "; FBX %d.%d.0 project file\n; ----------------------------------------------------\n\n", version / 1000, version / 100 % 10);
    fprintf(f, "FBXHeaderExtension:  {\n\tFBXHeaderVersion: 1003\n\tFBXVersion: %d\n\tCreator: \"FbxLibrary stand-in\"\n}\n", version);
    fprintf(f, "GlobalSettings:  {\n\tVersion: 1000\n\tProperties70:  {\n"
               "\t\tP: \"UpAxis\", \"int\", \"Integer\", \"\",1\n\t\tP: \"UpAxisSign\", \"int\", \"Integer\", \"\",1\n"
               "\t\tP: \"FrontAxis\", \"int\", \"Integer\", \"\",2\n\t\tP: \"FrontAxisSign\", \"int\", \"Integer\", \"\",1\n"
               "\t\tP: \"CoordAxis\", \"int\", \"Integer\", \"\",0\n\t\tP: \"CoordAxisSign\", \"int\", \"Integer\", \"\",1\n"
               "\t\tP: \"UnitScaleFactor\", \"double\", \"Number\", \"\",1\n\t\tP: \"TimeMode\", \"enum\", \"\", \"\",14\n"
               "\t\tP: \"CustomFrameRate\", \"double\", \"Number\", \"\",%d\n\t\tP: \"TimeSpanStop\", \"KTime\", \"Time\", \"\",%lld\n\t}\n}\n",
            fps > 0 ? fps : 30, stop);
    fprintf(f, "Definitions:  {\n\tVersion: 100\n\tCount: %d\n\tObjectType: \"GlobalSettings\" {\n\t\tCount: 1\n\t}\n"
               "\tObjectType: \"Model\" {\n\t\tCount: %d\n\t}\n\tObjectType: \"NodeAttribute\" {\n\t\tCount: %d\n\t}\n"
               "\tObjectType: \"AnimationStack\" {\n\t\tCount: 1\n\t}\n\tObjectType: \"AnimationLayer\" {\n\t\tCount: 1\n\t}\n"
               "\tObjectType: \"AnimationCurveNode\" {\n\t\tCount: %d\n\t}\n\tObjectType: \"AnimationCurve\" {\n\t\tCount: %d\n\t}\n}\n",
            3 + 2 * a->count + 4 * nodes, a->count, a->count, nodes, 3 * nodes);
    /* Ids: model i is 1000000+i, its attribute 2000000+i; channel c = 3i+ch has curve node 3000000+c and curves 4000000+3c+x. */
    fprintf(f, "Objects:  {\n");
    for (int i = 0; i < a->count; i++) {
        Node *n = &a->nodes[i];
        fprintf(f, "\tNodeAttribute: %d, \"NodeAttribute::%s\", \"LimbNode\" {\n\t\tTypeFlags: \"Skeleton\"\n\t}\n", 2000000 + i, n->name);
        fprintf(f, "\tModel: %d, \"Model::%s\", \"LimbNode\" {\n\t\tVersion: 232\n\t\tProperties70:  {\n"
                   "\t\t\tP: \"RotationOrder\", \"enum\", \"\", \"\",4\n", 1000000 + i, n->name);
        for (int ch = T; ch <= S; ch++)
            fprintf(f, "\t\t\tP: \"%s\", \"%s\", \"\", \"A\",%.6f,%.6f,%.6f\n", properties[ch], properties[ch], n->rest[ch][0], n->rest[ch][1], n->rest[ch][2]);
        fprintf(f, "\t\t}\n\t\tShading: Y\n\t\tCulling: \"CullingOff\"\n\t}\n");
    }
    fprintf(f, "\tAnimationStack: 5000000, \"AnimStack::Take 001\", \"\" {\n\t\tProperties70:  {\n"
               "\t\t\tP: \"LocalStop\", \"KTime\", \"Time\", \"\",%lld\n\t\t\tP: \"ReferenceStop\", \"KTime\", \"Time\", \"\",%lld\n\t\t}\n\t}\n"
               "\tAnimationLayer: 5000001, \"AnimLayer::BaseLayer\", \"\" {\n\t}\n", stop, stop);
    for (int i = 0; i < 3 * a->count; i++) {
        Curve *c = &curves[i];
        if (!c->n) continue;
        fprintf(f, "\tAnimationCurveNode: %d, \"AnimCurveNode::%s\", \"\" {\n\t\tProperties70:  {\n", 3000000 + i, channel_names[i % 3]);
        for (int x = 0; x < 3; x++) fprintf(f, "\t\t\tP: \"d|%c\", \"Number\", \"\", \"A\",%.6f\n", 'X' + x, c->v[0][x]);
        fprintf(f, "\t\t}\n\t}\n");
        for (int x = 0; x < 3; x++) {
            fprintf(f, "\tAnimationCurve: %d, \"AnimCurve::\", \"\" {\n\t\tDefault: %.6f\n\t\tKeyVer: 4009\n", 4000000 + 3 * i + x, c->v[0][x]);
            fbx_array(f, "KeyTime", c->n, c, 0, x);
            fbx_array(f, "KeyValueFloat", c->n, c, 1, x);
            fbx_array(f, "KeyAttrFlags", c->n, c, 2, x);
            fbx_array(f, "KeyAttrDataFloat", 4 * c->n, c, 3, x);
            fbx_array(f, "KeyAttrRefCount", c->n, c, 4, x);
            fprintf(f, "\t}\n");
        }
    }
    fprintf(f, "}\nConnections:  {\n");
    for (int i = 0; i < a->count; i++) {
        int p = parent_of(a, i);
        fprintf(f, "\tC: \"OO\",%d,%d\n\tC: \"OO\",%d,%d\n", 1000000 + i, p < 0 ? 0 : 1000000 + p, 2000000 + i, 1000000 + i);
    }
    fprintf(f, "\tC: \"OO\",5000001,5000000\n");
    for (int i = 0; i < 3 * a->count; i++) {
        if (!curves[i].n) continue;
        fprintf(f, "\tC: \"OO\",%d,5000001\n\tC: \"OP\",%d,%d, \"%s\"\n", 3000000 + i, 3000000 + i, 1000000 + i / 3, properties[i % 3]);
        for (int x = 0; x < 3; x++) fprintf(f, "\tC: \"OP\",%d,%d, \"d|%c\"\n", 4000000 + 3 * i + x, 3000000 + i, 'X' + x);
    }
    fprintf(f, "}\nTakes:  {\n\tCurrent: \"Take 001\"\n\tTake: \"Take 001\" {\n\t\tFileName: \"Take_001.tak\"\n"
               "\t\tLocalTime: 0,%lld\n\t\tReferenceTime: 0,%lld\n\t}\n}\n", stop, stop);
    fclose(f);
    for (int i = 0; i < 3 * a->count; i++) free_curve(&curves[i]);
    free(curves);
}
