/* Shared by the stand-ins in stubs/: the low heap of heap.c, the last error, file names and
   lstrcmpiA of kernel32.c, and the 32-bit Windows layout in which the module keeps a pointer as a
   4-byte int. */
#ifndef STUBS_H
#define STUBS_H
#include <stddef.h>
#include <stdint.h>

/* A pointer that the module stored as a 4-byte int. */
#define LOW(p) ((void *)(uintptr_t)(uint32_t)(p))

__attribute__((visibility("hidden"))) void *low_alloc(unsigned size);
__attribute__((visibility("hidden"))) void low_free(void *block);
__attribute__((visibility("hidden"))) void set_last_error(unsigned error);
__attribute__((visibility("hidden"))) char *host_path(const char *name, char *path, size_t size);
int lstrcmpiA(const char *first, const char *second);

#endif
