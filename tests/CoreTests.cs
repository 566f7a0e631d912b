/*
 * Checks the module's maths wrappers, collision and distance helpers, frustum culling, billboard
 * vertex layouts, aligned and low-memory allocation, and the OS thunk choice. Objects are raw
 * blocks read and written at fixed offsets, so each assertion also pins down a field's place in
 * the layout. Matrices are 64-byte row-major D3DX matrices, with the translation at +48.
 */
using System;
using Xunit;
using static Native;

/// <summary>Maths, collisions, frustum culling, billboards, memory and OS helpers.</summary>
public unsafe class CoreTests {
    [Fact]
    public void VectorMatrixQuaternionAndColourMaths() {
        var a = (D3DXVECTOR3*)Alloc(12);
        var b = (D3DXVECTOR3*)Alloc(12);
        var r = (D3DXVECTOR3*)Alloc(12);
        // a = (1,2,3) and b = (4,6,3), so b − a = (3,4,0) with length 5, and a·b = 4 + 12 + 9 =
        // 25.
        Module.Construct(a, 1, 2, 3);
        Module.Construct(b, 4, 6, 3);
        Module.Subtract(b, r, a);
        Assert.Equal(5.0f, Module.D3DXVec3Length(r));
        Assert.Equal(25.0f, Module.D3DXVec3Dot(a, b));
        // At t = 0.5 the lerp gives (2.5,4,3), so y (+4) is 4. Then (a + b) × 2 = (10,16,12) gives
        // y = 16.
        Module.D3DXVec3Lerp(r, a, b, 0.5f);
        Assert.Equal(4.0f, F(r, 4));
        Module.Multiply(Module.Add(a, r, b), r, 2);
        Assert.Equal(16.0f, F(r, 4));

        var m = (D3DXMATRIX*)Alloc(64);
        var t = (D3DXMATRIX*)Alloc(64);
        Module.D3DXMatrixIdentity(m);
        Module.D3DXMatrixIdentity(t);
        *(float*)((nint)t + 48) = 7;
        // Rotating 90° about Z puts sin = 1 at +4 (_12). Multiplying by t keeps that value and
        // takes x = 7 from t's translation row.
        Module.D3DXMatrixRotationZ(m, (float)Math.PI / 2);
        Module.MultiplyAssign(m, t);
        Assert.Equal(1.0f, F(m, 4), 5);
        Assert.Equal(7.0f, F(m, 48), 5);

        var q = (D3DXQUATERNION*)Alloc(16);
        Module.D3DXQuaternionIdentity(q);
        // The identity quaternion has w = 1 at +12, and adding it to itself gives 2.
        Module.Add(q, q, q);
        Assert.Equal(2.0f, F(q, 12));

        var c = (D3DXCOLOR*)Alloc(16);
        var d = (D3DXCOLOR*)Alloc(16);
        Module.Construct(c, 0.5f, 1, 0.25f, 1);
        Module.Construct(d, 0.5f, 0.5f, 2, 1);
        // c × d = (0.25, 0.5, 0.5, 1), and adding d gives (0.75, 1, 2.5, 2). Packing clamps to 1,
        // so A, G and B are FF and R = 0.75 × 255 ≈ 191 = BF.
        Module.D3DXColorModulate(c, c, d);
        Module.AddAssign(c, d);
        Assert.Equal(0xFFBFFFFFu, Module.ToArgb(c));
    }

    [Fact]
    public void ColourPackingClampsAndRoundsEachChannel() {
        var c = (D3DXCOLOR*)Alloc(16);
        // a = 0.25 × 255 = 63.75 rounds to 0x40, and r = 127.5 rounds to 0x80. g = −1 clamps to 0
        // and b = 2 clamps to FF, so the result is 0x408000FF.
        Module.Construct(c, 0.5f, -1, 2, 0.25f);
        Assert.Equal(0x40800000u | 0xFF, Module.ToArgb(c));
        // r scales to 0.49 and rounds down to 0, while a = 0.999 × 255 ≈ 254.7 rounds up to FF.
        Module.Construct(c, 1.0f / 255 * 0.49f, 1, 0, 0.999f);
        Assert.Equal(0xFF00FF00u, Module.ToArgb(c));
    }

    [Fact]
    public void MatrixTurnsByDegreesAboutZAndKeepsTurning() {
        // The D3DXMATRIX lives at +80 in the 160-byte CMatrix, so its translation x is at +128.
        var m = (CMatrix*)Alloc(160);
        Module.D3DXMatrixIdentity((D3DXMATRIX*)((nint)m + 80));
        *(float*)((nint)m + 128) = 3;
        // Angles are in degrees and each call turns further. One 90° turn puts 1 in _12 (+84), and
        // a second gives 180°, with _11 = −1 and _12 = 0. The translation stays 3.
        Module.RotateZ(m, 90);
        Assert.Equal(1.0f, F(m, 84), 5);
        Assert.Equal(3.0f, F(m, 128));
        Module.RotateZ(m, 90);
        Assert.Equal(-1.0f, F(m, 80), 5);
        Assert.Equal(0.0f, F(m, 84), 5);
        var position = (D3DXVECTOR3*)Alloc(12);
        Module.GetPosition(m, position);
        Assert.Equal(3.0f, F(position, 0));
    }

    [Fact]
    public void CollisionTestsAndGameArithmetic() {
        // The centres are 5 apart, so radii 1 + 4 touch and count as a hit, while 1 + 3.9 misses.
        // Touching edges also count for rectangles, points and boxes, and a gap of 0.1 or 0.01 is
        // a miss.
        Assert.True(Module.CheckCircleToCircle(null, 0, 0, 1, 3, 4, 4));
        Assert.False(Module.CheckCircleToCircle(null, 0, 0, 1, 3, 4, 3.9f));
        Assert.True(Module.CheckRectToRect(null, 0, 0, 2, 2, 2, 2, 1, 1));
        Assert.False(Module.CheckRectToRect(null, 0, 0, 2, 2, 2.1f, 0, 1, 1));
        Assert.True(Module.CheckPointInBox(null, 2, 2, 0, 0, 2, 2));
        Assert.False(Module.CheckPointInBox(null, 2.1f, 2, 0, 0, 2, 2));
        var min1 = (D3DXVECTOR3*)Alloc(12);
        var max1 = (D3DXVECTOR3*)Alloc(12);
        var min2 = (D3DXVECTOR3*)Alloc(12);
        var max2 = (D3DXVECTOR3*)Alloc(12);
        Module.Construct(max1, 1, 1, 1);
        Module.Construct(min2, 1, 1, 1);
        Module.Construct(max2, 2, 2, 2);
        Assert.Equal(1, Module.CheckBoxToBox(min1, max1, min2, max2));
        Module.Construct(min2, 1, 1, 1.01f);
        Assert.Equal(0, Module.CheckBoxToBox(min1, max1, min2, max2));

        // A ratio of 2 in 3 comes back as 0.66, not 0.666…, and a negative part gives 1.0.
        Assert.Equal(0.66, Module.GetRatio(null, 3, 2), 5);
        Assert.Equal(1.0, Module.GetRatio(null, 3, -2));
        Assert.Equal(243, Module._Pow_int(3, 5));
        // Integer powers with negative exponents go through 1/3² → 0 and 1/(−1)³ → −1.
        Assert.Equal(0, Module._Pow_int(3, -2));
        Assert.Equal(-1, Module._Pow_int(-1, -3));
        Assert.Equal(8.0, Module.pow(2, 3));
        Assert.Equal(3.0f, Module.sqrt(9.0f));
        Assert.Equal(0.0f, Module.acos(1.0f));
        Assert.Equal(1.0f, Module.tan((float)Math.PI / 4), 5);
    }

    [Fact]
    public void KeepingDistancePushesANearPointOutAndLeavesAFarOne() {
        var pos1 = (D3DXVECTOR3*)Alloc(12);
        var pos2 = (D3DXVECTOR3*)Alloc(12);
        Module.Construct(pos2, 1, 1, 0);
        Module.Construct(pos1, 1, 3, 0);
        // pos1 is 2 from pos2, inside the minimum of 5, so it is pushed straight away along +Y to
        // distance 5, ending at (1,6,0).
        Module.KeepDistance(null, pos1, pos2, null, 5);
        Assert.Equal(1.0f, F(pos1, 0), 5);
        Assert.Equal(6.0f, F(pos1, 4), 5);
        Module.Construct(pos1, 11, 1, 0);
        Module.KeepDistance(null, pos1, pos2, null, 5);
        Assert.Equal(11.0f, F(pos1, 0));
        // Moving 8 toward pos2 from x = 11 would end 2 away, so the move stops at distance 5, x =
        // 6.
        Module.MoveToward(null, pos1, 8, pos2, 5);
        Assert.Equal(6.0f, F(pos1, 0), 5);
        Module.Construct(pos1, 1, 1, 0);
        // Coincident points give no direction to push along, so pos1 stays where it is.
        Module.KeepDistance(null, pos1, pos2, null, 5);
        Assert.Equal(1.0f, F(pos1, 4));
    }

    /// <summary>A frustum at the origin looking down +Z, its sides at 45°, near 1 and far 100.</summary>
    private static CViewFrustum* Frustum() {
        // The twenty floats fill the 80-byte block in the order the summary lists: position,
        // direction, four side normals at 45°, then near and far.
        float s = (float)Math.Sqrt(0.5);
        float[] values = { 0, 0, 0, 0, 0, 1, s, 0, -s, -s, 0, -s, 0, s, -s, 0, -s, -s, 1, 100 };
        var frustum = (float*)Alloc(80);

        for (int i = 0; i < values.Length; i++) {
            frustum[i] = values[i];
        }

        return (CViewFrustum*)frustum;
    }

    [Fact]
    public void FrustumOutcodesAndSphereTest() {
        CViewFrustum* frustum = Frustum();
        // Inside gives 0. Bit 16 is nearer than 1 and bit 32 is beyond 100. Bit 2 is past the +X
        // side and bit 8 past the −X side, bit 4 past +Y and bit 1 past −Y, and the bits combine.
        Assert.Equal(0, Module.GetOutcode(frustum, 0, 0, 50));
        Assert.Equal(16, Module.GetOutcode(frustum, 0, 0, 0.5f));
        Assert.Equal(32, Module.GetOutcode(frustum, 0, 0, 200));
        Assert.Equal(2, Module.GetOutcode(frustum, 60, 0, 50));
        Assert.Equal(8, Module.GetOutcode(frustum, -60, 0, 50));
        Assert.Equal(4 | 8, Module.GetOutcode(frustum, -60, 60, 50));
        Assert.Equal(1 | 32, Module.GetOutcode(frustum, 0, -150, 120));

        // A sphere counts as inside while any part overlaps. At z = 0.5 a radius of 1 reaches the
        // near plane but 0.1 does not. At x = 55, z = 50 the side plane is (55 − 50)·√0.5 ≈ 3.5
        // away, more than radius 2, while x = 51 is ≈ 0.7 away.
        Assert.Equal(1, Module.IsSphereInside(frustum, 0, 0, 50, 1));
        Assert.Equal(1, Module.IsSphereInside(frustum, 0, 0, 0.5f, 1));
        Assert.Equal(0, Module.IsSphereInside(frustum, 0, 0, 0.5f, 0.1f));
        Assert.Equal(1, Module.IsSphereInside(frustum, 0, 0, 100.5f, 1));
        Assert.Equal(0, Module.IsSphereInside(frustum, 55, 0, 50, 2));
        Assert.Equal(1, Module.IsSphereInside(frustum, 51, 0, 50, 2));
    }

    [Fact]
    public void BillboardQuadsInTheirThreeForms() {
        // The four vertices start at +220, 24 bytes each: x, y, z, colour at +12, u at +16, v at
        // +20.
        var board = (CBillBoard*)Alloc(320);
        // Size 2 gives a square of ±1. Vertices run (−1,−1), (−1,1), (1,−1), (1,1), and v is 1 at
        // the bottom edge.
        Module.SetVertices(board, 2, 0xFF00FF00);
        float[] square = { -1, -1, -1, 1, 1, -1, 1, 1 };
        float[] uv = { 0, 1, 0, 0, 1, 1, 1, 0 };

        for (int v = 0; v < 4; v++) {
            Assert.Equal(square[v * 2], F(board, 220 + v * 24));
            Assert.Equal(square[v * 2 + 1], F(board, 224 + v * 24));
            Assert.Equal(0xFF00FF00u, (uint)I(board, 232 + v * 24));
            Assert.Equal(uv[v * 2], F(board, 236 + v * 24));
            Assert.Equal(uv[v * 2 + 1], F(board, 240 + v * 24));
        }

        // Width 4 and height 2 give x = −2 on the left and y = 1 on the top. Vertex 3's colour
        // sits at +304.
        Module.SetVertices(board, 4, 2, 0x11223344);
        Assert.Equal(-2.0f, F(board, 220));
        Assert.Equal(1.0f, F(board, 296));
        Assert.Equal(0x11223344, I(board, 304));
        // The extents 1, 2, 3, 4 put vertex 1 at (−1, 3) and vertex 2 at (2, −4), and colour 5 is
        // stored in vertex 1 at +256.
        Module.SetVertices(board, 1, 2, 3, 4, 5);
        Assert.Equal(-1.0f, F(board, 244));
        Assert.Equal(3.0f, F(board, 248));
        Assert.Equal(2.0f, F(board, 268));
        Assert.Equal(-4.0f, F(board, 272));
        Assert.Equal(5, I(board, 256));
    }

    [Fact]
    public void AlignedBlocksAndHeapHelpers() {
        // Blocks are 16-byte aligned, and the byte before each holds an offset of 1 to 16. Getting
        // the same address on the next allocation shows AlignedDelete released it, and deleting
        // null is allowed.
        var first = (byte*)Module.AlignedNew(100);
        Assert.Equal(0, (long)first & 15);
        Assert.InRange(first[-1], 1, 16);
        Module.memset(first, 0xAB, 100);
        Module.AlignedDelete(first);
        Assert.Equal((long)first, (long)Module.AlignedNew(100));
        Module.AlignedDelete(null);

        var block = (byte*)Module.Allocate(32);
        // The block must lie below 2 GB so its address fits the module's 4-byte pointer fields.
        Assert.True((long)block < 0x80000000L);
        Module.Free(block);
        void* slot = Alloc(4);
        // Each exchange returns the previous value: 0 first, then 0x1234.
        Assert.Equal(0L, (long)Module.InterlockedExchangePointer((void**)slot, (void*)0x1234));
        Assert.Equal(0x1234L, (long)Module.InterlockedExchangePointer((void**)slot, (void*)0x5678));
    }

    [Fact]
    public void OsIsCheckedOnceAndTheNtFunctionStored() {
        void* thunk = Alloc(4);
        // Clearing the flag forces a fresh OS check. Bit 0 records that the check ran, and on this
        // NT-like host the second function is stored.
        Module.Win9xChecked = 0;
        Module.InitThunk((void**)thunk, (void*)0x9999, (void*)0x4444);
        Assert.Equal(0x4444, I(thunk, 0));
        Assert.Equal(1, Module.Win9xChecked & 1);
        Assert.False(Module.IsWin9x);
        // The check is not repeated once bit 0 is set, so forcing IsWin9x selects the first
        // function. It is reset so later tests see NT again.
        Module.IsWin9x = true;
        Module.InitThunk((void**)thunk, (void*)0x9999, (void*)0x4444);
        Assert.Equal(0x9999, I(thunk, 0));
        Module.IsWin9x = false;
    }
}
