/*
 * Runs the module's network client and server against loopback sockets that the tests open
 * themselves. Client tests build a raw client block, run its connect routine on a separate thread,
 * then check its fields by offset while a TcpListener peer reads and writes. Send tests use a
 * socketpair so that one end can be closed at will. The server test fills the server's client
 * slots by hand and runs a helper thread that plays the worker, so that the server's Close can
 * finish.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;
using static Native;

/// <summary>The network client and server, against the test's own peers on 127.0.0.1.</summary>
public unsafe class NetworkTests {
    /// <summary>A client laid out as the game sets it up before its connect thread runs.</summary>
    private static CClient* Client(int port) {
        // The field at 41352 starts at 1, and the connect routine moves it to 2 on success or 3
        // when refused; the -1 at 4 is the empty socket value that the close checks expect back.
        var client = (CClient*)Alloc(41360);
        *(int*)((nint)client + 4) = -1;
        *(int*)((nint)client + 28) = 0x401;
        *(int*)((nint)client + 41088) = 5;
        byte[] host = System.Text.Encoding.ASCII.GetBytes("127.0.0.1");
        System.Runtime.InteropServices.Marshal.Copy(host, 0, (IntPtr)((nint)client + 41092), host.Length);
        *(ushort*)((nint)client + 41348) = (ushort)port;
        *(int*)((nint)client + 41352) = 1;
        return client;
    }

    /// <summary>
    /// Lays out a packet as the module reads it: the byte count in the first two bytes, and at
    /// offset 4 a 32-bit pointer to a separate copy of the bytes.
    /// </summary>
    private static PACKET_DATA* Packet(params byte[] bytes) {
        var packet = (PACKET_DATA*)Alloc(8);
        byte* data = Alloc(bytes.Length);
        System.Runtime.InteropServices.Marshal.Copy(bytes, 0, (IntPtr)data, bytes.Length);
        *(ushort*)packet = (ushort)bytes.Length;
        *(int*)((nint)packet + 4) = (int)data;
        return packet;
    }

    private static void Connect(CClient* client) {
        // The connect routine blocks, so it runs on its own thread; a join that runs past eight
        // seconds fails the test instead of hanging it.
        var thread = new Thread(() => Module.ConnectThread(client));
        thread.Start();
        Assert.True(thread.Join(8000));
    }

    private static bool Within(int milliseconds, Func<bool> condition) {
        // Polls every 10 ms until the condition holds or the time runs out, then tests once more,
        // so a condition that turns true during the last sleep still passes.
        for (int waited = 0; !condition() && waited < milliseconds; waited += 10) {
            Thread.Sleep(10);
        }

        return condition();
    }

    [Fact]
    public void ClientConnectsSendsReceivesAndDisconnects() {
        // Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        CClient* client = Client(((IPEndPoint)listener.LocalEndpoint).Port);
        Connect(client);
        Assert.Equal(2, I(client, 41352));
        Assert.Equal(1, Module.CheckState(client, 2));

        using (TcpClient peer = listener.AcceptTcpClient()) {
            NetworkStream stream = peer.GetStream();
            stream.ReadTimeout = 5000;
            Assert.Equal(0, Module.Send(client, Packet(1, 2, 3, 250)));
            var received = new byte[4];
            // TCP may deliver the four bytes in pieces, so each read continues at offset got until
            // all of them arrive.
            int got = 0;
            while (got < 4) got += stream.Read(received, got, 4 - got);
            Assert.Equal(new byte[] { 1, 2, 3, 250 }, received);

            stream.Write(new byte[] { 9, 8, 7 }, 0, 3);
            // The receive buffer at 40996 keeps its data pointer at +16 and its length at +20, the
            // layout ReceiveBufferAppendsInOrder checks; the peer's three bytes arrive there some
            // time after the write, so the test polls.
            Assert.True(Within(3000, () => I(client, 40996 + 20) == 3));
            var buffer = (byte*)I(client, 40996 + 16);
            Assert.Equal(9, buffer[0]);
            Assert.Equal(7, buffer[2]);

            Module.Close(client);
            // A zero-byte read means the peer sees the connection closed.
            Assert.Equal(0, stream.Read(received, 0, 4));
            Assert.Equal(0, I(client, 24));
            Assert.Equal(-1, I(client, 4));
            Assert.Equal(0, Module.CheckState(client, 2));
            Assert.Equal(0, I(client, 40996 + 20));
        }

        Assert.Equal(1, Module.Cleanup(client));
        Assert.Equal(0, I(client, 0));
        listener.Stop();
    }

    [Fact]
    public void NobodyListeningFailsTheConnectWithNoSocketLeftOpen() {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        CClient* client = Client(port);
        Connect(client);
        // Stopping the listener freed the port, so the connect is refused and leaves state 3 with
        // no socket open.
        Assert.Equal(3, I(client, 41352));
        Assert.Equal(-1, I(client, 4));
        Assert.Equal(0, I(client, 24));
    }

    [Fact]
    public void SendingNeedsASocketAndAConnectionAndAPeer() {
        CClient* client = Client(1);
        PACKET_DATA* packet = Packet(5, 6);
        Assert.Equal(1, Module.Send(client, packet));
        *(int*)((nint)client + 4) = 100;
        // Send reports 1 while the socket is -1, and 2 when a socket value is set but the state is
        // still 1.
        Assert.Equal(2, Module.Send(client, packet));

        int* pair = (int*)Alloc(8);
        Assert.Equal(0, socketpair(1, 1, 0, pair));
        Assert.Equal(2, Module.SendData2((uint)pair[0], packet));
        Module.CloseSocket((uint)pair[1]);
        // SendData2 returned the 2 bytes written; with the other end closed it gives -1 or -2.
        Assert.InRange(Module.SendData2((uint)pair[0], packet), -2, -1);
        Module.CloseSocket((uint)pair[0]);
    }

    [Fact]
    public void ReceiveBufferAppendsInOrder() {
        var buffer = (RECV_BUFFER*)Alloc(24);
        Assert.Equal(1, Module.Append(buffer, null, 3));
        Assert.Equal(1, Module.Append(buffer, Text("abc"), 0));
        Assert.Equal(0, Module.Append(buffer, Text("abc"), 3));
        Assert.Equal(0, Module.Append(buffer, Text("de"), 2));
        Assert.Equal(5, I(buffer, 20));
        Assert.Equal("abcde", new string((sbyte*)I(buffer, 16), 0, 5));
        Module.Release(buffer);
        Assert.Equal(0, I(buffer, 16));
        Assert.Equal(0, I(buffer, 20));
    }

    [Fact]
    public void ServerFindsQueuesForAndShutsDownItsClients() {
        // 1000 client slots of 72 bytes each follow offset 41096, and -1 at +28 marks a slot
        // without a socket, the value Close leaves in slot 5 below.
        var server = (CServer*)Alloc(41096 + 72000);
        InitializeCriticalSection((void*)((nint)server + 41044));
        InitializeCriticalSection((void*)((nint)server + 41068));

        for (int i = 0; i < 1000; i++) {
            *(int*)((nint)server + 41096 + i * 72 + 28) = -1;
        }

        uint listening = Module.socket(2, 1, 6);
        byte* address = Alloc(16);
        int length = 16;
        *(short*)address = 2;
        *(uint*)(address + 4) = 0x0100007F;
        Assert.Equal(0, bind(listening, address, 16));
        Assert.Equal(0, listen(listening, 4));
        getsockname(listening, address, &length);
        // getsockname leaves the port in network byte order at bytes 2 and 3, so the high byte
        // comes first: bytes 0x1F and 0x90 give 8080.
        int port = *(byte*)(address + 2) << 8 | *(byte*)(address + 3);
        *(int*)((nint)server + 8) = (int)listening;

        int* pair = (int*)Alloc(8);
        socketpair(1, 1, 0, pair);
        var slot = (SERVER_CLIENTDATA*)((nint)server + 41096 + 5 * 72);
        *(int*)((nint)slot + 28) = pair[0];
        Assert.Equal((long)slot, (long)Module.FindClient(server, (uint)pair[0]));
        Assert.Equal(0L, (long)Module.FindClient(server, 12345));
        Assert.Equal(0, Module.Send(server, slot, Packet(1, 2)));
        Assert.Equal(1, I(server, 41024 + 8));
        Assert.Equal(1, Module.Send(server, (SERVER_CLIENTDATA*)((nint)server + 41096), Packet(3)));

        // The game's worker thread (+28 is 1) ends its pass and sets 0 once it sees the stop state 2.
        *(int*)((nint)server + 28) = 1;
        // Close sets +28 to 2 and must wait until it falls to 0; the 300 ms delay checks that it
        // waits, and Volatile.Read keeps the loop seeing Close's write.
        new Thread(() => {
            while (Volatile.Read(ref *(int*)((nint)server + 28)) != 2) Thread.Sleep(1);
            Thread.Sleep(300);
            *(int*)((nint)server + 28) = 0;
        }).Start();
        Assert.Equal(1, Module.Close(server));
        Assert.Equal(0, I(server, 28));
        Assert.Equal(-1, I(server, 8));
        Assert.Equal(-1, I(slot, 28));
        Assert.Equal(0, I(server, 41024 + 8));
        byte* end = Alloc(4);
        // recv returning 0 shows that Close closed the slot's socket, and the refused connect
        // shows that the listening socket is gone.
        Assert.Equal(0, Module.recv((uint)pair[1], (sbyte*)end, 4, 0));
        Assert.Throws<SocketException>(() => new TcpClient().Connect(IPAddress.Loopback, port));
        Module.closesocket((uint)pair[1]);
    }

    [Fact]
    public void ErrorNumberIsShownInAMessageBox() {
        string shown = CaptureStandardError(() => Module.DISPERROR(10061));
        Assert.Contains("10061", shown);
    }
}
