/* Renderer stand-ins for the module's native drawing routines. SetUp (the game scene's set-up of
   its camera and matrices) sets the scene's flag at +0 and counts its calls; DrawTree (a hierarchy
   object's drawing of a node's tree with a matrix) and DrawMeshContainer (a skin file's drawing of
   one mesh container in a frame) record what they were given, in order, and draw nothing.
   WorldToScreen does the arithmetic of projecting a world matrix's origin onto the viewport. Tests
   read the records through SetUpCalls, DrawTreeCall and DrawMeshContainerCall. */
#include <pthread.h>
#include <stdint.h>

#define MAX_CALLS 256

static pthread_mutex_t calls_lock = PTHREAD_MUTEX_INITIALIZER;
static int set_up_calls, draw_tree_calls, draw_mesh_container_calls;
static void *draw_tree_given[MAX_CALLS][3], *draw_mesh_container_given[MAX_CALLS][3];

static void record(void *given[][3], int *calls, void *first, void *second, void *third)
{
    pthread_mutex_lock(&calls_lock);
    if (*calls < MAX_CALLS) {
        given[*calls][0] = first;
        given[*calls][1] = second;
        given[*calls][2] = third;
    }
    (*calls)++;
    pthread_mutex_unlock(&calls_lock);
}

/* The number of calls so far; call index's three arguments go to given when it was recorded. */
static int recorded(void *calls_given[][3], int calls, int index, void **given)
{
    if (index >= 0 && index < calls && index < MAX_CALLS) {
        given[0] = calls_given[index][0];
        given[1] = calls_given[index][1];
        given[2] = calls_given[index][2];
    }
    return calls;
}

void SetUp(int *scene)
{
    scene[0] = 1;
    __atomic_add_fetch(&set_up_calls, 1, __ATOMIC_SEQ_CST);
}

int SetUpCalls(void) { return set_up_calls; }

void DrawTree(void *object, void *node, void *matrix) { record(draw_tree_given, &draw_tree_calls, object, node, matrix); }
int DrawTreeCall(int index, void **given) { return recorded(draw_tree_given, draw_tree_calls, index, given); }

void DrawMeshContainer(void *skin_file, void *container, void *frame) { record(draw_mesh_container_given, &draw_mesh_container_calls, skin_file, container, frame); }
int DrawMeshContainerCall(int index, void **given) { return recorded(draw_mesh_container_given, draw_mesh_container_calls, index, given); }

/* The origin of world through view and projection (row vectors), divided by w and mapped to the
   width x height viewport: x to the right, y down, z the depth. */
void WorldToScreen(void *graphics, float *out, int width, int height, const float *world, const float *view, const float *projection)
{
    float viewed[4], projected[4];
    int column;

    for (column = 0; column < 4; column++)
        viewed[column] = world[12] * view[column] + world[13] * view[4 + column] + world[14] * view[8 + column] + world[15] * view[12 + column];
    for (column = 0; column < 4; column++)
        projected[column] = viewed[0] * projection[column] + viewed[1] * projection[4 + column]
                          + viewed[2] * projection[8 + column] + viewed[3] * projection[12 + column];
    out[0] = (projected[0] / projected[3] + 1.0f) * 0.5f * (float)width;
    out[1] = (1.0f - projected[1] / projected[3]) * 0.5f * (float)height;
    out[2] = projected[2] / projected[3];
}
