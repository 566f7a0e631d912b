/* Stands in for the C runtime heap of a 32-bit Windows process: malloc, free, operator new and
   delete, and new[] / delete[] (NewArray, DeleteArray). Every block lies in one region mapped
   below 2 GB, so that the 4-byte pointers the module keeps hold them. Blocks come in power-of-two
   sizes with a 16-byte header, and freed blocks wait in a list of their size; one lock makes it
   thread-safe. */
#define _GNU_SOURCE
#include <pthread.h>
#include <stdio.h>
#include <sys/mman.h>
#include "stubs.h"

#define REGION_SIZE (512u << 20)
#define REGION_HINT ((void *)0x20000000)
#define SIZES 30

static pthread_mutex_t heap_lock = PTHREAD_MUTEX_INITIALIZER;
static char *region_top, *region_end;
static char *free_blocks[SIZES];

static int map_region(void)
{
    char *region = mmap(REGION_HINT, REGION_SIZE, PROT_READ | PROT_WRITE,
                        MAP_PRIVATE | MAP_ANONYMOUS | MAP_NORESERVE | MAP_32BIT, -1, 0);
    if (region == MAP_FAILED || (uintptr_t)region + REGION_SIZE > 0x80000000u) {
        fprintf(stderr, "stubs/heap.c: no region below 2 GB (mmap gave %p)\n", (void *)region);
        if (region != MAP_FAILED)
            munmap(region, REGION_SIZE);
        return 0;
    }
    region_top = region;
    region_end = region + REGION_SIZE;
    return 1;
}

void *low_alloc(unsigned size)
{
    int order = 5;
    char *block;

    while (order < SIZES && (1ul << order) < (unsigned long)size + 16)
        order++;
    if (order == SIZES)
        return 0;
    pthread_mutex_lock(&heap_lock);
    block = free_blocks[order];
    if (block) {
        free_blocks[order] = *(char **)(block + 8);
    } else if ((region_top || map_region()) && (unsigned long)(region_end - region_top) >= (1ul << order)) {
        block = region_top;
        region_top += 1ul << order;
    }
    pthread_mutex_unlock(&heap_lock);
    if (!block)
        return 0;
    *(int *)block = order;
    return block + 16;
}

void low_free(void *memory)
{
    char *block = (char *)memory - 16;

    if (!memory)
        return;
    pthread_mutex_lock(&heap_lock);
    *(char **)(block + 8) = free_blocks[*(int *)block];
    free_blocks[*(int *)block] = block;
    pthread_mutex_unlock(&heap_lock);
}

void *malloc(unsigned size) { return low_alloc(size); }
void free(void *memory) { low_free(memory); }
void *new(unsigned size) { return low_alloc(size); }
void delete(void *memory) { low_free(memory); }
void *NewArray(unsigned size) { return low_alloc(size); }
void DeleteArray(void *memory) { low_free(memory); }
