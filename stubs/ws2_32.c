/* Stands in for Winsock (ws2_32) on the machine's BSD sockets: a SOCKET is the file descriptor.
   The calls go to the kernel directly, so that each one keeps its own error for WSAGetLastError,
   in Winsock's numbers. send never raises SIGPIPE. WSAAsyncSelect makes the socket non-blocking;
   nothing posts window messages here. htons and inet_addr are the C library's. */
#define _GNU_SOURCE
#include <errno.h>
#include <fcntl.h>
#include <stdint.h>
#include <sys/syscall.h>
#include <unistd.h>

#define INVALID_SOCKET 0xFFFFFFFFu

static __thread int socket_error;

/* errno as Winsock numbers; 10050 (WSAENETDOWN) where none is nearer. */
static int failed(void)
{
    switch (errno) {
    case EWOULDBLOCK: case EINPROGRESS: socket_error = 10035; break;
    case EALREADY: socket_error = 10037; break;
    case EBADF: case ENOTSOCK: socket_error = 10038; break;
    case EINVAL: socket_error = 10022; break;
    case EADDRINUSE: socket_error = 10048; break;
    case ENETUNREACH: socket_error = 10051; break;
    case ECONNABORTED: socket_error = 10053; break;
    case ECONNRESET: case EPIPE: socket_error = 10054; break;
    case EISCONN: socket_error = 10056; break;
    case ENOTCONN: socket_error = 10057; break;
    case ETIMEDOUT: socket_error = 10060; break;
    case ECONNREFUSED: socket_error = 10061; break;
    case EHOSTUNREACH: socket_error = 10065; break;
    default: socket_error = 10050; break;
    }
    return -1;
}

int WSAGetLastError(void) { return socket_error; }

/* WSADATA in 32-bit layout: wVersion at +0 and wHighVersion at +2. */
int WSAStartup(unsigned short version, uint16_t *data)
{
    data[0] = version;
    data[1] = 0x0202;
    return 0;
}

int WSACleanup(void) { return 0; }

unsigned socket(int family, int type, int protocol)
{
    long fd = syscall(SYS_socket, family, type | O_CLOEXEC, protocol);
    return fd < 0 ? (failed(), INVALID_SOCKET) : (unsigned)fd;
}

int connect(unsigned sock, const void *address, int length)
{
    return syscall(SYS_connect, (int)sock, address, length) < 0 ? failed() : 0;
}

int send(unsigned sock, const char *data, int length, int flags)
{
    long sent = syscall(SYS_sendto, (int)sock, data, (long)length, flags | 0x4000 /* MSG_NOSIGNAL */, 0, 0);
    return sent < 0 ? failed() : (int)sent;
}

int recv(unsigned sock, char *data, int length, int flags)
{
    long received = syscall(SYS_recvfrom, (int)sock, data, (long)length, flags, 0, 0);
    return received < 0 ? failed() : (int)received;
}

/* SD_RECEIVE 0, SD_SEND 1 and SD_BOTH 2 are the kernel's numbers too. */
int shutdown(unsigned sock, int how)
{
    return syscall(SYS_shutdown, (int)sock, how) < 0 ? failed() : 0;
}

int closesocket(unsigned sock)
{
    return close((int)sock) < 0 ? failed() : 0;
}

int WSAAsyncSelect(unsigned sock, void *window, unsigned message, int events)
{
    int flags = fcntl((int)sock, F_GETFL);

    return flags < 0 || fcntl((int)sock, F_SETFL, flags | O_NONBLOCK) < 0 ? failed() : 0;
}
