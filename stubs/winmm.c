/* Stands in for winmm: the multimedia file I/O that reads RIFF files (mmioOpenA, mmioClose,
   mmioSeek, mmioRead, mmioDescend, mmioAscend) on the machine's real files, and timeGetTime on the
   monotonic clock. An MMCKINFO is +0 ckid, +4 cksize, +8 fccType, +12 dwDataOffset, +16 dwFlags. */
#define _GNU_SOURCE
#include <fcntl.h>
#include <stdint.h>
#include <time.h>
#include <unistd.h>
#include "stubs.h"

#define MAX_MMIO 64
#define FOURCC(a, b, c, d) ((uint32_t)(a) | (uint32_t)(b) << 8 | (uint32_t)(c) << 16 | (uint32_t)(d) << 24)
#define MMIOERR_CHUNKNOTFOUND 265
#define MMIOERR_INVALIDFILE 258

static int mmio_fds[MAX_MMIO];

/* The handle is the slot + 1; 0 is none. */
static int mmio_fd(void *handle)
{
    intptr_t slot = (intptr_t)handle - 1;
    return slot >= 0 && slot < MAX_MMIO && mmio_fds[slot] ? mmio_fds[slot] - 1 : -1;
}

void *mmioOpenA(const char *name, void *info, unsigned flags)
{
    int slot, fd;
    char path[4096];

    for (slot = 0; slot < MAX_MMIO && mmio_fds[slot]; slot++)
        ;
    if (slot == MAX_MMIO || !name || (fd = open(host_path(name, path, sizeof path), O_RDONLY | O_CLOEXEC)) < 0)
        return 0;
    mmio_fds[slot] = fd + 1;
    return (void *)(intptr_t)(slot + 1);
}

unsigned mmioClose(void *handle, unsigned flags)
{
    int fd = mmio_fd(handle);

    if (fd < 0)
        return MMIOERR_INVALIDFILE;
    close(fd);
    mmio_fds[(intptr_t)handle - 1] = 0;
    return 0;
}

int mmioSeek(void *handle, int offset, int origin)
{
    int fd = mmio_fd(handle);
    return fd < 0 || origin < 0 || origin > 2 ? -1 : (int)lseek(fd, offset, origin);
}

int mmioRead(void *handle, char *buffer, int size)
{
    int fd = mmio_fd(handle), done = 0, got = 0;

    if (fd < 0 || size < 0)
        return -1;
    while (done < size && (got = (int)read(fd, buffer + done, (size_t)(size - done))) > 0)
        done += got;
    return got < 0 ? -1 : done;
}

/* Reads the chunk header at the current position (12 bytes with the form type for 'RIFF' and
   'LIST'); with MMIO_FINDCHUNK 0x10, MMIO_FINDRIFF 0x20 or MMIO_FINDLIST 0x40 it skips chunks,
   within the parent's data when a parent is given, until the one asked for. */
unsigned mmioDescend(void *handle, uint32_t *chunk, const uint32_t *parent, unsigned flags)
{
    int fd = mmio_fd(handle);
    uint32_t header[3], wanted = chunk[0], wanted_type = chunk[2];
    long position, end = parent ? (long)parent[3] + parent[1] : -1;
    int listed;

    if (flags & 0x20)
        wanted = FOURCC('R', 'I', 'F', 'F');
    if (flags & 0x40)
        wanted = FOURCC('L', 'I', 'S', 'T');
    if (fd < 0)
        return MMIOERR_INVALIDFILE;
    for (;;) {
        position = lseek(fd, 0, SEEK_CUR);
        if ((end >= 0 && position + 8 > end) || read(fd, header, 8) != 8)
            return MMIOERR_CHUNKNOTFOUND;
        listed = header[0] == FOURCC('R', 'I', 'F', 'F') || header[0] == FOURCC('L', 'I', 'S', 'T');
        if (listed && read(fd, &header[2], 4) != 4)
            return MMIOERR_CHUNKNOTFOUND;
        if (!(flags & 0x70) || (header[0] == wanted && (!(flags & 0x60) || header[2] == wanted_type)))
            break;
        lseek(fd, position + 8 + header[1] + (header[1] & 1), SEEK_SET);
    }
    chunk[0] = header[0];
    chunk[1] = header[1];
    chunk[2] = listed ? header[2] : 0;
    chunk[3] = (uint32_t)position + 8;
    chunk[4] = 0;
    return 0;
}

/* Moves to the end of the chunk, padded to an even size. */
unsigned mmioAscend(void *handle, const uint32_t *chunk, unsigned flags)
{
    int fd = mmio_fd(handle);

    if (fd < 0)
        return MMIOERR_INVALIDFILE;
    return lseek(fd, (long)chunk[3] + chunk[1] + (chunk[1] & 1), SEEK_SET) < 0 ? 259 : 0;
}

unsigned timeGetTime(void)
{
    struct timespec now;

    clock_gettime(CLOCK_MONOTONIC, &now);
    return (unsigned)(now.tv_sec * 1000 + now.tv_nsec / 1000000);
}
