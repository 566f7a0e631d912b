// The module's example: reads a WAVE file with CWaveSoundRead, as the game loads its sounds.
// Run under Mono as `Example <file.wav>` (or `make example WAV=file.wav`).
using System;
using System.Text;

internal static unsafe class Program {
    private static int Main(string[] args) {
        if (args.Length != 1) {
            Console.Error.WriteLine("usage: Example <file.wav>");
            return 2;
        }

        // The reader keeps its pointers as 4-byte ints, so it lives in the module's heap below 2 GB.
        var reader = (CWaveSoundRead*)Module.malloc(48);
        var block = (byte*)Module.malloc(4096);
        Module.memset(reader, 0, 48);
        Module.Construct(reader);

        try {
            // The game's ANSI calls take names in code page 932.
            fixed (byte* name = Encoding.GetEncoding(932).GetBytes(args[0] + "\0")) {
                int hr = Module.Open(reader, (sbyte*)name);

                if (hr < 0) {
                    Console.WriteLine("cannot open {0}: HRESULT 0x{1:X8} ({1})", args[0], hr);
                    return 1;
                }
            }

            var format = (byte*)*(int*)reader;
            Console.WriteLine("format tag {0}, {1} channel(s), {2} samples per second, {3} bits per sample, block align {4}",
                *(ushort*)format, *(ushort*)(format + 2), *(uint*)(format + 4), *(ushort*)(format + 14), *(ushort*)(format + 12));
            Console.WriteLine("data chunk {0} bytes", *(uint*)((nint)reader + 12));
            uint total = 0;
            uint read;

            do {
                int hr = Module.Read(reader, 4096, block, &read);

                if (hr < 0) {
                    Console.WriteLine("read failed: HRESULT 0x{0:X8}", hr);
                    return 1;
                }

                total += read;
            } while (read != 0);

            Console.WriteLine("read {0} bytes", total);
            return 0;
        } finally {
            Module.Destruct(reader);
            Module.free(block);
            Module.free(reader);
        }
    }
}
