/* Stands in for oleaut32: BSTRs (a 4-byte byte length before the characters, two NULs after, in
   the low heap) and VariantCopy of every VARTYPE but SAFEARRAYs (VT_ARRAY), on the 16-byte VARIANT
   of a 32-bit process: +0 vt, +8 the value. */
#include <string.h>
#include "stubs.h"

#define DISP_E_BADVARTYPE ((int)0x80020008)
#define E_OUTOFMEMORY ((int)0x8007000E)

uint16_t *SysAllocStringByteLen(const char *text, unsigned length)
{
    char *block = low_alloc(length + 6);

    if (!block)
        return 0;
    *(uint32_t *)block = length;
    if (text)
        memcpy(block + 4, text, length);
    else
        memset(block + 4, 0, length);
    block[4 + length] = block[5 + length] = 0;
    return (uint16_t *)(block + 4);
}

unsigned SysStringByteLen(const uint16_t *text)
{
    return text ? ((const uint32_t *)text)[-1] : 0;
}

/* IUnknown's AddRef (slot 1) or Release (slot 2) of the object that the VARIANT holds, if any. */
static void unknown_call(const char *variant, int slot)
{
    void *object = LOW(*(const uint32_t *)(variant + 8));

    if (object)
        ((unsigned (*)(void *))(*(void ***)object)[slot])(object);
}

/* Clears the destination, then copies: a BSTR gets its own copy, an object its AddRef, and every
   other type (by value, or any VT_BYREF) is the VARIANT's own 16 bytes. */
int VariantCopy(char *destination, const char *source)
{
    uint16_t type = *(const uint16_t *)source, old = *(const uint16_t *)destination;
    unsigned base = type & ~0x4000u, valid = type & 0x4000 ? 0xFF7FFF : 0xFF6FFF;
    uint16_t *copy = 0;

    /* The bits of the VARTYPEs below 24 (VT_VARIANT, 12, only by reference; 15 is none). */
    if (base >= 24 || !(valid >> base & 1))
        return DISP_E_BADVARTYPE;
    if (type == 8 && *(const uint32_t *)(source + 8)) {
        copy = SysAllocStringByteLen(LOW(*(const uint32_t *)(source + 8)), SysStringByteLen(LOW(*(const uint32_t *)(source + 8))));
        if (!copy)
            return E_OUTOFMEMORY;
    }
    if (type == 9 || type == 13)
        unknown_call(source, 1);
    if (old == 8 && *(uint32_t *)(destination + 8))
        low_free((char *)LOW(*(uint32_t *)(destination + 8)) - 4);
    if (old == 9 || old == 13)
        unknown_call(destination, 2);
    memcpy(destination, source, 16);
    if (type == 8)
        *(uint32_t *)(destination + 8) = (uint32_t)(uintptr_t)copy;
    return 0;
}
