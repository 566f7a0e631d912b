/*
 * Gives tests zeroed memory and code-page 932 text in the module's heap, raw reads of fields at
 * byte offsets, bindings for the Windows and POSIX calls the tests use, capture of native standard
 * error, and host COM objects whose methods are managed delegates. Alloc is the base: Text and
 * Com.Object both allocate through it, so their blocks come from Module.malloc already zeroed.
 */
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// What the tests need besides the module: memory in the module's heap below 2 GB, text in it, and
/// the Windows calls through which a test sets up what the module works on.
/// </summary>
internal static unsafe class Native {
    public static byte* Alloc(int size) {
        var block = (byte*)Module.malloc((uint)size);
        // Zeroing means any field a test does not set reads as zero; the block is never freed
        // here.
        Module.memset(block, 0, (uint)size);
        return block;
    }

    /// <summary>NUL-terminated text in code page 932 in the low heap.</summary>
    public static sbyte* Text(string text) {
        // The terminator is appended before encoding, so it lands in the byte array; code page 932
        // can use two bytes per character, so the length is in bytes.
        byte[] bytes = Encoding.GetEncoding(932).GetBytes(text + "\0");
        byte* block = Alloc(bytes.Length);
        Marshal.Copy(bytes, 0, (System.IntPtr)block, bytes.Length);
        return (sbyte*)block;
    }

    /// <summary>
    /// A null pointer gives null; the length is Module.strlen's byte count, so "ab" reads 2 bytes.
    /// </summary>
    public static string Read(sbyte* text) => text == null ? null : Encoding.GetEncoding(932).GetString((byte*)text, (int)Module.strlen(text));

    public static float F(void* at, int offset) => *(float*)((nint)at + offset);

    /// <summary>
    /// The offset is in bytes, so I(p, 8) reads the int at p + 8.
    /// </summary>
    public static int I(void* at, int offset) => *(int*)((nint)at + offset);

    [DllImport("native")] public static extern void* CreateWindowExA(uint exStyle, sbyte* className, sbyte* name, uint style, int x, int y, int width, int height, void* parent, void* menu, void* instance, void* param);
    [DllImport("native")] public static extern int SendMessageA(void* window, uint message, uint wParam, int lParam);
    [DllImport("native")] public static extern void mouse_event(uint flags, uint x, uint y, uint data, nint extra);
    [DllImport("native")] public static extern void* CreateCompatibleDC(void* dc);
    [DllImport("native")] public static extern void* ImmGetContext(void* window);
    [DllImport("native")] public static extern int ImmSetCompositionStringA(void* context, uint index, void* composition, uint length, void* reading, uint readingLength);
    [DllImport("native")] public static extern void InitializeCriticalSection(void* section);
    [DllImport("native")] public static extern ushort RegisterClassA(int* windowClass);
    [DllImport("native")] public static extern int SetUpCalls();
    [DllImport("native")] public static extern int DrawTreeCall(int index, nint* given);
    [DllImport("native")] public static extern int DrawMeshContainerCall(int index, nint* given);
    [DllImport("native")] public static extern int rand();
    [DllImport("native")] public static extern int dup(int fd);
    [DllImport("native")] public static extern int dup2(int fd, int to);
    [DllImport("native")] public static extern int close(int fd);
    [DllImport("native")] public static extern int socketpair(int domain, int type, int protocol, int* fds);
    [DllImport("native")] public static extern int bind(uint sock, byte* address, int length);
    [DllImport("native")] public static extern int listen(uint sock, int backlog);
    [DllImport("native")] public static extern int getsockname(uint sock, byte* address, int* length);

    /// <summary>
    /// File descriptor 2 belongs to the whole process, so captures are serialized under this lock.
    /// </summary>
    private static readonly object StandardError = new object();

    /// <summary>What the native side writes to standard error while action runs.</summary>
    public static string CaptureStandardError(System.Action action) {
        lock (StandardError) {
            string path = System.IO.Path.GetTempFileName();
            var file = System.IO.File.Open(path, System.IO.FileMode.Open, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite);
            // The original descriptor is saved so the finally block can put it back even if action
            // throws.
            int saved = dup(2);
            // The file's handle value is passed to dup2 as a descriptor, so native writes to 2 go
            // to the temporary file.
            dup2((int)file.SafeFileHandle.DangerousGetHandle(), 2);

            try {
                action();
            } finally {
                dup2(saved, 2);
                close(saved);
                file.Dispose();
            }

            // The file is read only after descriptor 2 is restored and the stream disposed.
            string written = System.IO.File.ReadAllText(path);
            System.IO.File.Delete(path);
            return written;
        }
    }
}

/// <summary>
/// A COM object of the host made by a test: its first field points to a table of methods, slot 1
/// AddRef and slot 2 Release counting references at +8, the other slots as the test gives them.
/// </summary>
internal static unsafe class Com {
    public delegate uint Method(nint self);

    /// <summary>
    /// Native code holds only function pointers, so each delegate stays in this list to keep it
    /// from being collected.
    /// </summary>
    private static readonly System.Collections.Generic.List<System.Delegate> Alive = new System.Collections.Generic.List<System.Delegate>();
    /// <summary>
    /// Both return the new count: an object starts at 1, so AddRef gives 2 and Release then gives
    /// 1.
    /// </summary>
    private static readonly Method AddRef = self => (uint)++*(int*)(self + 8);
    private static readonly Method Release = self => (uint)--*(int*)(self + 8);

    public static nint Object(params (int slot, System.Delegate method)[] methods) {
        // The zeroed table has 27 slots, so a slot must be below 27; slots not given, including 0,
        // stay null.
        var table = (nint*)Native.Alloc(27 * sizeof(nint));
        table[1] = Marshal.GetFunctionPointerForDelegate(AddRef);
        table[2] = Marshal.GetFunctionPointerForDelegate(Release);

        // A given slot 1 or 2 replaces the counting AddRef or Release.
        foreach (var (slot, method) in methods) {
            lock (Alive) Alive.Add(method);
            table[slot] = Marshal.GetFunctionPointerForDelegate(method);
        }

        // A 16-byte object: the table pointer at +0 and the reference count at +8.
        var unknown = (nint)Native.Alloc(16);
        *(nint**)unknown = table;
        *(int*)(unknown + 8) = 1;
        return unknown;
    }

    public static int References(nint unknown) => *(int*)(unknown + 8);
}
