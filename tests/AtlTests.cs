/*
 * Each test drives ATL helpers compiled into the module through raw memory. A block of the
 * object's byte size is allocated, fields are poked at fixed offsets, then a constructor, method
 * or destructor is called and the fields or results are checked. Copy constructors for BSTR,
 * VARIANT and COM pointers make new copies or add references, while CHandle and CRegKey hand their
 * value over and empty the source. The conversion and temporary buffers use a 128-byte inline area
 * at +4 and the heap beyond it. Window-module teardown, printf-style formatting from a 32-bit
 * argument list and tracing to standard error are also covered.
 */
using System.Runtime.InteropServices;
using Xunit;
using static Native;

/// <summary>The ATL pieces compiled into the module.</summary>
public unsafe class AtlTests {
    [Fact]
    public void LastWin32ErrorIsThrownAsAnHResult() {
        // The first call fails on a missing folder, which sets error 3. The second fails on a
        // missing file in an existing folder, which sets error 2, and AtlThrowLastWin32 raises
        // that as 0x80070000 | 2.
        Module.CreateFileA(Text("/nonexistent-folder/missing.dat"), 0x80000000, 1, null, 3, 128, null);
        Assert.Equal(3u, Module.GetLastError());
        Module.CreateFileA(Text("/tmp/missing-" + System.Guid.NewGuid().ToString("N")), 0x80000000, 1, null, 3, 128, null);
        var error = Assert.Throws<COMException>(() => Module.AtlThrowLastWin32());
        Assert.Equal(unchecked((int)0x80070002), error.HResult);
    }

    [Fact]
    public void BstrAndVariantAreCopiedAnew() {
        // A CComBSTR is a single 4-byte string pointer.
        var source = (ATL.CComBSTR*)Alloc(4);
        var copy = (ATL.CComBSTR*)Alloc(4);
        *(int*)source = (int)Module.SysAllocStringByteLen(Text("ab\0cd"), 5);
        Module.Construct(copy, source);
        Assert.NotEqual(I(source, 0), I(copy, 0));
        Assert.Equal(5u, Module.SysStringByteLen((ushort*)I(copy, 0)));
        Assert.Equal((byte)'d', *(byte*)(I(copy, 0) + 4));
        *(int*)source = 0;
        // A null source gives a null copy, not an empty string.
        Module.Construct(copy, source);
        Assert.Equal(0, I(copy, 0));

        // The CComVariant block is 16 bytes, with the type tag at +0 and the value at +8.
        var variant = (ATL.CComVariant*)Alloc(16);
        var variantCopy = (ATL.CComVariant*)Alloc(16);
        *(short*)variant = 8;
        *(int*)((nint)variant + 8) = (int)Module.SysAllocStringByteLen(Text("text"), 4);
        Module.Construct(variantCopy, variant);
        Assert.Equal(8, *(short*)variantCopy);
        Assert.NotEqual(I(variant, 8), I(variantCopy, 8));
        Assert.Equal("text", Read((sbyte*)I(variantCopy, 8)));
        *(short*)variant = 5;
        *(double*)((nint)variant + 8) = 3.5;
        Module.Construct(variantCopy, variant);
        Assert.Equal(3.5, *(double*)((nint)variantCopy + 8));
        *(short*)variant = 0x7FFF;
        Module.Construct(variantCopy, variant);
        Assert.Equal(10, *(short*)variantCopy);
        Assert.Equal(unchecked((int)0x80020008), I(variantCopy, 8));
    }

    [Fact]
    public void HandlesAndRegistryKeysMove() {
        // Copying a CHandle moves it: the destination gets 0x44 and the source is zeroed, so the
        // handle has one owner.
        var from = (ATL.CHandle*)Alloc(4);
        var to = (ATL.CHandle*)Alloc(4);
        *(int*)from = 0x44;
        Module.Construct(to, from);
        Assert.Equal(0x44, I(to, 0));
        Assert.Equal(0, I(from, 0));
        var key = (ATL.CRegKey*)Alloc(4);
        var keyCopy = (ATL.CRegKey*)Alloc(4);
        *(int*)key = unchecked((int)0x80000001);
        Module.Construct(keyCopy, key);
        Assert.Equal(unchecked((int)0x80000001), I(keyCopy, 0));
        Assert.Equal(0, I(key, 0));
    }

    [Fact]
    public void WideTextIsConvertedIntoTheInlineOrAHeapBuffer() {
        // 132 bytes hold the pointer at +0 plus the 128-byte inline buffer at +4.
        var converted = (ATL.CW2AEX*)Alloc(132);

        // The two kanji convert to four code-page-932 bytes plus a terminator, so they stay in the
        // inline buffer.
        fixed (char* text = "\u65E5\u672C") {
            Module.Construct(converted, (ushort*)text);
        }

        var bytes = (byte*)Module.ToPointer(converted);
        Assert.Equal((nint)converted + 4, (nint)bytes);
        Assert.Equal(new byte[] { 0x93, 0xFA, 0x96, 0x7B, 0 }, new[] { bytes[0], bytes[1], bytes[2], bytes[3], bytes[4] });
        Module.Destruct(converted);

        // é has no mapping in code page 932 and comes out as '?'.
        fixed (char* text = "caf\u00E9") {
            Module.Construct(converted, (ushort*)text);
        }

        Assert.Equal("caf?", Read(Module.ToPointer(converted)));
        Module.Destruct(converted);

        // 70 characters plus the terminator need only 71 bytes, yet a heap buffer is expected. ATL
        // sizes the buffer at four bytes per wide character: 71 × 4 = 284, which is more than 128.
        string longText = new string('x', 70);

        fixed (char* text = longText) {
            Module.Construct(converted, (ushort*)text);
        }

        Assert.NotEqual((nint)converted + 4, (nint)Module.ToPointer(converted));
        Assert.Equal(longText, Read(Module.ToPointer(converted)));
        Module.Destruct(converted);
    }

    [Fact]
    public void TemporaryBuffersUseTheInlineBufferUpTo128Bytes() {
        // 128 bytes is the largest request served from the inline area at +4. At 129 bytes the
        // heap block is used, and ToPointer returns it.
        var buffer = (ATL.CTempBuffer*)Alloc(132);
        Module.Construct(buffer);
        Assert.Equal((nint)buffer + 4, (nint)Module.Allocate(buffer, 128));
        Module.Destruct(buffer);
        var large = (ATL.CTempBuffer*)Alloc(132);
        Module.Construct(large);
        sbyte* heap = Module.Allocate(large, 129);
        Assert.NotEqual((nint)large + 4, (nint)heap);
        Assert.Equal((nint)heap, (nint)Module.ToPointer(large));
        Module.Destruct(large);
    }

    /// <summary>
    /// Forty bytes are ten 4-byte WNDCLASSA fields, and slot 9 is lpszClassName, the only field set
    /// here.
    /// </summary>
    private static ushort Register(string name) {
        int* windowClass = (int*)Alloc(40);
        windowClass[9] = (int)Text(name);
        return RegisterClassA(windowClass);
    }

    [Fact]
    public void WindowModuleUnregistersEveryClassRecorded() {
        // _ATL_WIN_MODULE70 is 44 bytes: cbSize at +0, the atom array pointer at +32 and the atom
        // count at +36.
        var module = (ATL._ATL_WIN_MODULE70*)Alloc(44);
        Module.Construct(module);
        *(int*)module = 44;
        ushort[] atoms = { Register("GameWindow"), Register("GameTool") };
        ushort* array = (ushort*)Alloc(4);
        array[0] = atoms[0];
        array[1] = atoms[1];
        *(int*)((nint)module + 32) = (int)array;
        *(int*)((nint)module + 36) = 2;
        // Termination returns S_OK and zeroes cbSize and the count. It unregisters both atoms,
        // which is why the same class names can be registered again below.
        Assert.Equal(0, Module.AtlWinModuleTerm(module, null));
        Assert.Equal(0, I(module, 0));
        Assert.Equal(0, I(module, 36));
        Assert.NotEqual(0, Register("GameWindow"));
        Assert.NotEqual(0, Register("GameTool"));

        // -2147024809 is E_INVALIDARG, returned for a null module or a cbSize other than 44. A
        // cbSize of 0 is treated as already terminated and gives S_OK.
        Assert.Equal(-2147024809, Module.AtlWinModuleTerm(null, null));
        *(int*)module = 43;
        Assert.Equal(-2147024809, Module.AtlWinModuleTerm(module, null));
        *(int*)module = 0;
        Assert.Equal(0, Module.AtlWinModuleTerm(module, null));
    }

    [Fact]
    public void ComPointersAddRefAndRelease() {
        // The counts below show the object starts at 1 reference: two copies raise it to 3, and
        // two destructions bring it back to 1.
        nint unknown = Com.Object();
        var source = (ATL.CComPtr*)Alloc(4);
        var pointer = (ATL.CComPtr*)Alloc(4);
        *(int*)source = (int)unknown;
        Module.Construct(pointer, source);
        Assert.Equal((int)unknown, I(pointer, 0));
        Assert.Equal(2, Com.References(unknown));
        var other = (ATL.CComQIPtrIUnknown*)Alloc(4);
        Module.Construct(other, (ATL.CComQIPtrIUnknown*)source);
        Assert.Equal(3, Com.References(unknown));
        Module.Destruct((ATL.CComPtrIUnknown*)other);
        Module.Destruct((ATL.CComPtrIUnknown*)pointer);
        Assert.Equal(1, Com.References(unknown));
        *(int*)source = 0;
        Module.Construct(pointer, source);
        Module.Destruct((ATL.CComPtrIUnknown*)pointer);
    }

    [Fact]
    public void FormattingReadsA32BitArgumentList() {
        // Each int is one 4-byte slot: %d takes 42 from slot 0 and %s takes the string pointer
        // from slot 1, giving "42-abc", six characters.
        var args = (int*)Alloc(16);
        args[0] = 42;
        args[1] = (int)Text("abc");
        Assert.Equal(6, Module.GetFormattedLength(Text("%d-%s"), (sbyte*)args));
        sbyte* text = (sbyte*)Alloc(64);
        Assert.Equal(6, Module.Format(text, Text("%d-%s"), (sbyte*)args));
        Assert.Equal("42-abc", Read(text));

        *(double*)args = 2.25;
        args[2] = 255;
        args[3] = 'z';
        Assert.Equal(14, Module.Format(text, Text("%06.1f|%-4X|%c%%"), (sbyte*)args));
        Assert.Equal("0002.2|FF  |z%", Read(text));
    }

    [Fact]
    public void StringPointersAreChecked() {
        // A null pointer is invalid, and a readable string is valid even though the allowed length
        // of 100 is longer than the text.
        Assert.Equal(0, Module.AtlIsValidString(null, 10));
        Assert.Equal(1, Module.AtlIsValidString(Text("readable"), 100));
    }

    [Fact]
    public void TraceWritesFileLineAndText() {
        var trace = (ATL.CTrace*)Alloc(8);
        var args = (int*)Alloc(4);
        args[0] = 7;
        string written = CaptureStandardError(() => Module.TraceV(trace, Text("game.cpp"), 12, 1, 0, Text("value %d\n"), (sbyte*)args));
        Assert.Contains("game.cpp(12): value 7", written);
    }
}
