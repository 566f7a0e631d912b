/* Stands in for kernel32: the last error, files (CreateFileA, CloseHandle) on the machine's real
   files, their code-page-932 names taken to the machine's (host_path), interlocked operations,
   critical sections on their 24-byte block, Sleep, the C runtime's _endthread, the OS version, and
   the string helpers lstrlenW, lstrcmpiA, IsBadStringPtrA and WideCharToMultiByte (through iconv;
   code pages 0 and 3 are the game's, 932; a character that it lacks becomes the default
   character). */
#define _GNU_SOURCE
#include <errno.h>
#include <fcntl.h>
#include <iconv.h>
#include <sched.h>
#include <stdio.h>
#include <string.h>
#include <sys/stat.h>
#include <sys/syscall.h>
#include <time.h>
#include <unistd.h>
#include "stubs.h"

#define MAX_FILES 256

static __thread unsigned last_error;
static int file_fds[MAX_FILES];

void set_last_error(unsigned error) { last_error = error; }
unsigned GetLastError(void) { return last_error; }

/* The game's file names are code page 932 with '\' between folders; the machine's are UTF-8 with
   '/'. A name that does not convert becomes "", which no file has. */
char *host_path(const char *name, char *path, size_t size)
{
    iconv_t conversion = iconv_open("UTF-8", "CP932");
    char *in = (char *)name, *to = path;
    size_t in_left = strlen(name), out_left = size - 1;

    if (conversion == (iconv_t)-1 || iconv(conversion, &in, &in_left, &to, &out_left) == (size_t)-1)
        to = path;
    if (conversion != (iconv_t)-1)
        iconv_close(conversion);
    *to = 0;
    /* After the conversion: 0x5C is also a trail byte of code page 932. */
    for (to = path; (to = strchr(to, '\\')); )
        *to = '/';
    return path;
}

/* Handles are 4 * (slot + 1), as small as Windows gives them. */
void *CreateFileA(const char *name, unsigned access, unsigned share, void *security,
                  unsigned disposition, unsigned flags, void *template_file)
{
    static const int creation[] = { 0, O_CREAT | O_EXCL, O_CREAT | O_TRUNC, 0, O_CREAT, O_TRUNC };
    int mode = (access & 0x80000000u) ? ((access & 0x40000000u) ? O_RDWR : O_RDONLY) : O_WRONLY;
    int slot, fd;
    char path[4096], *slash;
    struct stat info;

    for (slot = 0; slot < MAX_FILES && file_fds[slot]; slot++)
        ;
    if (disposition < 1 || disposition > 5 || slot == MAX_FILES) {
        set_last_error(slot == MAX_FILES ? 4 : 87);
        return (void *)(intptr_t)-1;
    }
    fd = open(host_path(name, path, sizeof path), mode | creation[disposition] | O_CLOEXEC, 0644);
    if (fd < 0) {
        slash = strrchr(path, '/');
        if (slash)
            *slash = 0;
        if (errno == ENOENT)
            set_last_error(slash && stat(path, &info) ? 3 : 2);
        else
            set_last_error(errno == EEXIST ? 80 : errno == ENOTDIR ? 3 : 5);
        return (void *)(intptr_t)-1;
    }
    file_fds[slot] = fd + 1;
    set_last_error(0);
    return (void *)(intptr_t)(4 * (slot + 1));
}

int CloseHandle(void *handle)
{
    intptr_t slot = (intptr_t)handle / 4 - 1;

    if ((intptr_t)handle % 4 || slot < 0 || slot >= MAX_FILES || !file_fds[slot]) {
        set_last_error(6);
        return 0;
    }
    close(file_fds[slot] - 1);
    file_fds[slot] = 0;
    return 1;
}

int InterlockedExchange(int *target, int value) { return __atomic_exchange_n(target, value, __ATOMIC_SEQ_CST); }
int InterlockedDecrement(int *addend) { return __atomic_sub_fetch(addend, 1, __ATOMIC_SEQ_CST); }

/* Answers as Windows XP does (NT 5.1, build 2600): the clear high bit marks the NT line. */
unsigned GetVersion(void) { return 2600u << 16 | 1 << 8 | 5; }

/* The 24-byte block: +4 lock count, +8 recursion count, +12 owning thread. */
void InitializeCriticalSection(int *section) { memset(section, 0, 24); }
void DeleteCriticalSection(int *section) { memset(section, 0, 24); }

void EnterCriticalSection(int *section)
{
    int self = (int)syscall(SYS_gettid), nobody = 0;

    if (__atomic_load_n(&section[3], __ATOMIC_ACQUIRE) == self) {
        section[2]++;
        return;
    }
    while (!__atomic_compare_exchange_n(&section[3], &nobody, self, 0, __ATOMIC_ACQUIRE, __ATOMIC_RELAXED)) {
        nobody = 0;
        sched_yield();
    }
    section[2] = 1;
}

void LeaveCriticalSection(int *section)
{
    if (--section[2] == 0)
        __atomic_store_n(&section[3], 0, __ATOMIC_RELEASE);
}

void Sleep(unsigned milliseconds)
{
    struct timespec wait = { milliseconds / 1000, (long)(milliseconds % 1000) * 1000000 };

    /* A signal (the runtime's own) cuts nanosleep short: sleep the rest. */
    while (nanosleep(&wait, &wait) && errno == EINTR)
        ;
}

/* Every call in the module is the last thing its thread does, so returning ends the thread. */
void _endthread(void) { }

int lstrlenW(const uint16_t *text)
{
    int length = 0;

    while (text && text[length])
        length++;
    return length;
}

/* As under code page 932: a lead byte (0x81-0x9F, 0xE0-0xFC) and the byte after it compare
   exactly; only single-byte letters ignore case. */
int lstrcmpiA(const char *first, const char *second)
{
    const unsigned char *a = (const unsigned char *)(first ? first : ""), *b = (const unsigned char *)(second ? second : "");
    int lead = 0, x, y;

    for (;; a++, b++) {
        x = !lead && *a >= 'A' && *a <= 'Z' ? *a + 32 : *a;
        y = !lead && *b >= 'A' && *b <= 'Z' ? *b + 32 : *b;
        if (x != y || !x)
            return x - y;
        lead = !lead && ((x >= 0x81 && x <= 0x9F) || (x >= 0xE0 && x <= 0xFC));
    }
}

/* 0 when the string can be read up to its NUL or max bytes: each piece is copied through a pipe,
   which fails with EFAULT where the memory cannot be read. */
int IsBadStringPtrA(const char *text, unsigned max)
{
    char piece[256];
    int pipe_fds[2], bad = 0;
    size_t size;

    if (!text)
        return max != 0;
    if (pipe(pipe_fds))
        return 1;
    while (max && !bad) {
        size = 256 - ((uintptr_t)text & 255);
        size = size < max ? size : max;
        bad = write(pipe_fds[1], text, size) != (ssize_t)size || read(pipe_fds[0], piece, size) != (ssize_t)size;
        if (bad || memchr(piece, 0, size))
            break;
        text += size;
        max -= (unsigned)size;
    }
    close(pipe_fds[0]);
    close(pipe_fds[1]);
    return bad;
}

int WideCharToMultiByte(unsigned code_page, unsigned flags, const uint16_t *wide, int wide_length,
                        char *out, int out_size, const char *default_char, int *used_default)
{
    char charset[32], buffer[4096], *in, *to;
    size_t in_left, out_left;
    iconv_t conversion;
    int written, defaulted = 0;
    size_t step;

    if (!wide || out_size < 0) {
        set_last_error(87);
        return 0;
    }
    if (wide_length < 0)
        wide_length = lstrlenW(wide) + 1;
    if (code_page == 0 || code_page == 3)
        code_page = 932;
    snprintf(charset, sizeof charset, code_page == 65001 ? "UTF-8" : "CP%u", code_page);
    conversion = iconv_open(charset, "UTF-16LE");
    if (conversion == (iconv_t)-1) {
        set_last_error(87);
        return 0;
    }
    in = (char *)wide;
    in_left = (size_t)wide_length * 2;
    to = out_size ? out : buffer;
    out_left = out_size ? (size_t)out_size : sizeof buffer;
    /* A character with no form in the code page becomes the default character, as with flags 0. */
    while (iconv(conversion, &in, &in_left, &to, &out_left) == (size_t)-1) {
        if (errno != EILSEQ || !out_left) {
            iconv_close(conversion);
            set_last_error(errno == E2BIG || errno == EILSEQ ? 122 : 1113);
            return 0;
        }
        *to++ = default_char ? *default_char : '?';
        out_left--;
        step = (in[1] & 0xFC) == 0xD8 && in_left >= 4 && (in[3] & 0xFC) == 0xDC ? 4 : 2;
        in += step;
        in_left -= step;
        defaulted = 1;
    }
    iconv_close(conversion);
    written = (int)(to - (out_size ? out : buffer));
    if (used_default)
        *used_default = defaulted;
    return written;
}
