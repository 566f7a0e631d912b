/* Stands in for imm32: each window's input context, holding the composition string that the user
   is typing (bytes in the game's code page, no NUL) and the cursor within it. A test types a
   composition with ImmSetCompositionStringA, as an IME would set it. */
#include <pthread.h>
#include <stdint.h>
#include <string.h>

#define MAX_CONTEXTS 64
#define MAX_COMPOSITION 1024

struct context { intptr_t window; int length, cursor; char composition[MAX_COMPOSITION]; };

static pthread_mutex_t imm_lock = PTHREAD_MUTEX_INITIALIZER;
static struct context contexts[MAX_CONTEXTS + 1];

static struct context *context_of(void *handle)
{
    intptr_t slot = (intptr_t)handle;
    return slot > 0 && slot <= MAX_CONTEXTS && contexts[slot].window ? &contexts[slot] : 0;
}

/* The window's own input context, the same one at every call: its slot + 1. */
void *ImmGetContext(void *window)
{
    intptr_t slot, free_slot = 0;

    if (!window)
        return 0;
    pthread_mutex_lock(&imm_lock);
    for (slot = MAX_CONTEXTS; slot > 0; slot--) {
        if (contexts[slot].window == (intptr_t)window)
            break;
        if (!contexts[slot].window)
            free_slot = slot;
    }
    if (!slot && free_slot) {
        slot = free_slot;
        contexts[slot].window = (intptr_t)window;
    }
    pthread_mutex_unlock(&imm_lock);
    return (void *)slot;
}

int ImmReleaseContext(void *window, void *handle)
{
    struct context *context = context_of(handle);
    return context && context->window == (intptr_t)window;
}

/* GCS_COMPSTR 8: the composition's bytes and their count, or only the count for a null buffer;
   GCS_CURSORPOS 128: the cursor within it. */
int ImmGetCompositionStringA(void *handle, unsigned index, void *buffer, unsigned size)
{
    struct context *context = context_of(handle);
    int copied;

    if (!context)
        return 0;
    if (index == 128)
        return context->cursor;
    if (index != 8)
        return 0;
    if (!buffer || !size)
        return context->length;
    copied = (unsigned)context->length < size ? context->length : (int)size;
    memcpy(buffer, context->composition, (size_t)copied);
    return copied;
}

/* SCS_SETSTR 9: the composition becomes these bytes, with the cursor at their end. */
int ImmSetCompositionStringA(void *handle, unsigned index, const void *composition, unsigned length,
                             const void *reading, unsigned reading_length)
{
    struct context *context = context_of(handle);

    if (!context || index != 9 || length > MAX_COMPOSITION || (length && !composition))
        return 0;
    memcpy(context->composition, composition, length);
    context->length = context->cursor = (int)length;
    return 1;
}
