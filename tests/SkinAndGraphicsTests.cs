/*
 * Checks the skinned-mesh frame code and several graphics objects by building frames, mesh
 * containers and COM objects in raw memory at fixed offsets. SkinFile wires four frames into a
 * small tree whose combined matrices are checked after UpdateMatrices and UpdateFrames. Container
 * and SkinInfo supply mesh containers, and COM objects whose vtable slots answer from managed
 * delegates. The last tests cover projection to the screen and the release of textures and meshes,
 * where Com.References must reach 0.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;
using static Native;

/// <summary>Skinned-mesh frames, and the graphics objects.</summary>
public unsafe class SkinAndGraphicsTests {
    public delegate uint GetNumBones(nint self);
    public delegate nint GetBoneName(nint self, uint bone);
    public delegate int ConvertToBlendedMesh(nint self, nint mesh, uint options, nint adjacencyIn, nint adjacencyOut, nint faceRemap, nint vertexRemap, uint* maxFaceInfluences, uint* boneCombinations, nint* boneCombinationTable, nint* meshOut);

    private static float* Translation(float x, float y, float z) {
        var matrix = (float*)Alloc(64);
        Module.D3DXMatrixIdentity((D3DXMATRIX*)matrix);
        matrix[12] = x;
        matrix[13] = y;
        matrix[14] = z;
        return matrix;
    }

    /// <summary>
    /// A frame keeps its name pointer at 0 and its local matrix at 4; Link sets the container at
    /// 68, the sibling at 72 and the child at 76, and UpdateMatrices writes the combined matrix at
    /// 80.
    /// </summary>
    private static _D3DXFRAME* Frame(string name, float x, float y, float z) {
        var frame = (_D3DXFRAME*)Alloc(144);
        *(int*)frame = (int)Text(name);
        Module.memcpy((void*)((nint)frame + 4), Translation(x, y, z), 64);
        return frame;
    }

    private static void Link(_D3DXFRAME* frame, int offset, void* other) => *(int*)((nint)frame + offset) = (int)other;

    /// <summary>R at (1,0,0) with the child C at (0,2,0), which has the child G at (0,0,3) and the sibling S at (10,0,0).</summary>
    private static CSkinXFile* SkinFile(out _D3DXFRAME*[] frames) {
        frames = new[] { Frame("R", 1, 0, 0), Frame("C", 0, 2, 0), Frame("G", 0, 0, 3), Frame("S", 10, 0, 0) };
        Link(frames[0], 76, frames[1]);
        Link(frames[1], 76, frames[2]);
        Link(frames[1], 72, frames[3]);
        var skin = (CSkinXFile*)Alloc(20);
        Module.Construct(skin);
        *(int*)((nint)skin + 4) = (int)frames[0];
        return skin;
    }

    private static float[] Position(void* matrix) => new[] { F(matrix, 48), F(matrix, 52), F(matrix, 56) };

    private static nint SkinInfo(params string[] bones) {
        var names = new nint[bones.Length];
        for (int i = 0; i < bones.Length; i++) names[i] = (nint)Text(bones[i]);
        // Slot 9 answers with the bone count and slot 15 with the name at that index, taken from
        // the array the lambda captures.
        return Com.Object((9, (GetNumBones)(self => (uint)bones.Length)), (15, (GetBoneName)((self, bone) => names[bone])));
    }

    private static D3DXMESHCONTAINER_DERIVED* Container(nint skinInfo = 0, nint originalMesh = 0) {
        var container = (D3DXMESHCONTAINER_DERIVED*)Alloc(52);
        *(int*)((nint)container + 28) = (int)skinInfo;
        *(int*)((nint)container + 40) = (int)originalMesh;
        return container;
    }

    [Fact]
    public void FrameMatricesAreCombinedCountedAndCollected() {
        CSkinXFile* skin = SkinFile(out _D3DXFRAME*[] frames);
        Module.UpdateMatrices(skin, (_D3DXMATRIXA16*)Translation(100, 0, 0));
        // Each frame's combined translation adds its own to its parent's: R gets 100 + 1 = 101, C
        // adds (0,2,0), G adds (0,0,3) to C's, and S, being C's sibling, adds 10 to R's 101 for
        // 111.
        Assert.Equal(new float[] { 101, 0, 0 }, Position((void*)((nint)frames[0] + 80)));
        Assert.Equal(new float[] { 101, 2, 0 }, Position((void*)((nint)frames[1] + 80)));
        Assert.Equal(new float[] { 101, 2, 3 }, Position((void*)((nint)frames[2] + 80)));
        Assert.Equal(new float[] { 111, 0, 0 }, Position((void*)((nint)frames[3] + 80)));
        int count = 0;
        // CountFrames follows the sibling and child links and adds one to count for each frame it
        // reaches.
        Module.CountFrames(skin, frames[0], &count);
        Assert.Equal(4, count);

        // The skin object holds its world matrix at 80, the skin file at 212 and an array of
        // 80-byte records at 216; UpdateFrames writes the number of records to 208.
        var skinObject = (CSkinObject*)Alloc(220);
        Module.memcpy((void*)((nint)skinObject + 80), Translation(0, 0, 50), 64);
        *(int*)((nint)skinObject + 212) = (int)skin;
        *(int*)((nint)skinObject + 216) = (int)Alloc(4 * 80);
        Module.UpdateFrames(skinObject);
        Assert.Equal(4, I(skinObject, 208));
        var array = (byte*)I(skinObject, 216);
        // Records come out in the order R, C, S, G; each keeps the frame pointer at 0 and at 16 a
        // matrix holding the frame's combined translation under the z = 50 world matrix, so G ends
        // at z = 50 + 3 = 53.
        int[] order = { 0, 1, 3, 2 };
        float[][] positions = { new float[] { 1, 0, 50 }, new float[] { 1, 2, 50 }, new float[] { 11, 0, 50 }, new float[] { 1, 2, 53 } };

        for (int i = 0; i < 4; i++) {
            Assert.Equal((int)frames[order[i]], I(array, i * 80));
            Assert.Equal(positions[i], Position(array + i * 80 + 16));
        }
    }

    [Fact]
    public void BonesPointAtTheirFramesMatrices() {
        CSkinXFile* skin = SkinFile(out _D3DXFRAME*[] frames);
        D3DXMESHCONTAINER_DERIVED* plain = Container();
        Link(frames[2], 68, plain);
        Assert.Equal(0, Module.SetupBoneMatrixPointers(skin, frames[0]));

        D3DXMESHCONTAINER_DERIVED* skinned = Container(SkinInfo("C", "S"));
        Link(frames[0], 68, skinned);
        Assert.Equal(0, Module.SetupBoneMatrixPointers(skin, frames[0]));
        Assert.Equal(2, I(skinned, 44));
        // Each bone pointer in the array at 48 is the combined matrix, at +80, of the frame with
        // that bone's name: C first, then S.
        Assert.Equal((int)frames[1] + 80, I((void*)I(skinned, 48), 0));
        Assert.Equal((int)frames[3] + 80, I((void*)I(skinned, 48), 4));

        Link(frames[3], 68, Container(SkinInfo("G", "Tail")));
        // No frame is named Tail, so the call fails with E_FAIL (0x80004005).
        Assert.Equal(-2147467259, Module.SetupBoneMatrixPointers(skin, frames[0]));
    }

    [Fact]
    public void ContainersArePreparedDrawnAndTheTreeFreed() {
        CSkinXFile* skin = SkinFile(out _D3DXFRAME*[] frames);
        nint blended = 0;
        // Fills slot 25: it hands back a new blended mesh, remembered in blended, and a
        // bone-combination table, and returns success.
        ConvertToBlendedMesh convert = (nint self, nint mesh, uint options, nint adjacencyIn, nint adjacencyOut, nint faceRemap, nint vertexRemap, uint* influences, uint* combinations, nint* table, nint* meshOut) => {
            *meshOut = blended = Com.Object();
            *table = Com.Object();
            return 0;
        };
        nint skinInfo = Com.Object((25, convert));
        nint original = Com.Object();
        D3DXMESHCONTAINER_DERIVED* first = Container(skinInfo, original);
        D3DXMESHCONTAINER_DERIVED* second = Container();
        D3DXMESHCONTAINER_DERIVED* third = Container();
        Link(frames[0], 68, first);
        *(int*)((nint)first + 32) = (int)second;
        Link(frames[2], 68, third);

        Module.GenerateSkinnedMeshes(skin, frames[0]);
        nint firstBlend = blended;
        Assert.Equal((int)firstBlend, I(first, 8));
        Assert.Equal(0, I(second, 8));
        // A second run replaces the mesh at +8 and releases the first one down to zero references;
        // the second container, having no skin info, keeps 0 there.
        Module.GenerateSkinnedMeshes(skin, frames[0]);
        Assert.Equal(0, Com.References(firstBlend));
        Assert.Equal((int)blended, I(first, 8));

        // With -1 it gives the number of draw calls recorded so far; with an index it copies that
        // call's skin, container and frame into given, and a result of at least calls + 3 shows
        // that Draw made three more calls.
        int calls = DrawMeshContainerCall(-1, null);
        Module.Draw(skin);
        nint* given = stackalloc nint[3];
        D3DXMESHCONTAINER_DERIVED*[] drawn = { first, second, third };
        _D3DXFRAME*[] drawnIn = { frames[0], frames[0], frames[2] };

        for (int i = 0; i < 3; i++) {
            Assert.True(DrawMeshContainerCall(calls + i, given) >= calls + 3);
            Assert.Equal((nint)skin, given[0]);
            Assert.Equal((nint)drawn[i], given[1]);
            Assert.Equal((nint)drawnIn[i], given[2]);
        }

        nint controller = Com.Object();
        *(int*)((nint)skin + 8) = (int)controller;
        // Destruct releases the object at +8 along with the containers' skin info, original and
        // blended meshes, and zeroes the fields at 4 and 8.
        Module.Destruct(skin);
        Assert.Equal(0, Com.References(controller));
        Assert.Equal(0, Com.References(skinInfo));
        Assert.Equal(0, Com.References(original));
        Assert.Equal(0, Com.References(blended));
        Assert.Equal(0, I(skin, 4));
        Assert.Equal(0, I(skin, 8));
    }

    [Fact]
    public void WorldPositionIsMappedToThePixel() {
        var graphics = (CDirectGraphics*)Alloc(1240);
        Module.Construct(graphics);
        // The view matrix moves z by 2 (element 14), and the projection below keeps x, y and z and
        // copies z into w.
        Module.D3DXMatrixIdentity((D3DXMATRIX*)((nint)graphics + 1088));
        *(float*)((nint)graphics + 1088 + 56) = 2;
        var projection = (float*)((nint)graphics + 1024);
        projection[0] = projection[5] = projection[10] = projection[11] = 1;
        var screen = (D3DXVECTOR3*)Alloc(12);
        // Tracing (2,1,2): the view makes z = 4, so w = 4 and x, y become 0.5 and 0.25; the screen
        // x is (0.5 + 1) / 2 * 640 = 480 and y is (1 - 0.25) / 2 * 480 = 180.
        Module.WorldToScreen(graphics, screen, 640, 480, (_D3DXMATRIXA16*)Translation(2, 1, 2));
        Assert.Equal(480.0f, F(screen, 0), 3);
        Assert.Equal(180.0f, F(screen, 4), 3);
    }

    [Fact]
    public void TexturesAndMeshesAreReleasedOnce() {
        var texture = (CTexture*)Alloc(52);
        Module.Construct(texture);
        Assert.Equal(0, I(texture, 36));
        nint held = Com.Object();
        *(int*)texture = (int)held;
        Module.Destruct(texture);
        // The first Destruct clears the pointer at 0, so the second finds nothing to release.
        Module.Destruct(texture);
        Assert.Equal(0, Com.References(held));
        Assert.Equal(0, I(texture, 0));

        var kept = (CXFile*)Alloc(8);
        nint mesh = Com.Object();
        *(int*)kept = (int)mesh;
        // With flag 0 the mesh is released but the block stays, and its address comes back.
        Assert.Equal((long)kept, (long)Module.DeletingDestruct(kept, 0));
        Assert.Equal(0, Com.References(mesh));
        Assert.Equal(0, I(kept, 0));

        // A block size that no other test uses, so that the block deleted is seen again.
        var deleted = (CXFile*)Alloc(300000);
        nint other = Com.Object();
        *(int*)deleted = (int)other;
        // Flag 1 also frees the block, so the next malloc of the same size hands back the same
        // address.
        Module.DeletingDestruct(deleted, 1);
        Assert.Equal(0, Com.References(other));
        Assert.Equal((long)deleted, (long)Module.malloc(300000));
    }
}
