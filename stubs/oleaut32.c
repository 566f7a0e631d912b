/* Stands in for oleaut32: BSTRs (a 4-byte byte length before the characters, two NULs after, in
   the low heap) and VariantCopy for VT_EMPTY, VT_I4 and VT_BSTR, on the 16-byte VARIANT of a
   32-bit process: +0 vt, +8 the value. */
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

int VariantCopy(char *destination, const char *source)
{
    uint16_t type = *(const uint16_t *)source;
    uint16_t *copy = 0;

    if (type != 0 && type != 3 && type != 8)
        return DISP_E_BADVARTYPE;
    if (type == 8 && *(const uint32_t *)(source + 8)) {
        copy = SysAllocStringByteLen(LOW(*(const uint32_t *)(source + 8)), SysStringByteLen(LOW(*(const uint32_t *)(source + 8))));
        if (!copy)
            return E_OUTOFMEMORY;
    }
    if (*(uint16_t *)destination == 8 && *(uint32_t *)(destination + 8))
        low_free((char *)LOW(*(uint32_t *)(destination + 8)) - 4);
    memcpy(destination, source, 16);
    if (type == 8)
        *(uint32_t *)(destination + 8) = (uint32_t)(uintptr_t)copy;
    return 0;
}
