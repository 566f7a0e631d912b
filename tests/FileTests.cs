/*
 * Writes RIFF files into a temporary folder made per test instance and deleted on Dispose, then
 * reads them back through CWaveSoundRead. The reader's 48-byte block holds the format pointer at
 * +0, the multimedia I/O handle at +4 and the data chunk size at +12. Open must succeed before
 * Read and Reset are used, and Destruct frees the format and closes the handle. CFile keeps one
 * file handle at +0, covering missing files, truncation and a name in code page 932.
 */
using System;
using System.IO;
using System.Text;
using Xunit;
using static Native;

/// <summary>Reading WAVE files, and file handles.</summary>
public unsafe class FileTests : IDisposable {
    private readonly string folder = Path.Combine(Path.GetTempPath(), "module-tests-" + Guid.NewGuid().ToString("N"));

    public FileTests() => Directory.CreateDirectory(folder);

    public void Dispose() => Directory.Delete(folder, true);

    /// <summary>
    /// A chunk is a 4-byte id, a 4-byte little-endian length and the data. Odd lengths get a pad
    /// byte that the length does not count, so the next chunk starts on an even offset.
    /// </summary>
    private static byte[] Chunk(string id, params byte[] data) {
        var chunk = new MemoryStream();
        chunk.Write(Encoding.ASCII.GetBytes(id), 0, 4);
        chunk.Write(BitConverter.GetBytes(data.Length), 0, 4);
        chunk.Write(data, 0, data.Length);
        if (data.Length % 2 == 1) chunk.WriteByte(0);
        return chunk.ToArray();
    }

    /// <summary>A RIFF file of the given form holding the given chunks.</summary>
    private sbyte* Riff(string name, string form, params byte[][] chunks) {
        var body = new MemoryStream();
        body.Write(Encoding.ASCII.GetBytes(form), 0, 4);
        foreach (byte[] chunk in chunks) body.Write(chunk, 0, chunk.Length);
        string path = Path.Combine(folder, name);
        File.WriteAllBytes(path, Chunk("RIFF", body.ToArray()));
        return Text(path);
    }

    // 8-bit mono PCM at 8000 samples per second.
    private static readonly byte[] Pcm = { 1, 0, 1, 0, 0x40, 0x1F, 0, 0, 0x40, 0x1F, 0, 0, 1, 0, 8, 0 };

    /// <summary>
    /// The "junk" chunk ahead of "fmt " checks that unknown chunks, with their pad byte, are
    /// skipped.
    /// </summary>
    private sbyte* Wave() => Riff("sound.wav", "WAVE", Chunk("junk", 9, 9, 9), Chunk("fmt ", Pcm), Chunk("data", 1, 2, 3, 4, 5, 6));

    private static CWaveSoundRead* Reader() {
        var reader = (CWaveSoundRead*)Alloc(48);
        Module.Construct(reader);
        return reader;
    }

    [Fact]
    public void WaveFileGivesItsFormatThenItsSamples() {
        CWaveSoundRead* reader = Reader();
        Assert.Equal(0, Module.Open(reader, Wave()));
        // The 16-byte PCM format is widened to WAVEFORMATEX, with cbSize at +16 set to 0.
        var format = (byte*)I(reader, 0);
        Assert.Equal(1, *(ushort*)format);
        Assert.Equal(1, *(ushort*)(format + 2));
        Assert.Equal(8000, *(int*)(format + 4));
        Assert.Equal(1, *(ushort*)(format + 12));
        Assert.Equal(8, *(ushort*)(format + 14));
        Assert.Equal(0, *(ushort*)(format + 16));
        Assert.Equal(6, I(reader, 12));

        byte* data = Alloc(8);
        uint read;
        // Each read is capped by the data left: 4, then 2 of the 4 asked for, then 0 at the end.
        Assert.Equal(0, Module.Read(reader, 4, data, &read));
        Assert.Equal(4u, read);
        Assert.Equal(0, Module.Read(reader, 4, data + 4, &read));
        Assert.Equal(2u, read);
        Assert.Equal(0, Module.Read(reader, 4, data, &read));
        Assert.Equal(0u, read);
        for (int i = 0; i < 6; i++) {
            Assert.Equal(i + 1, data[i]);
        }

        // Reset goes back to the start of the data, so all 6 bytes can be read again.
        Assert.Equal(0, Module.Reset(reader));
        Module.memset(data, 0, 8);
        Assert.Equal(0, Module.Read(reader, 8, data, &read));
        Assert.Equal(6u, read);
        Assert.Equal(6, data[5]);

        // Destruct zeroes the format pointer and closes the handle, so closing it again fails.
        var handle = (HMMIO__*)I(reader, 4);
        Module.Destruct(reader);
        Assert.Equal(0, I(reader, 0));
        Assert.NotEqual(0u, Module.mmioClose(handle, 0));
    }

    [Fact]
    public void FormatWithExtraBytesIsKeptWhole() {
        // This 20-byte format has cbSize 2. Both extra bytes are kept after the header, at +18.
        byte[] adpcm = { 2, 0, 1, 0, 0x40, 0x1F, 0, 0, 0, 0x10, 0, 0, 0, 1, 4, 0, 2, 0, 0xF4, 0x01 };
        CWaveSoundRead* reader = Reader();
        Assert.Equal(0, Module.Open(reader, Riff("adpcm.wav", "WAVE", Chunk("fmt ", adpcm), Chunk("data", 7))));
        var format = (byte*)I(reader, 0);
        Assert.Equal(2, *(ushort*)format);
        Assert.Equal(2, *(ushort*)(format + 16));
        Assert.Equal(0x01F4, *(ushort*)(format + 18));
        Module.Destruct(reader);
    }

    [Fact]
    public void FilesThatAreNotWavesGiveEFailAndLeaveNothingOpen() {
        CWaveSoundRead* reader = Reader();
        Assert.Equal(0, Module.Open(reader, Wave()));
        int handle = I(reader, 4);
        Module.Destruct(reader);

        // -2147467259 is E_FAIL, returned for a missing file, a form other than WAVE, and a file
        // with no "fmt " chunk.
        Assert.Equal(-2147467259, Module.Open(reader, Text(Path.Combine(folder, "missing.wav"))));
        Assert.Equal(-2147467259, Module.Open(reader, Riff("avi.wav", "AVI ", Chunk("fmt ", Pcm))));
        Assert.Equal(-2147467259, Module.Open(reader, Riff("nofmt.wav", "WAVE", Chunk("data", 1, 2))));
        Assert.Equal(0, I(reader, 0));

        Assert.Equal(0, Module.Open(reader, Wave()));
        // The first open's handle value returns, as expected when the failed opens left nothing
        // open.
        Assert.Equal(handle, I(reader, 4));
        Module.Destruct(reader);
    }

    [Fact]
    public void FileHandlesOpenCreateAndClose() {
        var file = (CFile*)Alloc(4);
        Module.Construct(file);
        string path = Path.Combine(folder, "save.dat");
        // A missing file gives 0 and stores −1, the invalid-handle value, not 0.
        Assert.Equal(0, Module.OpenRead(file, Text(path)));
        Assert.Equal(-1, I(file, 0));

        File.WriteAllText(path, "old contents");
        // Opening for writing truncates the existing file to zero length. Close returns 1 and
        // zeroes the field, so closing the now-zero handle fails.
        Assert.Equal(1, Module.OpenWrite(file, Text(path)));
        Assert.Equal(0L, new FileInfo(path).Length);
        Assert.Equal(1, Module.Close(file));
        Assert.Equal(0, I(file, 0));

        Assert.Equal(1, Module.OpenRead(file, Text(path)));
        Assert.Equal(1, Module.Close(file));
        Assert.Equal(0, Module.CloseHandle((void*)I(file, 0)));

        // A Japanese name, given in code page 932, reaches the file of that name.
        File.WriteAllText(Path.Combine(folder, "\u30BB\u30FC\u30D601.dat"), "saved");
        // The folder is joined with a backslash, and the name still reaches the file created with
        // the normal separator.
        Assert.Equal(1, Module.OpenRead(file, Text(folder + "\\\u30BB\u30FC\u30D601.dat")));
        Assert.Equal(1, Module.Close(file));
    }
}
