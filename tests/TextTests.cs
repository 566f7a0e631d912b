/*
 * Exercises the module's reference-counted string and its IME text input. Strings are built
 * through Construct and Assign and read back through ToPointer, GetLength and GetData, whose data
 * block keeps the capacity at +8 and the reference count at +12. The IME tests build a CIme on a
 * static window holding "aあb", three characters in four code page 932 bytes, then step its cursor,
 * convert indexes, fetch a composition and swap fonts.
 */
using System.Runtime.InteropServices;
using Xunit;
using static Native;

/// <summary>The module's ATL string, and IME text input in Shift-JIS.</summary>
public unsafe class TextTests {
    private static ATL.CStringT* String(string text = null) {
        var s = (ATL.CStringT*)Alloc(4);
        Module.Construct(s);
        if (text != null) Module.Assign(s, Text(text));
        return s;
    }

    private static string Of(ATL.CStringT* s) => Read(Module.ToPointer((ATL.CSimpleStringT*)s));

    private static int Length(ATL.CStringT* s) => Module.GetLength((ATL.CSimpleStringT*)s);

    private static ATL.CStringData* Data(ATL.CStringT* s) => Module.GetData((ATL.CSimpleStringT*)s);

    [Fact]
    public void StringHoldsAssignsInsertsAndDeletes() {
        ATL.CStringT* s = String();
        Assert.Equal("", Of(s));
        // An empty string points at the block that GetDefaultManager returns rather than owning
        // one.
        Assert.Equal((long)Module.GetDefaultManager(), (long)Data(s));
        Module.Assign(s, Text("hello"));
        // Insert and Delete return the new length: 5 + 2 = 7, then 7 - 2 = 5.
        Assert.Equal(7, Module.Insert(s, 2, Text("XY")));
        Assert.Equal("heXYllo", Of(s));
        Assert.Equal(5, Module.Delete(s, 2, 2));
        Assert.Equal("hello", Of(s));
        Module.Destruct(s);
    }

    [Fact]
    public void InsertAndDeleteClampTheirRanges() {
        ATL.CStringT* s = String("abc");
        Module.Insert(s, -5, Text("<"));
        Module.Insert(s, 100, Text(">"));
        // Out-of-range insert positions clamp: -5 to the start and 100 to the end.
        Assert.Equal("<abc>", Of(s));
        Assert.Equal(5, Module.Insert(s, 1, null));
        Assert.Equal(5, Module.Insert(s, 1, Text("")));
        Assert.Equal(5, Module.Delete(s, 1, -2));
        // A negative count deletes nothing, while a negative index clamps to 0, so deleting 2 from
        // "<abc>" leaves "bc>"; a count past the end stops at the end, and an index past the end
        // deletes nothing.
        Assert.Equal(3, Module.Delete(s, -1, 2));
        Assert.Equal("bc>", Of(s));
        Assert.Equal(1, Module.Delete(s, 1, 100));
        Assert.Equal("b", Of(s));
        Assert.Equal(1, Module.Delete(s, 5, 1));
    }

    [Fact]
    public void BufferGrowsByDoublingThenBy1024() {
        ATL.CStringT* s = String(new string('a', 600));
        Assert.Equal(600, I(Data(s), 8));
        Module.Insert(s, 0, Text(new string('b', 500)));
        // 1100 characters no longer fit in 600, so the capacity doubles to 1200; 2000 then grows
        // it to 1200 + 1024 = 2224 instead of 2400.
        Assert.Equal(1200, I(Data(s), 8));
        Assert.Equal(new string('b', 500) + new string('a', 600), Of(s));
        Module.Insert(s, 1100, Text(new string('c', 900)));
        Assert.Equal(2224, I(Data(s), 8));
        Assert.Equal(2000, Length(s));
        // 1100 is the current end, so the c's are appended and the last of the 2000 characters is
        // a c.
        Assert.Equal('c', (char)Module.ToPointer((ATL.CSimpleStringT*)s)[1999]);
    }

    [Fact]
    public void SharedDataForksOnWriteAndReleasesAreCounted() {
        int nilReferences = I(Module.GetDefaultManager(), 12);
        ATL.CStringT* empty = String();
        // Each empty string adds a reference to the shared empty block, and Destruct takes it
        // back.
        Assert.Equal(nilReferences + 1, I(Module.GetDefaultManager(), 12));
        Module.Destruct(empty);
        Assert.Equal(nilReferences, I(Module.GetDefaultManager(), 12));

        ATL.CStringT* s = String("shared");
        var copy = (ATL.CStringT*)Alloc(4);
        *(int*)copy = *(int*)s;
        *(int*)((nint)Data(s) + 12) = 2;
        // With a count of 2 on the shared block, Insert copies before writing: s gets its own
        // block, the copy keeps "shared", and each block ends with a count of 1.
        Module.Insert(s, 0, Text("un"));
        Assert.Equal("unshared", Of(s));
        Assert.Equal("shared", Of(copy));
        Assert.Equal(1, I(Data(copy), 12));
        Assert.Equal(1, I(Data(s), 12));

        // Setting a length of 0 sends s back to the shared empty block.
        Module.SetString((ATL.CSimpleStringT*)s, Module.ToPointer((ATL.CSimpleStringT*)s), 0);
        Assert.Equal((long)Module.GetDefaultManager(), (long)Data(s));
        Module.Destruct(s);
        Module.Destruct(copy);
    }

    [Fact]
    public void AssigningFromItsOwnBufferAndFromNull() {
        ATL.CStringT* s = String("hello world");
        // The source overlaps the destination, starting 6 bytes into it, and the result is still
        // "world".
        Module.SetString((ATL.CSimpleStringT*)s, Module.ToPointer((ATL.CSimpleStringT*)s) + 6, 5);
        Assert.Equal("world", Of(s));
        // A null source with a nonzero length throws E_INVALIDARG (0x80070057) and leaves the text
        // as it was.
        var error = Assert.Throws<COMException>(() => Module.SetString((ATL.CSimpleStringT*)s, null, 3));
        Assert.Equal(-2147024809, error.HResult);
        Assert.Equal("world", Of(s));
    }

    private const string Typed = "a\u3042b";

    /// <summary>A CIme on a window, its text "aあb" (4 bytes in code page 932).</summary>
    private static CIme* Ime(out void* window) {
        // Besides Init, the window is written to +4, and the text string at +20 and the
        // composition string at +28 are constructed before use.
        window = CreateWindowExA(0, Text("STATIC"), Text("game"), 0, 0, 0, 640, 480, null, null, null, null);
        var ime = (CIme*)Alloc(36);
        Module.Init(ime, (HWND__*)window);
        *(int*)((nint)ime + 4) = (int)window;
        Module.Construct((ATL.CStringT*)((nint)ime + 20));
        Module.Construct((ATL.CStringT*)((nint)ime + 28));
        Module.Assign((ATL.CStringT*)((nint)ime + 20), Text(Typed));
        return ime;
    }

    [Fact]
    public void ImeMovesTheCursorOverDoubleByteCharactersAndDeletes() {
        CIme* ime = Ime(out _);
        Assert.Equal(3, Module.GetCharCount(ime));
        Assert.Equal(4, Module.GetLength(ime));
        int[] keys = { 36, 39, 39, 39, 39, 37, 37, 37, 35 };
        // Home, four Rights, three Lefts, End: Right over あ jumps from 1 to 3 since it takes two
        // bytes, and Right at the end stays at 4.
        int[] cursors = { 0, 1, 3, 4, 4, 3, 1, 0, 4 };

        for (int i = 0; i < keys.Length; i++) {
            Module.InputKey(ime, keys[i]);
            Assert.Equal(cursors[i], Module.GetCursor(ime));
        }

        Assert.Equal(3, Module.GetCursorCharIndex(ime));
        // Delete at the end removes nothing; Home, Right, Delete then removes both bytes of あ.
        Module.InputKey(ime, 46);
        Assert.Equal(4, Module.GetLength(ime));
        Module.InputKey(ime, 36);
        Module.InputKey(ime, 39);
        Module.InputKey(ime, 46);
        Assert.Equal("ab", Read(Module.ToPointer((ATL.CSimpleStringT*)((nint)ime + 20))));
        Module.Release(ime);
    }

    [Fact]
    public void ByteOffsetsAndCharacterIndexesConvertBothWays() {
        CIme* ime = Ime(out _);
        // Offset 2 lies inside あ and maps to the same character index, 1, as offset 1.
        int[] characters = { 0, 1, 1, 2, 3 };

        for (int offset = 0; offset <= 4; offset++) {
            Assert.Equal(characters[offset], Module.ByteToCharIndex(ime, offset));
        }

        Assert.Equal(1, Module.CharToByteIndex(ime, 1));
        Assert.Equal(3, Module.CharToByteIndex(ime, 2));
        Assert.Equal(4, Module.CharToByteIndex(ime, 3));
        // An index past the last character clamps to the byte length, 4.
        Assert.Equal(4, Module.CharToByteIndex(ime, 10));
    }

    [Fact]
    public void CompositionIsFetchedAfterEachKey() {
        CIme* ime = Ime(out void* window);
        sbyte* kana = Text("\u304B\u306A");
        Assert.Equal((long)ImmGetContext(window), I(ime, 0));
        // Style 9 sets the composition to "かな", four bytes; the next InputKey copies it into the
        // string at +28 and its length into +32.
        ImmSetCompositionStringA((void*)I(ime, 0), 9, kana, 4, null, 0);
        Module.InputKey(ime, 0);
        Assert.Equal("\u304B\u306A", Read(Module.ToPointer((ATL.CSimpleStringT*)((nint)ime + 28))));
        Assert.Equal(4, I(ime, 32));
        Assert.Equal(4, Module.GetCompositionCursor(ime));
    }

    [Fact]
    public void FontIsSelectedAndTheOldOnePutBack() {
        CIme* ime = Ime(out _);
        void* dc = CreateCompatibleDC(null);
        Module.SetDC(ime, (HDC__*)dc);
        Assert.Equal(1, Module.CreateFont(ime, 16, Text("MS Gothic")));
        var font = (void*)I(ime, 12);
        var old = (void*)I(ime, 16);
        Assert.NotEqual(0L, (long)font);
        // SelectObject returning font shows that CreateFont selected it, with the previous font
        // kept at +16; deleting it while selected returns 0.
        Assert.Equal((long)font, (long)Module.SelectObject((HDC__*)dc, old));
        Module.SelectObject((HDC__*)dc, font);
        Assert.Equal(0, Module.DeleteObject(font));

        Module.DeleteFont(ime);
        Assert.Equal(0, I(ime, 12));
        // DeleteFont clears +12 and selects the old font back, after which the font handle can no
        // longer be deleted.
        Assert.Equal((long)old, (long)Module.SelectObject((HDC__*)dc, old));
        Assert.Equal(0, Module.DeleteObject(font));
    }
}
