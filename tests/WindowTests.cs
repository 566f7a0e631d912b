/*
 * Checks the module's tree-view wrapper against a real SysTreeView32 control inside a dialog, then
 * the left-button state, the frame-rate counter, scene set-up and random seeding. Items are
 * inserted through raw TVM messages, and the wrapper's results are compared with the item handles
 * that the control returned.
 */
using Xunit;
using static Native;

/// <summary>The tree-view control, frame rate and mouse button, scenes.</summary>
public unsafe class WindowTests {
    /// <summary>Inserts an item through TVM_INSERTITEMA, as the last child of parent (0: a root).</summary>
    private static _TREEITEM* Insert(void* tree, _TREEITEM* parent, string text) {
        int* insert = (int*)Alloc(60);
        // -65536 and -65534 are TVI_ROOT and TVI_LAST; mask 1 marks only the text pointer at index
        // 6 as valid.
        insert[0] = parent == null ? -65536 : (int)parent;
        insert[1] = -65534;
        insert[2] = 1;
        insert[6] = (int)Text(text);
        return (_TREEITEM*)SendMessageA(tree, 0x1100, 0, (int)insert);
    }

    [Fact]
    public void TreeViewWalksSelectsDeletesAndEditsLabels() {
        void* dialog = CreateWindowExA(0, Text("#32770"), Text("tools"), 0, 0, 0, 300, 400, null, null, null, null);
        void* tree = CreateWindowExA(0, Text("SysTreeView32"), Text(""), 0x50000000, 0, 0, 300, 400, dialog, (void*)1001, null, null);
        _TREEITEM* a = Insert(tree, null, "A");
        _TREEITEM* a1 = Insert(tree, a, "A1");
        _TREEITEM* a2 = Insert(tree, a, "A2");
        _TREEITEM* b = Insert(tree, null, "B");
        var view = (CTreeView*)Alloc(12);
        // Init looks the tree up by its id 1001 in the dialog, keeping the id at 0 and the control
        // handle at 4.
        Module.Init(view, (HWND__*)dialog, 1001);
        Assert.Equal(1001, I(view, 0));
        Assert.Equal((int)tree, I(view, 4));

        Assert.Equal((long)a, (long)Module.GetRootItem(view));
        Assert.Equal((long)a1, (long)Module.GetChildItem(view, a));
        Assert.Equal((long)a2, (long)Module.GetNextSiblingItem(view, a1));
        Assert.Equal((long)a1, (long)Module.GetPrevSiblingItem(view, a2));
        Assert.Equal((long)a, (long)Module.GetParentItem(view, a2));
        Assert.Equal((long)b, (long)Module.GetNextSiblingItem(view, a));
        Assert.Equal(0L, (long)Module.GetNextSiblingItem(view, b));
        Assert.Equal(0L, (long)Module.GetChildItem(view, b));
        Module.SelectItem(view, a2);
        Assert.Equal((long)a2, (long)Module.GetSelectedItem(view));

        Assert.Equal(1, Module.DeleteItem(view, a));
        Assert.Equal((long)b, (long)Module.GetRootItem(view));
        // Deleting A also removes A1 and A2, so the selection on A2 is gone and B becomes the
        // first root.
        Assert.Equal(0L, (long)Module.GetSelectedItem(view));
        Assert.Equal(0L, (long)Module.GetPrevSiblingItem(view, b));

        // TVM_EDITLABELA starts editing B, so GetEditControl finds the edit box for +8 and its
        // text is the label.
        SendMessageA(tree, 0x110E, 0, (int)b);
        Module.GetEditControl(view);
        Assert.NotEqual(0, I(view, 8));
        sbyte* label = (sbyte*)Alloc(64);
        Module.GetEditText(view, label, 64);
        Assert.Equal("B", Read(label));
        Module.SetEditText(view, Text("renamed"));
        Module.GetEditText(view, label, 64);
        Assert.Equal("renamed", Read(label));

        Module.DeleteAllItems(view);
        Assert.Equal(0L, (long)Module.GetRootItem(view));
    }

    [Fact]
    public void LeftButtonIsPressedHeldThenUp() {
        Module.LeftButtonHeld = false;
        Assert.Equal(0, Module.CheckLeftButton(null));
        // mouse_event 2 presses and 4 releases the left button: the first check after a press
        // gives 1, later checks while held give 2, and checks after release give 0.
        mouse_event(2, 0, 0, 0, 0);
        Assert.Equal(1, Module.CheckLeftButton(null));
        Assert.Equal(2, Module.CheckLeftButton(null));
        mouse_event(4, 0, 0, 0, 0);
        Assert.Equal(0, Module.CheckLeftButton(null));
        Assert.Equal(0, Module.CheckLeftButton(null));
    }

    [Fact]
    public void FrameRateIsTheCountOfCallsInTheLastFullSecond() {
        Module.FpsStartTime = Module.timeGetTime();
        Module.FpsCount = 0;
        Module.FpsLastCount = 0;

        for (int i = 0; i < 5; i++) {
            Assert.Equal(0u, Module.FpsProc());
        }

        Module.Sleep(1050);
        // The first five calls return the last full second's count, 0; after 1050 ms the sixth
        // call closes the second and counts itself, giving 6 until the next second ends.
        Assert.Equal(6u, Module.FpsProc());
        Assert.Equal(6u, Module.FpsProc());
    }

    [Fact]
    public void ScenesAreSetUpOnce() {
        var game = (CGameScene*)Alloc(16);
        int calls = SetUpCalls();
        Module.EnsureSetUp(game);
        Assert.Equal(calls + 1, SetUpCalls());
        // EnsureSetUp calls set-up once and sets the state at 0 to 1; called again on a state of 1
        // or 2, it leaves the state as it is.
        Assert.Equal(1, Module.IsSetUp(game));
        Module.EnsureSetUp(game);
        Assert.Equal(calls + 1, SetUpCalls());

        var title = (CTitleScene*)Alloc(16);
        Module.EnsureSetUp(title);
        Assert.Equal(1, Module.IsSetUp(title));
        *(int*)title = 2;
        Module.EnsureSetUp(title);
        Assert.Equal(2, Module.IsSetUp(title));
    }

    [Fact]
    public void TitleSeedsTheRandomGeneratorFromTheClock() {
        int now, first;

        // Retrying until time(null) is unchanged after seeding makes now the seed SeedRandom used,
        // so srand(now) must replay the same first rand().
        do {
            now = Module.time(null);
            Module.SeedRandom(null);
            first = rand();
        } while (Module.time(null) != now);

        Module.srand((uint)now);
        Assert.Equal(first, rand());
    }
}
