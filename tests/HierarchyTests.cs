/*
 * Builds a four-node tree in 5000-byte blocks and checks the key, search, listing, flag, track,
 * draw and release operations. A node holds its child pointers from +0, a flag byte at +48, its
 * name at +52, and at +500 a table with one 8-byte entry per animation (key count, key array
 * pointer). Each key is 128 bytes, 32 floats. The hierarchy finds the root at +216, and each key
 * operation applies to every node in the tree.
 */
using System.Runtime.InteropServices;
using System.Collections.Generic;
using Xunit;
using static Native;

/// <summary>The animation hierarchy of CTreeNodes.</summary>
public unsafe class HierarchyTests {
    // Nodes take a block size that no other test uses, so that the blocks freed can be seen again.
    private const int NodeSize = 5000;

    /// <summary>
    /// Children are written as consecutive 4-byte pointers from +0. The 16-byte table has two
    /// entries for animations 0 and 1.
    /// </summary>
    private static CTreeNode* Node(string fileName, params nint[] children) {
        var node = (CTreeNode*)Alloc(NodeSize);

        for (int i = 0; i < children.Length; i++) {
            *(int*)((nint)node + i * 4) = (int)children[i];
        }

        byte[] name = System.Text.Encoding.GetEncoding(932).GetBytes(fileName);
        Marshal.Copy(name, 0, (System.IntPtr)((nint)node + 52), name.Length);
        *(int*)((nint)node + 500) = (int)Alloc(16);
        *(int*)((nint)node + 504) = 2;
        return node;
    }

    /// <summary>Root.x with the children Arm.x (holding Hand.x) and \u30C2.x (a Japanese name).</summary>
    private static CHierarchyObject* Hierarchy(out CTreeNode*[] nodes) {
        CTreeNode* hand = Node("Hand.x");
        CTreeNode* arm = Node("Arm.x", (nint)hand);
        CTreeNode* leg = Node("\u30C2.x");
        CTreeNode* root = Node("Root.x", (nint)arm, (nint)leg);
        nodes = new[] { root, arm, hand, leg };
        var hierarchy = (CHierarchyObject*)Alloc(512);
        *(int*)((nint)hierarchy + 216) = (int)root;
        return hierarchy;
    }

    private static int Count(CTreeNode* node, int animation) => I((void*)I(node, 500), animation * 8);

    private static float* Key(CTreeNode* node, int animation, int index) => (float*)(I((void*)I(node, 500), animation * 8 + 4) + index * 128);

    [Fact]
    public void KeysAreGivenResizedInsertedAndDeleted() {
        CHierarchyObject* hierarchy = Hierarchy(out CTreeNode*[] nodes);
        // All four nodes get three keys in animation 1, while animation 0 stays empty. New keys
        // start with floats 8 and 27 at 1.0.
        Module.CreateKeys(hierarchy, 1, 3);

        foreach (CTreeNode* node in nodes) {
            Assert.Equal(3, Count(node, 1));
            Assert.Equal(0, Count(node, 0));
            Assert.Equal(1.0f, Key(node, 1, 2)[8]);
            Assert.Equal(1.0f, Key(node, 1, 2)[27]);
        }

        for (int i = 0; i < 3; i++) {
            // Float 28 of the leg's keys is set to 1, 2, 3 as a marker for tracing moves.
            Key(nodes[3], 1, i)[28] = i + 1;
        }

        // Growing to 5 keeps the first three keys. The new ones have marker 0 and float 23 at 1.0.
        Module.ResizeKeys(hierarchy, 1, 5);
        Assert.Equal(5, Count(nodes[3], 1));
        Assert.Equal(3.0f, Key(nodes[3], 1, 2)[28]);
        Assert.Equal(0.0f, Key(nodes[3], 1, 4)[28]);
        Assert.Equal(1.0f, Key(nodes[3], 1, 4)[23]);

        // Inserting at 1 copies key 1 and shifts the rest up, so {1,2,3,0,0} becomes
        // {1,2,2,3,0,0}. Inserting at 6, the current count, appends a key, which is removed again.
        Module.InsertKey(hierarchy, 1, 1);
        Assert.Equal(6, Count(nodes[3], 1));
        float[] inserted = { 1, 2, 2, 3, 0, 0 };
        for (int i = 0; i < 6; i++) Assert.Equal(inserted[i], Key(nodes[3], 1, i)[28]);
        Module.InsertKey(hierarchy, 1, 6);
        Assert.Equal(0.0f, Key(nodes[3], 1, 6)[28]);
        Module.DeleteKey(hierarchy, 1, 6);

        // Deleting key 1 restores {1,2,3,0,0}, and the root's count shows every node changed.
        // Indexes 5 (equal to the count) and −1 delete nothing.
        Module.DeleteKey(hierarchy, 1, 1);
        Assert.Equal(5, Count(nodes[0], 1));
        float[] deleted = { 1, 2, 3, 0, 0 };
        for (int i = 0; i < 5; i++) Assert.Equal(deleted[i], Key(nodes[3], 1, i)[28]);
        Module.DeleteKey(hierarchy, 1, 5);
        Module.DeleteKey(hierarchy, 1, -1);
        Assert.Equal(5, Count(nodes[2], 1));

        // Inserting into an empty animation creates one default key, with float 8 at 1.0.
        Module.InsertKey(hierarchy, 0, 0);
        Assert.Equal(1, Count(nodes[1], 0));
        Assert.Equal(1.0f, Key(nodes[1], 0, 0)[8]);

        Module.ClearKeys(hierarchy);
        foreach (CTreeNode* node in nodes) {
            Assert.Equal(0, Count(node, 0));
            Assert.Equal(0, Count(node, 1));
        }
    }

    [Fact]
    public void NodesAreFoundCountedListedFlaggedAndDrawn() {
        CHierarchyObject* hierarchy = Hierarchy(out CTreeNode*[] nodes);
        // Name matching ignores letter case and returns null when no node matches.
        Assert.Equal((long)nodes[2], (long)Module.FindNode(hierarchy, Text("HAND.X")));
        Assert.Equal(0L, (long)Module.FindNode(hierarchy, Text("Tail.x")));
        // The trail bytes of \u30C2 (83 61) and \u30A2 (83 41) differ only as a letter's case would.
        Assert.Equal((long)nodes[3], (long)Module.FindNodeFrom(hierarchy, nodes[0], Text("\u30C2.X")));
        Assert.Equal(0L, (long)Module.FindNodeFrom(hierarchy, nodes[0], Text("\u30A2.x")));

        int count = 0;
        // The counter is incremented in place, so it must start at 0.
        Module.CountNodes(nodes[0], &count);
        Assert.Equal(4, count);
        var list = (CTreeNode**)Alloc(16);
        count = 0;
        // Nodes are listed depth first with the parent first: root, arm, hand, leg.
        Module.ListNodes(hierarchy, nodes[0], list, &count);
        for (int i = 0; i < 4; i++) Assert.Equal((int)nodes[i], I(list, i * 4));

        // The flag byte at +48 is set on the arm and its subtree, the hand, while the root and leg
        // keep 0.
        Module.SetFlag(nodes[0], nodes[1], 7);
        Assert.Equal(new byte[] { 0, 7, 7, 0 }, new[] { *(byte*)((nint)nodes[0] + 48), *(byte*)((nint)nodes[1] + 48), *(byte*)((nint)nodes[2] + 48), *(byte*)((nint)nodes[3] + 48) });
        Assert.Equal(2, Module.GetChildCount(nodes[0]));

        Module.SetTrackEnable(hierarchy, 2, 1);
        Module.SetTrackPosition(hierarchy, 2, 0.5f);
        // Track 2's fields sit at +284 in the hierarchy, with the position at +16 into them and
        // the enable flag at +24.
        Assert.Equal(1, I(hierarchy, 228 + 56 + 24));
        Assert.Equal(0.5f, F(hierarchy, 228 + 56 + 16));

        Module.Draw(hierarchy);
        nint* given = stackalloc nint[3];
        int calls = DrawTreeCall(0, given);
        // The last recorded draw call starts at the root and passes the hierarchy and the address
        // 80 bytes into it.
        Assert.True(DrawTreeCall(calls - 1, given) > 0);
        Assert.Equal((nint)hierarchy, given[0]);
        Assert.Equal((nint)nodes[0], given[1]);
        Assert.Equal((nint)hierarchy + 80, given[2]);
    }

    [Fact]
    public void TheWholeTreeIsFreed() {
        CHierarchyObject* hierarchy = Hierarchy(out CTreeNode*[] nodes);
        Module.CreateKeys(hierarchy, 0, 2);
        Module.Release(hierarchy);
        var freed = new HashSet<long>();
        foreach (CTreeNode* node in nodes) freed.Add((long)node);

        for (int i = 0; i < 4; i++) {
            // Each of the four mallocs of the node size must return one of the freed node
            // addresses, showing every node was freed.
            Assert.Contains((long)Module.malloc(NodeSize), freed);
        }
    }
}
