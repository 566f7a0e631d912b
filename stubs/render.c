/* Renderer stand-ins for the module's native drawing routines. bha (the game scene's set-up of its
   camera and matrices) sets the scene's flag at +0 and counts its calls; bhq (a hierarchy object's
   drawing of a node's tree with a matrix) and bhz (a skin file's drawing of one mesh container in
   a frame) record what they were given, in order, and draw nothing. avr does the arithmetic of
   projecting a world matrix's origin onto the viewport. Tests read the records through bhaCalls,
   bhqCall and bhzCall. */
#include <pthread.h>
#include <stdint.h>

#define MAX_CALLS 256

static pthread_mutex_t calls_lock = PTHREAD_MUTEX_INITIALIZER;
static int bha_calls, bhq_calls, bhz_calls;
static void *bhq_given[MAX_CALLS][3], *bhz_given[MAX_CALLS][3];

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

void bha(int *scene)
{
    scene[0] = 1;
    __atomic_add_fetch(&bha_calls, 1, __ATOMIC_SEQ_CST);
}

int bhaCalls(void) { return bha_calls; }

void bhq(void *object, void *node, void *matrix) { record(bhq_given, &bhq_calls, object, node, matrix); }
int bhqCall(int index, void **given) { return recorded(bhq_given, bhq_calls, index, given); }

void bhz(void *skin_file, void *container, void *frame) { record(bhz_given, &bhz_calls, skin_file, container, frame); }
int bhzCall(int index, void **given) { return recorded(bhz_given, bhz_calls, index, given); }

/* The origin of world through view and projection (row vectors), divided by w and mapped to the
   width x height viewport: x to the right, y down, z the depth. */
void avr(void *graphics, float *out, int width, int height, const float *world, const float *view, const float *projection)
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
