/* Stands in for the parts of the Microsoft C runtime and ATL's trace and exception support that
   the module calls: vsprintf and _vscprintf, reading the argument list as a 32-bit Windows program
   lays it out (each int and pointer 4 bytes, a double 8), for %d %i %u %x %X %c %s %f and %% with
   flags, width and precision; AtlTraceVA, which writes "file(line): " and the text to standard
   error; and RaiseException, which ends the process as an unhandled structured exception does.
   stdio.h stays out, so that vsprintf here is this one; within the library a call by that name
   would reach the C library's, so this file calls format32 itself. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include "stubs.h"

int snprintf(char *out, unsigned long size, const char *format, ...);

/* Formats into out, or only counts when out is null. Returns the length. */
static int format32(char *out, const char *format, const char *args)
{
    char spec[64], *end;
    int length = 0, written, number;

    while (*format) {
        if (*format != '%' || format[1] == '%') {
            if (out)
                out[length] = *format;
            length++;
            format += *format == '%' ? 2 : 1;
            continue;
        }
        format++;
        end = spec;
        *end++ = '%';
        while (*format && strchr("-+ #0", *format) && end < spec + 8)
            *end++ = *format++;
        for (; *format == '*' || (*format >= '0' && *format <= '9') || *format == '.'; format++) {
            if (*format == '*') {
                memcpy(&number, args, 4);
                args += 4;
                end += snprintf(end, 12, "%d", number);
            } else if (end < spec + 40) {
                *end++ = *format;
            }
        }
        while (*format == 'l' || *format == 'h')
            format++;
        *end++ = *format;
        *end = 0;
        switch (*format) {
        case 'd': case 'i': case 'c':
            memcpy(&number, args, 4);
            written = snprintf(out ? out + length : 0, out ? 0x7FFFFFFF : 0, spec, number);
            args += 4;
            break;
        case 'u': case 'x': case 'X':
            written = snprintf(out ? out + length : 0, out ? 0x7FFFFFFF : 0, spec, *(const uint32_t *)args);
            args += 4;
            break;
        case 's':
            written = snprintf(out ? out + length : 0, out ? 0x7FFFFFFF : 0, spec,
                               *(const uint32_t *)args ? (const char *)LOW(*(const uint32_t *)args) : "(null)");
            args += 4;
            break;
        case 'f':
            written = snprintf(out ? out + length : 0, out ? 0x7FFFFFFF : 0, spec, *(const double *)args);
            args += 8;
            break;
        default:
            return -1;
        }
        length += written;
        format++;
    }
    if (out)
        out[length] = 0;
    return length;
}

int vsprintf(char *out, const char *format, const char *args) { return out && format ? format32(out, format, args) : -1; }
int _vscprintf(const char *format, const char *args) { return format ? format32(0, format, args) : -1; }

void AtlTraceVA(unsigned module, const char *file, int line, unsigned category, unsigned level,
                const char *format, const char *args)
{
    int prefix = snprintf(0, 0, "%s(%d): ", file ? file : "", line), text = format ? format32(0, format, args) : -1;
    char *message = malloc((size_t)(prefix + (text > 0 ? text : 0) + 2));

    if (!message)
        return;
    snprintf(message, (unsigned long)prefix + 1, "%s(%d): ", file ? file : "", line);
    if (text > 0)
        format32(message + prefix, format, args);
    else
        message[prefix] = 0;
    (void)!write(2, message, strlen(message));
    free(message);
}

void RaiseException(unsigned code, unsigned flags, unsigned count, const unsigned *arguments)
{
    char message[64];

    snprintf(message, sizeof message, "Unhandled exception 0x%08X\n", code);
    (void)!write(2, message, strlen(message));
    abort();
}
