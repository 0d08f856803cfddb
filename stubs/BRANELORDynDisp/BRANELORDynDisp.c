/*
 * Stand-in for BRANELORDynDisp.dll, the maker's native Direct3D renderer, which can't be had here.
 * It draws nothing. It holds only the entry points that the display-model jobs run under Mono call
 * (BRANELORDynDispModel: create, fill, finalize, frame info, sets and labels, delete), hands back
 * model ids and success, and keeps only what it must to answer the model's queries: whether a
 * model is finalized, and the names of its element sets and node/element labels.
 *
 * Build (from the repository root; Mono resolves DllImport("BRANELORDynDisp.dll") to
 * libBRANELORDynDisp.so in the assembly's directory, where the 001 project copies it):
 *   gcc -shared -fPIC -O2 -o stubs/BRANELORDynDisp/libBRANELORDynDisp.so stubs/BRANELORDynDisp/BRANELORDynDisp.c
 *
 * Win32 BOOL results are returned as int (1 success, 0 failure), as .NET marshals bool.
 */
#include <stdlib.h>
#include <string.h>

#define MAX_MODELS 256

typedef struct
{
    char **items;
    int count;
} names_t;

typedef struct
{
    int live;
    int finalized;
    names_t sets;
    names_t nodeLabels;
    names_t elementLabels;
} model_t;

static model_t models[MAX_MODELS];

static model_t *find_model(int modelId)
{
    if (modelId < 1 || modelId > MAX_MODELS || !models[modelId - 1].live)
        return NULL;
    return &models[modelId - 1];
}

static void names_add(names_t *n, const char *text)
{
    char **items = realloc(n->items, sizeof(char *) * (n->count + 1));
    if (items == NULL)
        return;
    n->items = items;
    n->items[n->count++] = strdup(text == NULL ? "" : text);
}

static const char *names_get(const names_t *n, int index)
{
    if (index < 0 || index >= n->count)
        return NULL;
    return n->items[index];
}

static void names_clear(names_t *n)
{
    for (int i = 0; i < n->count; i++)
        free(n->items[i]);
    free(n->items);
    n->items = NULL;
    n->count = 0;
}

static void clear_model(model_t *m)
{
    m->finalized = 0;
    names_clear(&m->sets);
    names_clear(&m->nodeLabels);
    names_clear(&m->elementLabels);
}

/* ---- model lifetime ---- */

/* The 21 counts size the native model; the stand-in keeps none of them. */
int CreateNewModel(int totalElems, int totalNodes, int auxElems, int auxNodes, int waveHarmsEst,
                   int waveHarmsAct, int elemSets, int addedMasses, int pointLoads, int boundNodes,
                   int currentPts, int panels, int vessels, int positionsStored, int nodeLabels,
                   int elementLabels, int vesselProfiles, int bodyProfiles, int profileLines,
                   int profilePolys, int guides)
{
    for (int i = 0; i < MAX_MODELS; i++)
    {
        if (!models[i].live)
        {
            memset(&models[i], 0, sizeof(model_t));
            models[i].live = 1;
            return i + 1;
        }
    }
    return -1;
}

int ResetModel(int modelId, int totalElems, int totalNodes, int auxElems, int auxNodes, int waveHarmsEst,
               int waveHarmsAct, int elemSets, int addedMasses, int pointLoads, int boundNodes,
               int currentPts, int panels, int vessels, int positionsStored, int nodeLabels,
               int elementLabels, int vesselProfiles, int bodyProfiles, int profileLines,
               int profilePolys, int guides)
{
    model_t *m = find_model(modelId);
    if (m == NULL)
        return 0;
    clear_model(m);
    return 1;
}

int DeleteModel(int modelId)
{
    model_t *m = find_model(modelId);
    if (m == NULL)
        return 0;
    clear_model(m);
    m->live = 0;
    return 1;
}

int FinalizeModelDefinition(int modelId)
{
    model_t *m = find_model(modelId);
    if (m == NULL)
        return 0;
    m->finalized = 1;
    return 1;
}

int IsFinalized(int modelId)
{
    model_t *m = find_model(modelId);
    return m != NULL && m->finalized;
}

/* ---- model contents: accepted for a live model, not kept ---- */

#define LIVE(id) (find_model(id) != NULL)

int DefineWaterDepth(int modelId, float depth) { return LIVE(modelId); }
int AddNode(int modelId, int tag, float x, float y, float z, int contact) { return LIVE(modelId); }
int AddElement(int modelId, int tag, int n1, int n2, float diameter, int colour) { return LIVE(modelId); }
int AddAuxNode(int modelId, int tag, float x, float y, float z) { return LIVE(modelId); }
int AddAuxElement(int modelId, int tag, int n1, int n2, float diameter, int colour) { return LIVE(modelId); }
int AddSeabedMesh(int modelId, int nVerts, int nPolys, int nLines, const float *coords, const float *norms,
                  const int *polys, const int *lines) { return LIVE(modelId); }
void DefineWaveDominantDirection(int modelId, float direction) { }
int AddWaveHarmonicEstimated(int modelId, float amp, float num, float freq, float phase, float dirn) { return LIVE(modelId); }
int AddWaveHarmonicActual(int modelId, float amp, float num, float freq, float phase, float dirn) { return LIVE(modelId); }
int AddPointMass(int modelId, int node) { return LIVE(modelId); }
int AddPointLoad(int modelId, int node, int dof, int sign) { return LIVE(modelId); }
int AddBoundaryNode(int modelId, int node) { return LIVE(modelId); }
int AddCurrentData(int modelId, float depth, float velocity, float direction) { return LIVE(modelId); }
int AddPanel(int modelId, int tag, int n1, int n2, int n3, int colour) { return LIVE(modelId); }
int SetAuxGenInfo(int modelId, int firstNode, int firstElem, int firstPanel) { return LIVE(modelId); }
int AddVessel(int modelId, const char *name, float x, float y, float z, float yaw, float roll, float pitch) { return LIVE(modelId); }
int AddProfileLine(int modelId, int itemType, int itemId, float p1x, float p1y, float p1z,
                   float p2x, float p2y, float p2z, int colour) { return LIVE(modelId); }
int AddProfilePoly(int modelId, int itemType, int itemId, float p1x, float p1y, float p1z,
                   float p2x, float p2y, float p2z, float p3x, float p3y, float p3z, int colour) { return LIVE(modelId); }
int SetProfilePositions(int modelId, int numVessel, const float *vesselCops, const float *vesselOrients,
                        int numBody, const float *bodyCops, const float *bodyOrients,
                        const int *vesselFlags, const int *bodyFlags) { return LIVE(modelId); }
int AddGuideSurface(int modelId, int type, float height, float width, float thickness, const float *origin,
                    const float *axes, float startAngle, float subtendedAngle, int internal) { return LIVE(modelId); }
int SetElementColourTable(int modelId, int nColours, const int *table) { return LIVE(modelId); }
int DefineUnitSystem(int modelId, int unitSystem) { return LIVE(modelId); }

/* One frame or more of positions, packed by BRANELORDynDispModel.SetFrameInfo. */
int SetFrameInfo(int modelId, float time, float timeStep, float ramp, int displacementsScaled,
                 int numNodes, int numAuxNodes, const float *nodeLocations,
                 int numVessels, const float *vesselLocations,
                 int numAuxElemColours, const int *auxElemColours,
                 int frameCopies, const int *nodeContactFlags,
                 int numVesselProfs, const float *vesselProfPoss, const float *vesselProfOrients, const int *vesselProfFlags,
                 int numBodyProfs, const float *bodyProfPoss, const float *bodyProfOrients, const int *bodyProfFlags,
                 int numGuides, const float *guideCops, const float *guideAxes)
{
    return LIVE(modelId);
}

/* ---- sets and labels: kept, since the model reads them back ---- */

int AddElementSet(int modelId, const char *name, int numElems, const int *elems)
{
    model_t *m = find_model(modelId);
    if (m == NULL)
        return 0;
    names_add(&m->sets, name);
    return 1;
}

int AddNodeLabel(int modelId, const char *label, int node)
{
    model_t *m = find_model(modelId);
    if (m == NULL)
        return 0;
    names_add(&m->nodeLabels, label);
    return 1;
}

int AddElementLabel(int modelId, const char *label, int element)
{
    model_t *m = find_model(modelId);
    if (m == NULL)
        return 0;
    names_add(&m->elementLabels, label);
    return 1;
}

int GetNumSets(int modelId)
{
    model_t *m = find_model(modelId);
    return m == NULL ? 0 : m->sets.count;
}

const char *GetSetName(int modelId, int set)
{
    model_t *m = find_model(modelId);
    return m == NULL ? NULL : names_get(&m->sets, set);
}

int GetNumNodeLabels(int modelId)
{
    model_t *m = find_model(modelId);
    return m == NULL ? 0 : m->nodeLabels.count;
}

const char *GetNodeLabel(int modelId, int index)
{
    model_t *m = find_model(modelId);
    return m == NULL ? NULL : names_get(&m->nodeLabels, index);
}

int GetNumElementLabels(int modelId)
{
    model_t *m = find_model(modelId);
    return m == NULL ? 0 : m->elementLabels.count;
}

const char *GetElementLabel(int modelId, int index)
{
    model_t *m = find_model(modelId);
    return m == NULL ? NULL : names_get(&m->elementLabels, index);
}
