/* Shared by the stand-ins in stubs/: the low heap of heap.c, the last error of kernel32.c, and the
   32-bit Windows layout in which the module keeps a pointer as a 4-byte int. */
#ifndef STUBS_H
#define STUBS_H
#include <stdint.h>

/* A pointer that the module stored as a 4-byte int. */
#define LOW(p) ((void *)(uintptr_t)(uint32_t)(p))

__attribute__((visibility("hidden"))) void *low_alloc(unsigned size);
__attribute__((visibility("hidden"))) void low_free(void *block);
__attribute__((visibility("hidden"))) void set_last_error(unsigned error);

#endif
