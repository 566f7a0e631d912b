/* Stands in for gdi32, as far as fonts go: device contexts (CreateCompatibleDC, for tests), fonts
   that remember their height and face (CreateFontA), SelectObject, which gives back what was
   selected before, and DeleteObject, which refuses an object still selected into a device
   context. Every device context starts with the stock system font. Handles are slot + 1. */
#include <pthread.h>
#include <stdint.h>
#include <string.h>

#define MAX_OBJECTS 256

enum kind { NONE, DEVICE_CONTEXT, FONT, STOCK_FONT };
struct object { enum kind kind; int height, selected; char face[32]; };

static pthread_mutex_t gdi_lock = PTHREAD_MUTEX_INITIALIZER;
static struct object objects[MAX_OBJECTS + 1];

static intptr_t new_object(enum kind kind)
{
    intptr_t slot;

    for (slot = 1; slot <= MAX_OBJECTS && objects[slot].kind != NONE; slot++)
        ;
    if (slot > MAX_OBJECTS)
        return 0;
    memset(&objects[slot], 0, sizeof objects[slot]);
    objects[slot].kind = kind;
    return slot;
}

static struct object *object_of(void *handle, enum kind kind)
{
    intptr_t slot = (intptr_t)handle;
    return slot > 0 && slot <= MAX_OBJECTS && objects[slot].kind == kind ? &objects[slot] : 0;
}

void *CreateCompatibleDC(void *device_context)
{
    static intptr_t system_font;
    intptr_t slot;

    pthread_mutex_lock(&gdi_lock);
    if (!system_font)
        system_font = new_object(STOCK_FONT);
    slot = new_object(DEVICE_CONTEXT);
    if (slot)
        objects[slot].selected = (int)system_font;
    pthread_mutex_unlock(&gdi_lock);
    return (void *)slot;
}

void *CreateFontA(int height, int width, int escapement, int orientation, int weight, unsigned italic,
                  unsigned underline, unsigned strike_out, unsigned charset, unsigned out_precision,
                  unsigned clip_precision, unsigned quality, unsigned pitch_and_family, const char *face)
{
    intptr_t slot;

    pthread_mutex_lock(&gdi_lock);
    slot = new_object(FONT);
    if (slot) {
        objects[slot].height = height;
        strncpy(objects[slot].face, face ? face : "", sizeof objects[slot].face - 1);
    }
    pthread_mutex_unlock(&gdi_lock);
    return (void *)slot;
}

void *SelectObject(void *device_context, void *font)
{
    struct object *context;
    intptr_t previous = 0;

    pthread_mutex_lock(&gdi_lock);
    context = object_of(device_context, DEVICE_CONTEXT);
    if (context && (object_of(font, FONT) || object_of(font, STOCK_FONT))) {
        previous = context->selected;
        context->selected = (int)(intptr_t)font;
    }
    pthread_mutex_unlock(&gdi_lock);
    return (void *)previous;
}

int DeleteObject(void *handle)
{
    intptr_t slot;
    int deleted = 0;

    pthread_mutex_lock(&gdi_lock);
    if (object_of(handle, STOCK_FONT)) {
        deleted = 1;
    } else if (object_of(handle, FONT)) {
        for (slot = 1; slot <= MAX_OBJECTS; slot++)
            if (objects[slot].kind == DEVICE_CONTEXT && objects[slot].selected == (int)(intptr_t)handle)
                break;
        if (slot > MAX_OBJECTS) {
            objects[(intptr_t)handle].kind = NONE;
            deleted = 1;
        }
    }
    pthread_mutex_unlock(&gdi_lock);
    return deleted;
}
