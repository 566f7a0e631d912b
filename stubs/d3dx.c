/* Stands in for D3DX: matrix arithmetic in D3DX's row-vector convention (D3DXMatrixMultiply,
   D3DXMatrixRotationZ) and the frame hierarchy's D3DXFrameFind and D3DXFrameDestroy. A D3DXFRAME
   keeps its pointers as 4-byte ints: +0 name, +68 mesh container, +72 sibling, +76 first child;
   a mesh container's next is at +32. */
#include <math.h>
#include <string.h>
#include "stubs.h"

/* out = m1 x m2; out may be one of the inputs. */
float *D3DXMatrixMultiply(float *out, const float *m1, const float *m2)
{
    float product[16];
    int row, column;

    for (row = 0; row < 4; row++)
        for (column = 0; column < 4; column++)
            product[row * 4 + column] = m1[row * 4] * m2[column] + m1[row * 4 + 1] * m2[4 + column]
                                      + m1[row * 4 + 2] * m2[8 + column] + m1[row * 4 + 3] * m2[12 + column];
    memcpy(out, product, sizeof product);
    return out;
}

float *D3DXMatrixRotationZ(float *out, float angle)
{
    memset(out, 0, 16 * sizeof(float));
    out[0] = out[5] = cosf(angle);
    out[1] = sinf(angle);
    out[4] = -out[1];
    out[10] = out[15] = 1.0f;
    return out;
}

/* The frame of that name, itself first, then its children, then its siblings; or null. */
char *D3DXFrameFind(char *frame, const char *name)
{
    char *found, *frame_name;

    for (; frame; frame = LOW(*(uint32_t *)(frame + 72))) {
        frame_name = LOW(*(uint32_t *)frame);
        if (frame_name ? name && !strcmp(frame_name, name) : !name)
            return frame;
        if ((found = D3DXFrameFind(LOW(*(uint32_t *)(frame + 76)), name)))
            return found;
    }
    return 0;
}

/* Frees every frame and mesh container through the allocator's DestroyFrame (slot 2) and
   DestroyMeshContainer (slot 3): ID3DXAllocateHierarchy has no IUnknown slots. */
int D3DXFrameDestroy(char *frame, void ***allocator)
{
    int (*destroy_frame)(void *, void *), (*destroy_mesh_container)(void *, void *);
    char *container, *next;

    if (!frame || !allocator)
        return (int)0x8876086c;
    destroy_frame = (int (*)(void *, void *))(*allocator)[2];
    destroy_mesh_container = (int (*)(void *, void *))(*allocator)[3];
    while (frame) {
        if (*(uint32_t *)(frame + 76))
            D3DXFrameDestroy(LOW(*(uint32_t *)(frame + 76)), allocator);
        for (container = LOW(*(uint32_t *)(frame + 68)); container; container = next) {
            next = LOW(*(uint32_t *)(container + 32));
            destroy_mesh_container(allocator, container);
        }
        next = LOW(*(uint32_t *)(frame + 72));
        destroy_frame(allocator, frame);
        frame = next;
    }
    return 0;
}
