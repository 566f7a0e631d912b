using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal unsafe partial class Module {
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int GetVersionExA(_OSVERSIONINFOA* p0);

    /// <summary>
    /// InterlockedExchangePointer goes through this 32-bit exchange, passing the pointer as an int,
    /// which holds a whole pointer only when pointers are 4 bytes.
    /// </summary>
    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int InterlockedExchange(int* p0, int p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint GetACP();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int GetLocaleInfoA(uint p0, uint p1, sbyte* p2, int p3);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint GetThreadLocale();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void AtlTraceVA(uint p0, sbyte* p1, int p2, uint p3, uint p4, sbyte* p5, sbyte* p6);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint SysStringByteLen(ushort* p0);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern ushort* SysAllocStringByteLen(sbyte* p0, uint p1);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int VariantCopy(tagVARIANT* p0, tagVARIANT* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int bgx(ATL._ATL_WIN_MODULE70* p0);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* memset(void* p0, int p1, uint p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void bgy();

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int UnregisterClassA(sbyte* p0, HINSTANCE__* p1);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint GetVersion();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int MultiByteToWideChar(uint p0, uint p1, sbyte* p2, int p3, ushort* p4, int p5);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint GetEnvironmentVariableA(sbyte* p0, sbyte* p1, uint p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int CompareStringA(uint p0, uint p1, sbyte* p2, int p3, sbyte* p4, int p5);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int lstrlenW(ushort* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int _resetstkoflw();

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int WideCharToMultiByte(uint p0, uint p1, ushort* p2, int p3, sbyte* p4, int p5, sbyte* p6, int* p7);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int GetStringTypeExA(uint p0, uint p1, sbyte* p2, int p3, ushort* p4);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int lstrcmpiA(sbyte* p0, sbyte* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern ushort* wcscpy(ushort* p0, ushort* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int lstrlenA(sbyte* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern sbyte* CharLowerA(sbyte* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern sbyte* CharUpperA(sbyte* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern D3DXMATRIX* D3DXMatrixTranslation(D3DXMATRIX* p0, float p1, float p2, float p3);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern D3DXMATRIX* D3DXMatrixScaling(D3DXMATRIX* p0, float p1, float p2, float p3);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern D3DXMATRIX* D3DXMatrixMultiply(D3DXMATRIX* p0, D3DXMATRIX* p1, D3DXMATRIX* p2);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* malloc(uint p0);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void free(void* p0);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void RaiseException(uint p0, uint p1, uint p2, uint* p3);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint GetLastError();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void bgz();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int fclose(_iobuf* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern _iobuf* fopen(sbyte* p0, sbyte* p1);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int time(int* p0);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void srand(uint p0);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* @new(uint p0, int p1, sbyte* p2, int p3);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void delete(void* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int ScreenToClient(HWND__* p0, tagPOINT* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int GetCursorPos(tagPOINT* p0);

    /// <summary>
    /// The scene's set-up routine that EnsureSetUp(CGameScene*) calls while the scene's flag at +0
    /// is still 0.
    /// </summary>
    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void SetUp(CGameScene* p0);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern short GetAsyncKeyState(int p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void bhb();

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern double sqrt(double p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern D3DXMATRIX* D3DXMatrixRotationY(D3DXMATRIX* p0, float p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void bhc();

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void Sleep(uint p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int GetKeyboardState(byte* p0);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint timeGetTime();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int DefWindowProcA(HWND__* p0, uint p1, uint p2, int p3);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int CoInitialize(void* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int DirectSoundCreate8(_GUID* p0, IDirectSound8** p1, IUnknown* p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int SetWindowPos(HWND__* p0, HWND__* p1, int p2, int p3, int p4, int p5, uint p6);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int AdjustWindowRect(tagRECT* p0, uint p1, int p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int ShowCursor(int p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern HWND__* SetFocus(HWND__* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int UpdateWindow(HWND__* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int ShowWindow(HWND__* p0, int p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern HWND__* CreateWindowExA(uint p0, sbyte* p1, sbyte* p2, uint p3, int p4, int p5, int p6, int p7, HWND__* p8, HMENU__* p9, HINSTANCE__* p10, void* p11);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern ushort RegisterClassA(tagWNDCLASSA* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* GetStockObject(int p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern HICON__* LoadCursorA(HINSTANCE__* p0, sbyte* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern HICON__* LoadIconA(HINSTANCE__* p0, sbyte* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void CoUninitialize();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int ReleaseDC(HWND__* p0, HDC__* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int D3DXCreateTextureFromFileExA(IDirect3DDevice9* p0, sbyte* p1, uint p2, uint p3, uint p4, uint p5, int p6, int p7, uint p8, uint p9, uint p10, _D3DXIMAGE_INFO* p11, tagPALETTEENTRY* p12, IDirect3DTexture9** p13);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint timeEndPeriod(uint p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int DispatchMessageA(tagMSG* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int TranslateMessage(tagMSG* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int GetMessageA(tagMSG* p0, HWND__* p1, uint p2, uint p3);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int PeekMessageA(tagMSG* p0, HWND__* p1, uint p2, uint p3, uint p4);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int _CrtSetDbgFlag(int p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void bhd();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void bhe();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern D3DXMATRIX* D3DXMatrixPerspectiveFovLH(D3DXMATRIX* p0, float p1, float p2, float p3, float p4);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern D3DXMATRIX* D3DXMatrixLookAtLH(D3DXMATRIX* p0, D3DXVECTOR3* p1, D3DXVECTOR3* p2, D3DXVECTOR3* p3);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern D3DXVECTOR3* D3DXVec3TransformCoord(D3DXVECTOR3* p0, D3DXVECTOR3* p1, D3DXMATRIX* p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern D3DXMATRIX* D3DXMatrixRotationX(D3DXMATRIX* p0, float p1);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint mmioAscend(HMMIO__* p0, _MMCKINFO* p1, uint p2);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* memcpy(void* p0, void* p1, uint p2);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* @new(uint p0);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int mmioRead(HMMIO__* p0, sbyte* p1, int p2);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint mmioDescend(HMMIO__* p0, _MMCKINFO* p1, _MMCKINFO* p2, uint p3);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint mmioClose(HMMIO__* p0, uint p1);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern HMMIO__* mmioOpenA(sbyte* p0, _MMIOINFO* p1, uint p2);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int mmioSeek(HMMIO__* p0, int p1, int p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint mmioSetInfo(HMMIO__* p0, _MMIOINFO* p1, uint p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint mmioAdvance(HMMIO__* p0, _MMIOINFO* p1, uint p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint mmioGetInfo(HMMIO__* p0, _MMIOINFO* p1, uint p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void bhf();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void bhg(CBillBoard* p0, _D3DXMATRIXA16* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void auw(CMatrix* p0, float p1, float p2, float p3);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void bhh(CBillBoard* p0, _D3DXMATRIXA16* p1, float p2);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern D3DXMATRIX* D3DXMatrixRotationZ(D3DXMATRIX* p0, float p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void bhi(CBillBoard* p0, _D3DXMATRIXA16* p1, D3DXVECTOR3* p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void bhj();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int D3DXCreateEffectPool(ID3DXEffectPool** p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int D3DXCreateSprite(IDirect3DDevice9* p0, ID3DXSprite** p1);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int MessageBoxA(HWND__* p0, sbyte* p1, sbyte* p2, uint p3);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern IDirect3D9* Direct3DCreate9(uint p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int D3DXCreateFontA(IDirect3DDevice9* p0, int p1, uint p2, uint p3, uint p4, int p5, uint p6, uint p7, uint p8, uint p9, sbyte* p10, ID3DXFont** p11);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern D3DXVECTOR3* D3DXVec3Normalize(D3DXVECTOR3* p0, D3DXVECTOR3* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void bhk(CDirectGraphics* p0, float p1, float p2, float p3, float p4, float p5, float p6, uint p7);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void bhk(CDirectGraphics* p0, float p1, float p2, float p3, float p4, float p5, float p6, uint p7, _D3DXMATRIXA16* p8);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void bhl(CDirectGraphics* p0, CUSTOMVERTEX* p1, int p2, _D3DXMATRIXA16* p3);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void bhm(CDirectGraphics* p0, D3DXVECTOR3* p1, D3DXVECTOR3* p2, uint p3, _D3DXMATRIXA16* p4);

    /// <summary>
    /// The full projection form; the short overload below supplies the two matrices that the
    /// graphics object keeps at +1088 and +1024.
    /// </summary>
    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void WorldToScreen(CDirectGraphics* p0, D3DXVECTOR3* p1, int p2, int p3, _D3DXMATRIXA16* p4, _D3DXMATRIXA16* p5, _D3DXMATRIXA16* p6);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int D3DXCreateFontIndirectA(IDirect3DDevice9* p0, _D3DXFONT_DESCA* p1, ID3DXFont** p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int D3DXCreateEffectFromFileA(IDirect3DDevice9* p0, sbyte* p1, _D3DXMACRO* p2, ID3DXInclude* p3, uint p4, ID3DXEffectPool* p5, ID3DXEffect** p6, ID3DXBuffer** p7);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void bhn();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int DirectInput8Create(HINSTANCE__* p0, uint p1, _GUID* p2, void** p3, IUnknown* p4);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* CreateFileA(sbyte* p0, uint p1, uint p2, _SECURITY_ATTRIBUTES* p3, uint p4, uint p5, void* p6);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int ReadFile(void* p0, void* p1, uint p2, uint* p3, _OVERLAPPED* p4);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int WriteFile(void* p0, void* p1, uint p2, uint* p3, _OVERLAPPED* p4);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int CloseHandle(void* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void bho();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SpecialName]
    [SuppressUnmanagedCodeSecurity]
    public static extern CHierarchyObject* bhp(CHierarchyObject* p0);

    /// <summary>
    /// Draws a node subtree with a parent matrix; Draw(CHierarchyObject*) starts it at the root
    /// node kept at +216.
    /// </summary>
    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void DrawTree(CHierarchyObject* p0, CTreeNode* p1, _D3DXMATRIXA16* p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern D3DXMATRIX* D3DXMatrixRotationQuaternion(D3DXMATRIX* p0, D3DXQUATERNION* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern D3DXQUATERNION* D3DXQuaternionNormalize(D3DXQUATERNION* p0, D3DXQUATERNION* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern D3DXQUATERNION* D3DXQuaternionSlerp(D3DXQUATERNION* p0, D3DXQUATERNION* p1, D3DXQUATERNION* p2, float p3);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern D3DXQUATERNION* D3DXQuaternionMultiply(D3DXQUATERNION* p0, D3DXQUATERNION* p1, D3DXQUATERNION* p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern D3DXQUATERNION* D3DXQuaternionExp(D3DXQUATERNION* p0, D3DXQUATERNION* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern D3DXQUATERNION* D3DXQuaternionLn(D3DXQUATERNION* p0, D3DXQUATERNION* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern D3DXQUATERNION* D3DXQuaternionRotationMatrix(D3DXQUATERNION* p0, D3DXMATRIX* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void bhr(CHierarchyObject* p0, CTreeNode* p1, CFile* p2);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void DeleteArray(void* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern sbyte* strcpy(sbyte* p0, sbyte* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int strcmp(sbyte* p0, sbyte* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void bht();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern HDC__* CreateCompatibleDC(HDC__* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int DeleteDC(HDC__* p0);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern HIMC__* ImmGetContext(HWND__* p0);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* SelectObject(HDC__* p0, void* p1);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern HFONT__* CreateFontA(int p0, int p1, int p2, int p3, int p4, uint p5, uint p6, uint p7, uint p8, uint p9, uint p10, uint p11, uint p12, sbyte* p13);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int DeleteObject(void* p0);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int ImmReleaseContext(HWND__* p0, HIMC__* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int GetTextExtentPoint32A(HDC__* p0, sbyte* p1, int p2, tagSIZE* p3);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int ImmGetCompositionStringA(HIMC__* p0, uint p1, void* p2, uint p3);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* NewArray(uint p0);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint strlen(sbyte* p0);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* memmove(void* p0, void* p1, uint p2);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int IsBadStringPtrA(sbyte* p0, uint p1);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int InterlockedDecrement(int* p0);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int _vscprintf(sbyte* p0, sbyte* p1);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int vsprintf(sbyte* p0, sbyte* p1, sbyte* p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void bhw();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern D3DXMATRIX* D3DXMatrixRotationAxis(D3DXMATRIX* p0, D3DXVECTOR3* p1, float p2);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern double acos(double p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void bhx();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void bhy();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int D3DXCreateTextureFromFileA(IDirect3DDevice9* p0, sbyte* p1, IDirect3DTexture9** p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int D3DXComputeNormals(ID3DXBaseMesh* p0, uint* p1);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern _D3DXFRAME* D3DXFrameFind(_D3DXFRAME* p0, sbyte* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int D3DXLoadMeshHierarchyFromXA(sbyte* p0, uint p1, IDirect3DDevice9* p2, ID3DXAllocateHierarchy* p3, ID3DXLoadUserData* p4, _D3DXFRAME** p5, ID3DXAnimationController** p6);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int D3DXFrameDestroy(_D3DXFRAME* p0, ID3DXAllocateHierarchy* p1);

    /// <summary>
    /// Draws one mesh container of a frame; DrawFrame calls it for every container in a frame's
    /// chain.
    /// </summary>
    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void DrawMeshContainer(CSkinXFile* p0, D3DXMESHCONTAINER_DERIVED* p1, D3DXFRAME_DERIVED* p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void bia();

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int SetRect(tagRECT* p0, int p1, int p2, int p3, int p4);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int D3DXCreateTexture(IDirect3DDevice9* p0, uint p1, uint p2, uint p3, uint p4, int p5, int p6, IDirect3DTexture9** p7);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void bib();

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern HWND__* GetDlgItem(HWND__* p0, int p1);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int SendMessageA(HWND__* p0, uint p1, uint p2, int p3);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int GetWindowTextA(HWND__* p0, sbyte* p1, int p2);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int SetWindowTextA(HWND__* p0, sbyte* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void bic();

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern double tan(double p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void bid();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int D3DXLoadMeshFromXA(sbyte* p0, uint p1, IDirect3DDevice9* p2, ID3DXBuffer** p3, ID3DXBuffer** p4, ID3DXBuffer** p5, uint* p6, ID3DXMesh** p7);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int D3DXGetImageInfoFromFileA(sbyte* p0, _D3DXIMAGE_INFO* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int D3DXComputeBoundingSphere(D3DXVECTOR3* p0, uint p1, uint p2, D3DXVECTOR3* p3, float* p4);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int D3DXComputeBoundingBox(D3DXVECTOR3* p0, uint p1, uint p2, D3DXVECTOR3* p3, D3DXVECTOR3* p4);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int D3DXIntersect(ID3DXBaseMesh* p0, D3DXVECTOR3* p1, D3DXVECTOR3* p2, int* p3, uint* p4, float* p5, float* p6, float* p7, ID3DXBuffer** p8, uint* p9);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int bfm(CXFile* p0, D3DXVECTOR3* p1, D3DXVECTOR3* p2, float* p3, uint* p4, _D3DXMATRIXA16* p5);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int D3DXIntersectTri(D3DXVECTOR3* p0, D3DXVECTOR3* p1, D3DXVECTOR3* p2, D3DXVECTOR3* p3, D3DXVECTOR3* p4, float* p5, float* p6, float* p7);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int bfn(CXFile* p0, D3DXVECTOR3* p1, D3DXVECTOR3* p2, float* p3, _D3DXMATRIXA16* p4);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int bfo(CXFile* p0, D3DXVECTOR3* p1, D3DXVECTOR3* p2, float* p3, D3DXVECTOR3* p4, _D3DXMATRIXA16* p5);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int bfp(CXFile* p0, D3DXVECTOR3* p1, float p2, float* p3, D3DXVECTOR3* p4, _D3DXMATRIXA16* p5);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int bfq(CXFile* p0, D3DXVECTOR3* p1, float p2, float* p3, D3DXVECTOR3* p4, _D3DXMATRIXA16* p5);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void bie();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int MoveWindow(HWND__* p0, int p1, int p2, int p3, int p4, int p5);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int GetClientRect(HWND__* p0, tagRECT* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int GetWindowRect(HWND__* p0, tagRECT* p1);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int WSAGetLastError();

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int send(uint p0, sbyte* p1, int p2, int p3);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int closesocket(uint p0);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int recv(uint p0, sbyte* p1, int p2, int p3);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int shutdown(uint p0, int p1);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint inet_addr(sbyte* p0);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern ushort htons(ushort p0);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void InitializeCriticalSection(_RTL_CRITICAL_SECTION* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void OutputDebugStringA(sbyte* p0);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int WSAStartup(ushort p0, WSAData* p1);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int WSACleanup();

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int WSAAsyncSelect(uint p0, HWND__* p1, uint p2, int p3);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int listen(uint p0, int p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int bind(uint p0, sockaddr* p1, int p2);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint socket(int p0, int p1, int p2);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void LeaveCriticalSection(_RTL_CRITICAL_SECTION* p0);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void EnterCriticalSection(_RTL_CRITICAL_SECTION* p0);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void _endthread();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint accept(uint p0, sockaddr* p1, int* p2);

    [DllImport("native")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int connect(uint p0, sockaddr* p1, int p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint _WinMainCRTStartup();

    /// <summary>
    /// Leaves all 16 floats as they are, so a matrix built this way holds whatever the memory held
    /// until something writes it. Every matrix member constructed through this overload is
    /// therefore unset.
    /// </summary>
    [SpecialName]
    public static D3DXMATRIX* Construct(D3DXMATRIX* self) {
        return self;
    }

    /// <summary>
    /// Copies the 2-byte half-precision bits as they are, with no conversion.
    /// </summary>
    [SpecialName]
    public static D3DXFLOAT16* Construct(D3DXFLOAT16* self, D3DXFLOAT16* other) {
        *(ushort*)self = *(ushort*)other;
        return self;
    }

    /// <summary>
    /// x, y and z sit at +0, +4 and +8, the vector layout that every vector helper below reads and
    /// writes.
    /// </summary>
    [SpecialName]
    public static D3DXVECTOR3* Construct(D3DXVECTOR3* self, float x, float y, float z) {
        *(float*)self = x;
        *(float*)((nint)self + 4) = y;
        *(float*)((nint)self + 8) = z;
        return self;
    }

    /// <summary>
    /// Writes a row-major 4x4 float matrix: the diagonal elements 0, 5, 10 and 15 (byte offsets 0,
    /// 20, 40 and 60) become 1 and the twelve others 0. The 64 bytes are written completely, so
    /// pOut need not be initialized first.
    /// </summary>
    public static D3DXMATRIX* D3DXMatrixIdentity(D3DXMATRIX* pOut) {
        *(float*)((nint)pOut + 56) = 0.0f;
        *(float*)((nint)pOut + 52) = 0.0f;
        *(float*)((nint)pOut + 48) = 0.0f;
        *(float*)((nint)pOut + 44) = 0.0f;
        *(float*)((nint)pOut + 36) = 0.0f;
        *(float*)((nint)pOut + 32) = 0.0f;
        *(float*)((nint)pOut + 28) = 0.0f;
        *(float*)((nint)pOut + 24) = 0.0f;
        *(float*)((nint)pOut + 16) = 0.0f;
        *(float*)((nint)pOut + 12) = 0.0f;
        *(float*)((nint)pOut + 8) = 0.0f;
        *(float*)((nint)pOut + 4) = 0.0f;
        *(float*)((nint)pOut + 60) = 1.0f;
        *(float*)((nint)pOut + 40) = 1.0f;
        *(float*)((nint)pOut + 20) = 1.0f;
        *(float*)pOut = 1.0f;
        return pOut;
    }

    /// <summary>
    /// A plain malloc wrapper; AllocateHeap tests its result for null to detect failure.
    /// </summary>
    public static void* Allocate(uint nBytes) {
        return malloc(nBytes);
    }

    public static void Free(void* p) {
        free(p);
    }

    /// <summary>
    /// Returns the value that was in *pp before the exchange. The interlocked call makes the swap
    /// atomic, so a thread that reads the slot sees either the old or the new pointer, never a torn
    /// value.
    /// </summary>
    public static void* InterlockedExchangePointer(void** pp, void* pNew) {
        return (void*)InterlockedExchange((int*)pp, (int)pNew);
    }

    /// <summary>
    /// Always 3, CP_THREAD_ACP, so CW2AEX converts with the calling thread's ANSI code page.
    /// </summary>
    public static uint _AtlGetConversionACP() {
        return 3;
    }

    /// <summary>
    /// Forwards the call to AtlTraceVA and passes the word kept at +4 of the trace object as its
    /// first argument.
    /// </summary>
    public static void TraceV(ATL.CTrace* self, sbyte* pszFileName, int nLine, uint dwCategory, uint nLevel, sbyte* pszFmt, sbyte* args) {
        AtlTraceVA(*(uint*)((nint)self + 4), pszFileName, nLine, dwCategory, nLevel, pszFmt, args);
    }

    /// <summary>
    /// Keeps the file-name pointer at +0 and the line number at +4. Only the pointer is stored, so
    /// the name must outlive this object.
    /// </summary>
    [SpecialName]
    public static ATL.CTraceFileAndLineInfo* Construct(ATL.CTraceFileAndLineInfo* self, sbyte* pszFileName, int nLineNo) {
        *(sbyte**)self = pszFileName;
        *(int*)((nint)self + 4) = nLineNo;
        return self;
    }

    /// <summary>
    /// The category value is the first word of the category object.
    /// </summary>
    public static uint GetCategory(ATL.CTraceCategory* self) {
        return *(uint*)self;
    }

    /// <summary>
    /// Raises the exception with no arguments: a count of 0 and a null argument array.
    /// </summary>
    public static void _AtlRaiseException(uint dwExceptionCode, uint dwExceptionFlags) {
        RaiseException(dwExceptionCode, dwExceptionFlags, 0, null);
    }

    /// <summary>
    /// AtlThrow: raises hr as a COMException that carries it. It never returns.
    /// </summary>
    public static void AtlThrow(int hr) {
        throw new COMException(null, hr);
    }

    /// <summary>
    /// AddRef through slot 1 of the COM object's table, when there is an object.
    /// </summary>
    public static void ComAddRef(nint unknown) {
        if (unknown != 0) {
            ((delegate* unmanaged[Stdcall]<nint, uint>)(*(void***)unknown)[1])(unknown);
        }
    }

    /// <summary>
    /// Release through slot 2 of the COM object's table, when there is an object.
    /// </summary>
    public static void ComRelease(nint unknown) {
        if (unknown != 0) {
            ((delegate* unmanaged[Stdcall]<nint, uint>)(*(void***)unknown)[2])(unknown);
        }
    }

    /// <summary>
    /// The HRESULT is the exception object's only field, at +0.
    /// </summary>
    [SpecialName]
    public static ATL.CAtlException* Construct(ATL.CAtlException* self, int hr) {
        *(int*)self = hr;
        return self;
    }

    public static void AtlThrowLastWin32() {
        uint error = GetLastError();
        uint hr;

        // A value that is 0 or already negative as an int is passed on unchanged. A positive Win32
        // code becomes an HRESULT with the failure bit and facility 7 (FACILITY_WIN32) added,
        // keeping its low 16 bits; error 5, for example, gives 0x80070005.
        if ((int)error <= 0) {
            hr = error;
        } else {
            hr = ((error & 0xFFFF) | 0x70000) | 0x80000000;
        }

        AtlThrow((int)hr);
    }

    [SpecialName]
    public static ATL.CComCriticalSection* Construct(ATL.CComCriticalSection* self) {
        // Zeroes the 24 bytes of the critical section; Term later deletes it with
        // DeleteCriticalSection.
        memset(self, 0, 0x18);
        return self;
    }

    /// <summary>
    /// Deletes the wrapped critical section and returns S_OK.
    /// </summary>
    public static int Term(ATL.CComCriticalSection* self) {
        DeleteCriticalSection((_RTL_CRITICAL_SECTION*)self);
        return 0;
    }

    /// <summary>
    /// The module instance handle is the word at +4.
    /// </summary>
    public static HINSTANCE__* GetModuleInstance(ATL.CAtlBaseModule* self) {
        return (HINSTANCE__*)*(int*)((nint)self + 4);
    }

    /// <summary>
    /// Copy construction: shares the interface pointer held by lp and AddRefs it through the
    /// CComPtrBase constructor, so each copy later releases one reference.
    /// </summary>
    [SpecialName]
    public static ATL.CComPtr* Construct(ATL.CComPtr* self, ATL.CComPtr* lp) {
        Construct((ATL.CComPtrBase*)self, *(int*)lp);
        return self;
    }

    [SpecialName]
    public static ATL.CComQIPtrIUnknown* Construct(ATL.CComQIPtrIUnknown* self, ATL.CComQIPtrIUnknown* lp) {
        // As the CComPtr copy above: the interface at +0 of lp is shared and gains a reference.
        Construct((ATL.CComPtrIUnknown*)self, (IUnknown*)*(int*)lp);
        return self;
    }

    /// <summary>
    /// Releases the held interface through the base destructor.
    /// </summary>
    public static void Destruct(ATL.CComPtrIUnknown* self) {
        Destruct((ATL.CComPtrBaseIUnknown*)self);
    }

    [SpecialName]
    public static ATL.CComBSTR* Construct(ATL.CComBSTR* self, ATL.CComBSTR* src) {
        *(int*)self = (int)Copy(src);

        // Copy gives null for a null source, so a null result means failure only when the source
        // held a string. That case throws E_OUTOFMEMORY (-2147024882).
        if (!IsNull(src) && *(int*)self == 0) {
            AtlThrow(-2147024882);
        }

        return self;
    }

    /// <summary>
    /// Copies the BSTR with its byte length. A null BSTR gives null.
    /// </summary>
    public static ushort* Copy(ATL.CComBSTR* self) {
        // The copy uses the byte length instead of scanning for a terminator, so strings with
        // embedded NULs or an odd number of bytes are copied exactly.
        if (*(int*)self == 0) {
            return null;
        }

        return SysAllocStringByteLen((sbyte*)*(int*)self, SysStringByteLen((ushort*)*(int*)self));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool IsNull(ATL.CComBSTR* self) {
        return *(int*)self == 0;
    }

    /// <summary>
    /// The type at +0 is set to VT_EMPTY (0) first, so VariantCopy finds an empty destination with
    /// nothing to clear before it writes the copy.
    /// </summary>
    [SpecialName]
    public static ATL.CComVariant* Construct(ATL.CComVariant* self, ATL.CComVariant* varSrc) {
        *(short*)self = 0;
        InternalCopy(self, (tagVARIANT*)varSrc);
        return self;
    }

    public static int Copy(ATL.CComVariant* self, tagVARIANT* pSrc) {
        return VariantCopy((tagVARIANT*)self, pSrc);
    }

    public static void InternalCopy(ATL.CComVariant* self, tagVARIANT* pSrc) {
        int hr = Copy(self, pSrc);

        // A failed copy does not throw. The variant becomes VT_ERROR (10) with the failing HRESULT
        // as its error code at +8, so the failure travels inside the value.
        if (hr < 0) {
            *(short*)self = 10;
            *(int*)((nint)self + 8) = hr;
        }
    }

    /// <summary>
    /// Move construction: h gives up its handle and is left at 0, so only one of the two objects
    /// owns it.
    /// </summary>
    [SpecialName]
    public static ATL.CHandle* Construct(ATL.CHandle* self, ATL.CHandle* h) {
        *(int*)self = 0;
        Attach(self, Detach(h));
        return self;
    }

    /// <summary>
    /// Takes the handle without closing any handle held before.
    /// </summary>
    public static void Attach(ATL.CHandle* self, void* h) {
        *(int*)self = (int)h;
    }

    /// <summary>
    /// Returns the handle and clears the slot, handing ownership to the caller.
    /// </summary>
    public static void* Detach(ATL.CHandle* self) {
        void* handle = (void*)*(int*)self;
        *(int*)self = 0;
        return handle;
    }

    /// <summary>
    /// The critical section is at +4 and the class-atom array at +32.
    /// </summary>
    [SpecialName]
    public static ATL._ATL_WIN_MODULE70* Construct(ATL._ATL_WIN_MODULE70* self) {
        Construct((ATL.CComCriticalSection*)((nint)self + 4));
        Construct((ATL.CSimpleArray*)((nint)self + 32));
        return self;
    }

    /// <summary>
    /// Only the atom array is freed here. The critical section is deleted by AtlWinModuleTerm
    /// through Term.
    /// </summary>
    public static void Destruct(ATL._ATL_WIN_MODULE70* self) {
        Destruct((ATL.CSimpleArray*)((nint)self + 32));
    }

    /// <summary>
    /// Move construction for a registry key: key is left at 0 and this object takes over its
    /// handle.
    /// </summary>
    [SpecialName]
    public static ATL.CRegKey* Construct(ATL.CRegKey* self, ATL.CRegKey* key) {
        *(int*)self = 0;
        Attach(self, Detach(key));
        return self;
    }

    public static void Attach(ATL.CRegKey* self, HKEY__* hKey) {
        *(int*)self = (int)hKey;
    }

    /// <summary>
    /// Returns the key handle and clears the slot, so the caller becomes the owner.
    /// </summary>
    public static HKEY__* Detach(ATL.CRegKey* self) {
        HKEY__* handle = (HKEY__*)*(int*)self;
        *(int*)self = 0;
        return handle;
    }

    /// <summary>
    /// Returns S_OK on success or E_INVALIDARG (-2147024809). cbSize at +0 works as the module's
    /// live flag: AtlWinModuleTerm sets it to 0 after tearing down.
    /// </summary>
    public static int AtlWinModuleTerm(ATL._ATL_WIN_MODULE70* pWinModule, HINSTANCE__* hInst) {
        int result;

        // A null module is rejected as E_INVALIDARG.
        if (pWinModule == null) {
            result = -2147024809;
        } else if (*(int*)pWinModule == 0) {
            result = 0;
        } else if (*(int*)pWinModule != 44) {
            result = -2147024809;
        } else {
            // Each element is a 16-bit class atom. Passing it as the class-name pointer is the
            // MAKEINTATOM form, which UnregisterClassA accepts.
            for (int i = 0; i < GetSize((ATL.CSimpleArray*)((nint)pWinModule + 32)); i++) {
                UnregisterClassA((sbyte*)*ElementAt((ATL.CSimpleArray*)((nint)pWinModule + 32), i), hInst);
            }

            // After every class is unregistered, the array is emptied and the lock deleted. The
            // size at +0 then becomes 0, which is what makes a repeated call take the S_OK path
            // above.
            RemoveAll((ATL.CSimpleArray*)((nint)pWinModule + 32));
            Term((ATL.CComCriticalSection*)((nint)pWinModule + 4));
            *(int*)pWinModule = 0;
            result = 0;
        }

        return result;
    }

    /// <summary>
    /// The cached OS test. It is valid only once bit 1 of Win9xChecked has been set.
    /// </summary>
    public static bool IsWin9x;

    /// <summary>
    /// Bit 1 records that IsWin9x has already been computed.
    /// </summary>
    public static int Win9xChecked;

    /// <summary>
    /// Stores the function pointer for the current OS in the thunk. GetVersion's high bit is set on
    /// Win9x. The result is cached through bit 1 of Win9xChecked, so the OS is only checked once.
    /// </summary>
    public static void InitThunk(void** ppThunk, void* pfnWin9x, void* pfnNT) {
        if ((Win9xChecked & 1) == 0) {
            Win9xChecked = Win9xChecked | 1;

            int isWin9x;

            if ((GetVersion() & 0x80000000) == 0) {
                isWin9x = 0;
            } else {
                isWin9x = 1;
            }

            IsWin9x = isWin9x != 0;
        }

        void* function;

        if (IsWin9x) {
            function = pfnWin9x;
        } else {
            function = pfnNT;
        }

        // The chosen pointer is published with an interlocked exchange, so a thread calling
        // through the thunk at the same time sees either the old or the new target.
        InterlockedExchangePointer(ppThunk, function);
    }

    /// <summary>
    /// The sprite interface is kept at +12 of the graphics object.
    /// </summary>
    public static ID3DXSprite* GetSprite(CDirectGraphics* self) {
        return (ID3DXSprite*)*(int*)((nint)self + 12);
    }

    /// <summary>
    /// Constructs the four matrices at +0, +64, +128 and +192. Like every D3DXMATRIX built here,
    /// their values are left unset.
    /// </summary>
    [SpecialName]
    public static FADE_OUT* Construct(FADE_OUT* self) {
        Construct((D3DXMATRIX*)self);
        Construct((D3DXMATRIX*)((nint)self + 64));
        Construct((D3DXMATRIX*)((nint)self + 128));
        Construct((D3DXMATRIX*)((nint)self + 192));
        return self;
    }

    /// <summary>
    /// Zeroes the two 32-bit slots at +256 and +260; a slot that is already 0 stays 0.
    /// </summary>
    public static void Release(FADE_OUT* self) {
        for (int i = 0; i < 2; i++) {
            if (*(int*)((nint)self + 256 + i * 4) != 0) {
                *(int*)((nint)self + 256 + i * 4) = 0;
            }
        }
    }

    /// <summary>
    /// The manager keeps one pointer at +0, which starts as null.
    /// </summary>
    [SpecialName]
    public static ATL._ATL_SAFE_ALLOCA_IMPL.CAtlSafeAllocBufferManager* Construct(ATL._ATL_SAFE_ALLOCA_IMPL.CAtlSafeAllocBufferManager* self) {
        *(int*)self = 0;
        return self;
    }

    /// <summary>
    /// CComPtr from a raw pointer: keeps lp at +0 and AddRefs it when it is not null.
    /// </summary>
    [SpecialName]
    public static ATL.CComPtrBase* Construct(ATL.CComPtrBase* self, int lp) {
        *(int*)self = lp;
        ComAddRef(lp);
        return self;
    }

    [SpecialName]
    public static ATL.CComPtrIUnknown* Construct(ATL.CComPtrIUnknown* self, IUnknown* lp) {
        Construct((ATL.CComPtrBaseIUnknown*)self, lp);
        return self;
    }

    /// <summary>
    /// Releases the interface but leaves the pointer value at +0 in place.
    /// </summary>
    public static void Destruct(ATL.CComPtrBaseIUnknown* self) {
        ComRelease(*(int*)self);
    }

    /// <summary>
    /// The buffer pointer is at +0, and a 128-byte inline buffer starts at +4. The pointer starts
    /// as null.
    /// </summary>
    [SpecialName]
    public static ATL.CTempBuffer* Construct(ATL.CTempBuffer* self) {
        *(int*)self = 0;
        return self;
    }

    public static void Destruct(ATL.CTempBuffer* self) {
        // Frees only when the pointer is not the inline buffer. After construction alone the
        // pointer is null, and free of null does nothing.
        if (*(int*)self != (int)((nint)self + 4)) {
            FreeHeap(self);
        }
    }

    /// <summary>
    /// Gives the current buffer, which is the inline one, a heap block or null.
    /// </summary>
    public static sbyte* ToPointer(ATL.CTempBuffer* self) {
        return (sbyte*)*(int*)self;
    }

    /// <summary>
    /// Returns a buffer of nElements bytes; the heap is used only above 128.
    /// </summary>
    public static sbyte* Allocate(ATL.CTempBuffer* self, uint nElements) {
        return AllocateBytes(self, nElements);
    }

    /// <summary>
    /// Starts with no block, a count of 0 and a capacity of 0.
    /// </summary>
    [SpecialName]
    public static ATL.CSimpleArray* Construct(ATL.CSimpleArray* self) {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
        return self;
    }

    /// <summary>
    /// Destruction is RemoveAll: the block is freed and the counts reset.
    /// </summary>
    public static void Destruct(ATL.CSimpleArray* self) {
        RemoveAll(self);
    }

    /// <summary>
    /// The element count at +4.
    /// </summary>
    public static int GetSize(ATL.CSimpleArray* self) {
        return *(int*)((nint)self + 4);
    }

    /// <summary>
    /// The block is released with free, so it must come from the C heap. The count and capacity
    /// become 0 even when there was no block.
    /// </summary>
    public static void RemoveAll(ATL.CSimpleArray* self) {
        if (*(int*)self != 0) {
            free((void*)*(int*)self);
            *(int*)self = 0;
        }

        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
    }

    /// <summary>
    /// The address of atom i. The array keeps its data pointer at +0, count at +4, capacity at +8.
    /// </summary>
    public static ushort* ElementAt(ATL.CSimpleArray* self, int i) {
        // Elements are 2 bytes each, so element i lies at data + 2i; element 3 is at data + 6. i
        // must be below GetSize.
        return (ushort*)(*(int*)self + i * 2);
    }

    /// <summary>
    /// Points at the inline buffer at +4 before Init runs. Init replaces the pointer with a heap
    /// block only for text that needs more than 128 bytes, and Destruct frees the pointer only when
    /// it differs from +4.
    /// </summary>
    [SpecialName]
    public static ATL.CW2AEX* Construct(ATL.CW2AEX* self, ushort* psz) {
        *(int*)self = (int)((nint)self + 4);
        Init(self, psz, _AtlGetConversionACP());
        return self;
    }

    /// <summary>
    /// Frees only a heap block, leaving the inline buffer alone.
    /// </summary>
    public static void Destruct(ATL.CW2AEX* self) {
        if (*(int*)self != (int)((nint)self + 4)) {
            free((void*)*(int*)self);
        }
    }

    public static sbyte* ToPointer(ATL.CW2AEX* self) {
        return (sbyte*)*(int*)self;
    }

    /// <summary>
    /// Keeps lp at +0 and adds a reference when it is not null.
    /// </summary>
    [SpecialName]
    public static ATL.CComPtrBaseIUnknown* Construct(ATL.CComPtrBaseIUnknown* self, IUnknown* lp) {
        *(int*)self = (int)lp;
        ComAddRef((nint)lp);
        return self;
    }

    /// <summary>
    /// CTempBuffer&lt;char, 128&gt;::Allocate. Up to 128 bytes use the inline buffer at +4, and more go
    /// to the heap through AllocateHeap, which Destruct frees.
    /// </summary>
    public static sbyte* AllocateBytes(ATL.CTempBuffer* self, uint nElements) {
        if (nElements > 128) {
            AllocateHeap(self, nElements);
        } else {
            *(int*)self = (int)((nint)self + 4);
        }

        return (sbyte*)*(int*)self;
    }

    /// <summary>
    /// Frees the block that +0 points at without resetting the pointer.
    /// </summary>
    public static void FreeHeap(ATL.CTempBuffer* self) {
        Free((void*)*(int*)self);
    }

    public static void Init(ATL.CW2AEX* self, ushort* psz, uint nCodePage) {
        // A null source gives a null result pointer rather than an empty string.
        if (psz == null) {
            *(int*)self = 0;
        } else {
            // The length counts the terminating NUL, so the NUL is converted and the result is
            // terminated.
            int length = lstrlenW(psz) + 1;
            // Two output bytes per UTF-16 unit is the most a double-byte code page can need. For
            // "abc" the length is 4 and the byte count 8, which fits the 128-byte inline buffer.
            int byteCount = length * 2;

            // Longer texts get a heap block, and a null block throws E_OUTOFMEMORY. Shorter ones
            // keep the inline buffer set by the constructor.
            if (byteCount > 128) {
                *(int*)self = (int)malloc((uint)byteCount);

                if (*(int*)self == 0) {
                    AtlThrow(-2147024882);
                }
            }

            // A result of 0 bytes means the conversion failed. The failure is thrown as an HRESULT
            // built from GetLastError.
            if (WideCharToMultiByte(nCodePage, 0, psz, length, (sbyte*)*(int*)self, byteCount, null, null) == 0) {
                AtlThrowLastWin32();
            }
        }
    }

    /// <summary>
    /// A node's data follows its 8-byte header.
    /// </summary>
    public static void* GetData(ATL._ATL_SAFE_ALLOCA_IMPL.CAtlSafeAllocBufferManager.CAtlSafeAllocBufferNode* self) {
        return (void*)((nint)self + 8);
    }

    public static void AllocateHeap(ATL.CTempBuffer* self, uint nBytes) {
        sbyte* buffer = (sbyte*)Allocate(nBytes);

        // A failed allocation throws E_OUTOFMEMORY, so AllocateBytes never returns null from the
        // heap path.
        if (buffer == null) {
            AtlThrow(-2147024882);
        }

        *(int*)self = (int)buffer;
    }

    /// <summary>
    /// Leaves the three components unset.
    /// </summary>
    [SpecialName]
    public static D3DXVECTOR3* Construct(D3DXVECTOR3* self) {
        return self;
    }

    /// <summary>
    /// Same as the plain matrix constructor: nothing is written.
    /// </summary>
    [SpecialName]
    public static _D3DXMATRIXA16* Construct(_D3DXMATRIXA16* self) {
        Construct((D3DXMATRIX*)self);
        return self;
    }

    /// <summary>
    /// The block type, file and line are ignored. This frees exactly like the plain delete.
    /// </summary>
    public static void delete(void* _P, int blockType, sbyte* fileName, int line) {
        delete(_P);
    }

    /// <summary>
    /// The device interface is kept at +4 of the graphics object.
    /// </summary>
    public static IDirect3DDevice9* GetDevice(CDirectGraphics* self) {
        return (IDirect3DDevice9*)*(int*)((nint)self + 4);
    }

    /// <summary>
    /// Cheap to call every frame: after the first set-up the flag test is all that runs.
    /// </summary>
    public static void EnsureSetUp(CGameScene* self) {
        if (IsSetUp(self) == 0) {
            SetUp(self);
        }
    }

    /// <summary>
    /// The scene's "set up" flag at +0, which SetUp sets.
    /// </summary>
    public static int IsSetUp(CGameScene* self) {
        return *(int*)self;
    }

    /// <summary>
    /// One latch shared by every caller of CheckLeftButton, whichever scene passes itself.
    /// </summary>
    public static bool LeftButtonHeld;

    /// <summary>
    /// Edge detection for the left mouse button. It returns 1 on the press frame, 2 while the
    /// button is held, and 0 when it is released or up. The static LeftButtonHeld remembers the state from the
    /// previous call.
    /// </summary>
    public static short CheckLeftButton(CGameScene* self) {
        // A bool gives only 0 or 1, so the default branch is never taken.
        byte state = (byte)(LeftButtonHeld ? 1 : 0);
        short result;

        switch (state) {
            case 0:
                // 1 is VK_LBUTTON. The high bit 0x8000 of GetAsyncKeyState means the button is
                // down at the moment of the call.
                if ((GetAsyncKeyState(1) & 0x8000) != 0) {
                    LeftButtonHeld = true;
                    result = 1;
                } else {
                    result = 0;
                }
                break;

            case 1:
                if ((GetAsyncKeyState(1) & 0x8000) == 0) {
                    LeftButtonHeld = false;
                    result = 0;
                } else {
                    result = 2;
                }
                break;

            default:
                result = 0;
                break;
        }

        return result;
    }

    /// <summary>
    /// Computes in double and narrows the result to float.
    /// </summary>
    public static float sqrtf(float _X) {
        return (float)sqrt((double)_X);
    }

    /// <summary>
    /// The integer power is computed exactly by _Pow_int and only then widened to double.
    /// </summary>
    public static double pow(int _X, int _Y) {
        return _Pow_int(_X, _Y);
    }

    public static float sqrt(float _X) {
        return sqrtf(_X);
    }

    [SpecialName]
    public static D3DXVECTOR2* Construct(D3DXVECTOR2* self) {
        return self;
    }

    [SpecialName]
    public static D3DXVECTOR2* Construct(D3DXVECTOR2* self, float x, float y) {
        *(float*)self = x;
        *(float*)((nint)self + 4) = y;
        return self;
    }

    /// <summary>
    /// Writes self - other into result. All components are read before Construct writes, so result
    /// may be the same vector as self or other.
    /// </summary>
    public static D3DXVECTOR3* Subtract(D3DXVECTOR3* self, D3DXVECTOR3* result, D3DXVECTOR3* other) {
        Construct(result, *(float*)self - *(float*)other, *(float*)((nint)self + 4) - *(float*)((nint)other + 4), *(float*)((nint)self + 8) - *(float*)((nint)other + 8));
        return result;
    }

    /// <summary>
    /// The Euclidean length, sqrt(x*x + y*y + z*z); (3,4,0) gives 5.
    /// </summary>
    public static float D3DXVec3Length(D3DXVECTOR3* pV) {
        return sqrtf((*(float*)pV) * (*(float*)pV) + (*(float*)((nint)pV + 4)) * (*(float*)((nint)pV + 4)) + (*(float*)((nint)pV + 8)) * (*(float*)((nint)pV + 8)));
    }

    /// <summary>
    /// A 3D vector at +0 and a 2D vector at +16; neither is initialized.
    /// </summary>
    [SpecialName]
    public static TLVERTEX* Construct(TLVERTEX* self) {
        Construct((D3DXVECTOR3*)self);
        Construct((D3DXVECTOR2*)((nint)self + 16));
        return self;
    }

    public static double GetRatio(LIBRARY2* self, int total, int value) {
        // Scaling by 100 before the integer division keeps two decimals. Total 3 and value 2 give
        // 200 / 3 = 66, then 0.66.
        value *= 100;
        // The division is done on ints, so total must not be 0.
        float ratio = value / total;
        ratio = ratio / 100.0f;

        // A negative total or value gives 1.0 in place of the computed ratio.
        if (total < 0 || value < 0) {
            ratio = 1.0f;
        }

        return ratio;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool CheckCircleToCircle(LIBRARY2* self, float x1, float y1, float r1, float x2, float y2, float r2) {
        int hit;

        // Touching circles count as a hit, since the distance is compared with <=. Centres 5 apart
        // with radii 2 and 3 give a hit.
        if (sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1)) <= (r1 + r2)) {
            hit = 1;
        } else {
            hit = 0;
        }

        return hit != 0;
    }

    /// <summary>
    /// Moves Pos1 towards Pos2 by speed, but never nearer than kyori. A Pos1 that is already nearer
    /// is put back out along the line from Pos2 to exactly kyori. Pos1 on Pos2 is left as it is.
    /// </summary>
    public static void MoveToward(LIBRARY2* self, D3DXVECTOR3* Pos1, float speed, D3DXVECTOR3* Pos2, float kyori) {
        float* offset = stackalloc float[3];
        // offset = Pos1 - Pos2, the vector from Pos2 to Pos1.
        Subtract(Pos1, (D3DXVECTOR3*)offset, Pos2);
        float distance = D3DXVec3Length((D3DXVECTOR3*)offset);

        // Coincident points have no direction to move along, and dividing by the distance below
        // would fail.
        if (distance == 0.0f) {
            return;
        }

        // For Pos1 (10,0,0), Pos2 at the origin, speed 3 and kyori 2, the distance is 10 and the
        // new distance 7. A negative speed moves Pos1 away from Pos2.
        float newDistance = distance - speed;

        if (newDistance < kyori) {
            newDistance = kyori;
        }

        // Scales the offset to the new length; 7 / 10 gives (7,0,0). Multiply can write over its
        // own input because it reads every component first.
        Multiply((D3DXVECTOR3*)offset, (D3DXVECTOR3*)offset, newDistance / distance);
        // Pos1 = Pos2 + offset, which is (7,0,0) in the example.
        Add(Pos2, Pos1, (D3DXVECTOR3*)offset);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool CheckRectToRect(LIBRARY2* self, float x1, float y1, float w1, float h1, float x2, float y2, float w2, float h2) {
        int hit;

        // Each rectangle spans x to x + w and y to y + h. Edges that only touch count as overlap,
        // so (0,0,10,10) and (10,0,5,5) collide.
        if (x1 <= x2 + w2 && x1 + w1 >= x2 && y1 <= y2 + h2 && y1 + h1 >= y2) {
            hit = 1;
        } else {
            hit = 0;
        }

        return hit != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool CheckPointInBox(LIBRARY2* self, float Mouse_x, float Mouse_y, float Box_x, float Box_y, float Box_w, float Box_h) {
        int hit;

        // Inclusive on all four edges: a point exactly on the box's border is inside.
        if (Mouse_x <= Box_x + Box_w && Mouse_x >= Box_x && Mouse_y <= Box_y + Box_h && Mouse_y >= Box_y) {
            hit = 1;
        } else {
            hit = 0;
        }

        return hit != 0;
    }

    public static void ati(LIBRARY2* self, float* x1, float* y1, float* x2, float* y2, float speed, float kyori) {
    }

    public static void KeepDistance(LIBRARY2* self, D3DXVECTOR3* Pos1, D3DXVECTOR3* Pos2, D3DXVECTOR3* speed, float kyori) {
        // With speed 0, Pos1 moves only when it is nearer than kyori. It is then pushed out along
        // the line from Pos2 to exactly kyori.
        MoveToward(self, Pos1, 0.0f, Pos2, kyori);
    }

    public static int _Pow_int(int _X, int _Y) {
        uint exponent;

        // Works on the absolute exponent and inverts the result at the end when _Y is negative.
        if (_Y >= 0) {
            exponent = (uint)_Y;
        } else {
            exponent = (uint)(-_Y);
        }

        int result = 1;

        // Square-and-multiply: each set bit of the exponent multiplies the current square into the
        // result. For 3 and 5 (binary 101): result 3, square 9; the bit is clear and the square
        // becomes 81; result 3 x 81 = 243.
        while (true) {
            if ((exponent & 1) != 0) {
                result = result * _X;
            }

            exponent = exponent >> 1;

            // Breaking before the squaring step skips a last square that no bit would use.
            if (exponent == 0) {
                break;
            }

            _X = _X * _X;
        }

        // 1 / result is an integer division: a result of 1 gives 1, -1 gives -1, and 2 or more in
        // size gives 0.
        if (_Y < 0) {
            return 1 / result;
        }

        return result;
    }

    [SpecialName]
    public static D3DXVECTOR4* Construct(D3DXVECTOR4* self) {
        return self;
    }

    /// <summary>
    /// Constructs the matrix and vector members at their offsets, which leaves their values unset.
    /// It then zeroes the words at +616 and +620 and clears the two 40-byte blocks at +1156 and
    /// +1196.
    /// </summary>
    [SpecialName]
    public static CDirectGraphics* Construct(CDirectGraphics* self) {
        Construct((_D3DXMATRIXA16*)((nint)self + 784));
        Construct((_D3DXMATRIXA16*)((nint)self + 848));
        Construct((D3DXVECTOR4*)((nint)self + 912));
        Construct((D3DXVECTOR4*)((nint)self + 928));
        Construct((D3DXVECTOR4*)((nint)self + 944));
        Construct((_D3DXMATRIXA16*)((nint)self + 1024));
        Construct((_D3DXMATRIXA16*)((nint)self + 1088));
        *(int*)((nint)self + 620) = 0;
        *(int*)((nint)self + 616) = 0;
        memset((void*)((nint)self + 1156), 0, 40);
        memset((void*)((nint)self + 1196), 0, 40);
        return self;
    }

    public static void atx(TAMA* self) {

    }

    public static void atz(TAMA* self) {

    }

    public static void aua(TAMA* self) {

    }

    /// <summary>
    /// Writes self + other into result. The components are read first, so result may alias either
    /// input.
    /// </summary>
    public static D3DXVECTOR3* Add(D3DXVECTOR3* self, D3DXVECTOR3* result, D3DXVECTOR3* other) {
        Construct(result, *(float*)self + *(float*)other, *(float*)((nint)self + 4) + *(float*)((nint)other + 4), *(float*)((nint)self + 8) + *(float*)((nint)other + 8));
        return result;
    }

    /// <summary>
    /// r, g, b and a at +0..+12. ToColorValue depends on this being the same layout as a colour
    /// value.
    /// </summary>
    [SpecialName]
    public static D3DXCOLOR* Construct(D3DXCOLOR* self, float r, float g, float b, float a) {
        *(float*)self = r;
        *(float*)((nint)self + 4) = g;
        *(float*)((nint)self + 8) = b;
        *(float*)((nint)self + 12) = a;
        return self;
    }

    public static void EnsureSetUp(CTitleScene* self) {
        if (IsSetUp(self) == 0) {
            SetUp(self);
        }
    }

    /// <summary>
    /// time has a resolution of seconds, so two seeds taken in the same second give the same random
    /// sequence.
    /// </summary>
    public static void SeedRandom(CTitleScene* self) {
        srand((uint)time(null));
    }

    public static void auh(CTitleScene* self) {

    }

    public static int IsSetUp(CTitleScene* self) {
        return *(int*)self;
    }

    /// <summary>
    /// Marks the scene as set up, which stops EnsureSetUp from calling SetUp again.
    /// </summary>
    public static void SetUp(CTitleScene* self) {
        *(int*)self = 1;
    }

    public static int WaveOpenFile(sbyte* strFileName, HMMIO__** phmmioIn, tWAVEFORMATEX** ppwfxInfo, _MMCKINFO* pckInRIFF) {
        // 0x10000 is MMIO_ALLOCBUF with read access, so the multimedia I/O layer buffers the file
        // itself.
        HMMIO__* handle = mmioOpenA(strFileName, null, 0x10000);

        if (handle == null) {
            // -2147467259 is E_FAIL; nothing has been opened.
            return -2147467259;
        }

        // On success the file is left inside the RIFF chunk just past the format chunk, and the
        // caller owns *ppwfxInfo.
        int hr = ReadMMIO(handle, pckInRIFF, ppwfxInfo);

        if (hr < 0) {
            // On failure the handle is closed here and *phmmioIn is never written.
            mmioClose(handle, 0);
            return hr;
        }

        *(int*)phmmioIn = (int)handle;
        return 0;
    }

    public static int WaveStartDataRead(HMMIO__** phmmioIn, _MMCKINFO* pckIn, _MMCKINFO* pckInRIFF) {
        int hr;

        // +12 of the RIFF chunk info is its data offset. The extra 4 bytes skip the form type, so
        // the search starts at the first subchunk. Origin 0 is SEEK_SET.
        if (-1 == mmioSeek((HMMIO__*)*(int*)phmmioIn, *(int*)((nint)pckInRIFF + 12) + 4, 0)) {
            hr = -2147467259;
        } else {
            *(int*)pckIn = 1635017060;

            // The id written into pckIn just above, 1635017060, is 'data'. Flag 0x10
            // (MMIO_FINDCHUNK) makes mmioDescend search the RIFF chunk's subchunks for it. The
            // file is left at the first sample, and pckIn's size at +4 holds the bytes left to
            // read.
            if (0 != mmioDescend((HMMIO__*)*(int*)phmmioIn, pckIn, pckInRIFF, 0x10)) {
                hr = -2147467259;
            } else {
                hr = 0;
            }
        }
        return hr;
    }

    /// <summary>
    /// Descends into the file's first chunk, which must be 'RIFF' of form 'WAVE', and reads the
    /// 'fmt ' chunk inside it into a WAVEFORMATEX made with new: 18 bytes with cbSize 0 for PCM
    /// (format tag 1), otherwise 18 + cbSize bytes holding the extra bytes that follow. Any failure
    /// gives E_FAIL with *ppwfxInfo null and nothing left allocated.
    /// </summary>
    public static int ReadMMIO(HMMIO__* hmmioIn, _MMCKINFO* pckInRIFF, tWAVEFORMATEX** ppwfxInfo) {
        // 20 bytes hold one MMCKINFO, and 16 bytes a PCMWAVEFORMAT.
        byte* ckIn = stackalloc byte[20];
        byte* pcmWaveFormat = stackalloc byte[16];
        ushort cbExtraBytes = 0;
        *(int*)ppwfxInfo = 0;

        // 1179011410 is 'RIFF', 1163280727 is 'WAVE' and 544501094 is 'fmt '.
        if (mmioDescend(hmmioIn, pckInRIFF, null, 0) != 0 || *(int*)pckInRIFF != 1179011410 || *(int*)((nint)pckInRIFF + 8) != 1163280727) {
            return -2147467259;
        }

        *(int*)ckIn = 544501094;

        // MMIO_FINDCHUNK (0x10) searches the RIFF chunk for 'fmt '. Exactly 16 bytes must be read
        // back.
        if (mmioDescend(hmmioIn, (_MMCKINFO*)ckIn, pckInRIFF, 0x10) != 0 || mmioRead(hmmioIn, (sbyte*)pcmWaveFormat, 16) != 16) {
            return -2147467259;
        }

        // Format tag 1 is PCM, which has no size field in the file. Any other tag is followed by a
        // 2-byte count of extra bytes.
        if (*(ushort*)pcmWaveFormat != 1 && mmioRead(hmmioIn, (sbyte*)&cbExtraBytes, 2) != 2) {
            return -2147467259;
        }

        // 18 bytes is the WAVEFORMATEX size: the 16 PCM bytes plus cbSize. A format with 32 extra
        // bytes gets a 50-byte block.
        byte* format = (byte*)@new((uint)(18 + cbExtraBytes));
        memcpy(format, pcmWaveFormat, 16);
        *(ushort*)(format + 16) = cbExtraBytes;

        // Ascending out of 'fmt ' leaves the file just after that chunk, ready for
        // WaveStartDataRead.
        if ((cbExtraBytes != 0 && mmioRead(hmmioIn, (sbyte*)(format + 18), cbExtraBytes) != cbExtraBytes) || mmioAscend(hmmioIn, (_MMCKINFO*)ckIn, 0) != 0) {
            delete(format);
            return -2147467259;
        }

        *(int*)ppwfxInfo = (int)format;
        return 0;
    }

    /// <summary>
    /// Reads cbRead bytes of the data chunk, but never more than it has left (its cksize at +4),
    /// which is lowered by what was read. E_FAIL on a read error.
    /// </summary>
    public static int WaveReadFile(HMMIO__* hmmioIn, uint cbRead, byte* pbDest, _MMCKINFO* pckIn, uint* cbActualRead) {
        *cbActualRead = 0;

        // With 1000 bytes left and cbRead 4096, only 1000 are read and the count drops to 0. Every
        // later read then returns 0 bytes with S_OK.
        if (cbRead > *(uint*)((nint)pckIn + 4)) {
            cbRead = *(uint*)((nint)pckIn + 4);
        }

        int read = mmioRead(hmmioIn, (sbyte*)pbDest, (int)cbRead);

        // -1 from mmioRead signals a read error; the chunk count is left unchanged.
        if (read == -1) {
            return -2147467259;
        }

        *(uint*)((nint)pckIn + 4) = *(uint*)((nint)pckIn + 4) - (uint)read;
        *cbActualRead = (uint)read;
        return 0;
    }

    /// <summary>
    /// +0 is the format block, +4 the mmio handle, +8 the data chunk info and +28 the RIFF chunk
    /// info. Only the format pointer is cleared here.
    /// </summary>
    [SpecialName]
    public static CWaveSoundRead* Construct(CWaveSoundRead* self) {
        *(int*)self = 0;
        return self;
    }

    /// <summary>
    /// Closes the file, then frees the format block and clears its pointer.
    /// </summary>
    public static void Destruct(CWaveSoundRead* self) {
        Close(self);

        if (*(int*)self != 0) {
            delete((void*)*(int*)self);
            *(int*)self = 0;
        }
    }

    public static int Open(CWaveSoundRead* self, sbyte* strFilename) {
        // A format block from an earlier Open is freed first.
        if (*(int*)self != 0) {
            delete((void*)*(int*)self);
            *(int*)self = 0;
        }

        // The format pointer at +0 serves directly as the tWAVEFORMATEX** out parameter.
        int hr = WaveOpenFile(strFilename, (HMMIO__**)((nint)self + 4), (tWAVEFORMATEX**)self, (_MMCKINFO*)((nint)self + 28));

        if (hr < 0) {
            return hr;
        }

        // Reset positions the file at the start of the data chunk, so Read can follow at once.
        hr = Reset(self);
        return hr;
    }

    /// <summary>
    /// Can be called again to rewind to the first sample. It refills the data chunk info at +8,
    /// which restores its byte count.
    /// </summary>
    public static int Reset(CWaveSoundRead* self) {
        return WaveStartDataRead((HMMIO__**)((nint)self + 4), (_MMCKINFO*)((nint)self + 8), (_MMCKINFO*)((nint)self + 28));
    }

    /// <summary>
    /// Reads at most nSizeToRead bytes from the data chunk positioned by Reset. The number actually
    /// read is returned through pnSizeRead.
    /// </summary>
    public static int Read(CWaveSoundRead* self, uint nSizeToRead, byte* pbData, uint* pnSizeRead) {
        return WaveReadFile((HMMIO__*)*(int*)((nint)self + 4), nSizeToRead, pbData, (_MMCKINFO*)((nint)self + 8), pnSizeRead);
    }

    /// <summary>
    /// Closes the handle at +4 and returns S_OK.
    /// </summary>
    public static int Close(CWaveSoundRead* self) {
        mmioClose((HMMIO__*)*(int*)((nint)self + 4), 0);
        return 0;
    }

    /// <summary>
    /// A straight 64-byte copy of the 16 floats.
    /// </summary>
    public static _D3DXMATRIXA16* Assign(_D3DXMATRIXA16* self, D3DXMATRIX* matrix) {
        memcpy(self, matrix, 64);
        return self;
    }

    public static void RotateZ(CMatrix* self, float Ang) {
        // Ang is in degrees, and 0.017453292 is pi / 180, so 90 becomes about 1.5708 radians. The
        // rotation is built in the scratch matrix at +16 and multiplied in front of the matrix at
        // +80 (+80 = rotation x +80), so it applies before the transform already held there.
        D3DXMatrixRotationZ((D3DXMATRIX*)((nint)self + 16), Ang * 0.017453292f);
        D3DXMatrixMultiply((D3DXMATRIX*)((nint)self + 80), (D3DXMATRIX*)((nint)self + 16), (D3DXMATRIX*)((nint)self + 80));
    }

    /// <summary>
    /// Copies the upper-left 3x3 of lpCamMat into the matrix at +80, whose rows start at +80, +96
    /// and +112. The fourth column and the translation row at +128 are left unchanged.
    /// </summary>
    public static void CopyRotation(CMatrix* self, _D3DXMATRIXA16* lpCamMat) {
        *(float*)((nint)self + 80) = *(float*)lpCamMat;
        *(float*)((nint)self + 84) = *(float*)((nint)lpCamMat + 4);
        *(float*)((nint)self + 88) = *(float*)((nint)lpCamMat + 8);
        *(float*)((nint)self + 96) = *(float*)((nint)lpCamMat + 16);
        *(float*)((nint)self + 100) = *(float*)((nint)lpCamMat + 20);
        *(float*)((nint)self + 104) = *(float*)((nint)lpCamMat + 24);
        *(float*)((nint)self + 112) = *(float*)((nint)lpCamMat + 32);
        *(float*)((nint)self + 116) = *(float*)((nint)lpCamMat + 36);
        *(float*)((nint)self + 120) = *(float*)((nint)lpCamMat + 40);
    }

    /// <summary>
    /// Writes four 24-byte vertices from +220: position x, y, z at +0..+8, colour at +12, and
    /// texture u, v at +16 and +20. The order is bottom-left, top-left, bottom-right, top-right
    /// around the origin in the z = 0 plane, with v = 1 at the bottom and 0 at the top. Size 2 puts
    /// the corners at plus or minus 1.
    /// </summary>
    public static void SetVertices(CBillBoard* self, float Size, uint Color) {
        *(float*)((nint)self + 220) = -Size / 2.0f;
        *(float*)((nint)self + 224) = -Size / 2.0f;
        *(float*)((nint)self + 228) = 0.0f;
        *(float*)((nint)self + 244) = -Size / 2.0f;
        *(float*)((nint)self + 248) = Size / 2.0f;
        *(float*)((nint)self + 252) = 0.0f;
        *(float*)((nint)self + 268) = Size / 2.0f;
        *(float*)((nint)self + 272) = -Size / 2.0f;
        *(float*)((nint)self + 276) = 0.0f;
        *(float*)((nint)self + 292) = Size / 2.0f;
        *(float*)((nint)self + 296) = Size / 2.0f;
        *(float*)((nint)self + 300) = 0.0f;
        *(uint*)((nint)self + 304) = Color;
        *(uint*)((nint)self + 280) = Color;
        *(uint*)((nint)self + 256) = Color;
        *(uint*)((nint)self + 232) = Color;
        *(float*)((nint)self + 236) = 0.0f;
        *(float*)((nint)self + 240) = 1.0f;
        *(float*)((nint)self + 260) = 0.0f;
        *(float*)((nint)self + 264) = 0.0f;
        *(float*)((nint)self + 284) = 1.0f;
        *(float*)((nint)self + 288) = 1.0f;
        *(float*)((nint)self + 308) = 1.0f;
        *(float*)((nint)self + 312) = 0.0f;
    }

    /// <summary>
    /// As the square form, but with separate extents: xSize 4 and ySize 2 give x at plus or minus 2
    /// and y at plus or minus 1.
    /// </summary>
    public static void SetVertices(CBillBoard* self, float xSize, float ySize, uint Color) {
        *(float*)((nint)self + 220) = -xSize / 2.0f;
        *(float*)((nint)self + 224) = -ySize / 2.0f;
        *(float*)((nint)self + 228) = 0.0f;
        *(float*)((nint)self + 244) = -xSize / 2.0f;
        *(float*)((nint)self + 248) = ySize / 2.0f;
        *(float*)((nint)self + 252) = 0.0f;
        *(float*)((nint)self + 268) = xSize / 2.0f;
        *(float*)((nint)self + 272) = -ySize / 2.0f;
        *(float*)((nint)self + 276) = 0.0f;
        *(float*)((nint)self + 292) = xSize / 2.0f;
        *(float*)((nint)self + 296) = ySize / 2.0f;
        *(float*)((nint)self + 300) = 0.0f;
        *(uint*)((nint)self + 304) = Color;
        *(uint*)((nint)self + 280) = Color;
        *(uint*)((nint)self + 256) = Color;
        *(uint*)((nint)self + 232) = Color;
        *(float*)((nint)self + 236) = 0.0f;
        *(float*)((nint)self + 240) = 1.0f;
        *(float*)((nint)self + 260) = 0.0f;
        *(float*)((nint)self + 264) = 0.0f;
        *(float*)((nint)self + 284) = 1.0f;
        *(float*)((nint)self + 288) = 1.0f;
        *(float*)((nint)self + 308) = 1.0f;
        *(float*)((nint)self + 312) = 0.0f;
    }

    /// <summary>
    /// Sets each edge on its own distance from the origin: left at -L_Size, right at R_Size, bottom
    /// at -B_Size and top at T_Size, so the quad can sit off-centre.
    /// </summary>
    public static void SetVertices(CBillBoard* self, float L_Size, float R_Size, float T_Size, float B_Size, uint Color) {
        *(float*)((nint)self + 220) = -L_Size;
        *(float*)((nint)self + 224) = -B_Size;
        *(float*)((nint)self + 228) = 0.0f;
        *(float*)((nint)self + 244) = -L_Size;
        *(float*)((nint)self + 248) = T_Size;
        *(float*)((nint)self + 252) = 0.0f;
        *(float*)((nint)self + 268) = R_Size;
        *(float*)((nint)self + 272) = -B_Size;
        *(float*)((nint)self + 276) = 0.0f;
        *(float*)((nint)self + 292) = R_Size;
        *(float*)((nint)self + 296) = T_Size;
        *(float*)((nint)self + 300) = 0.0f;
        *(uint*)((nint)self + 304) = Color;
        *(uint*)((nint)self + 280) = Color;
        *(uint*)((nint)self + 256) = Color;
        *(uint*)((nint)self + 232) = Color;
        *(float*)((nint)self + 236) = 0.0f;
        *(float*)((nint)self + 240) = 1.0f;
        *(float*)((nint)self + 260) = 0.0f;
        *(float*)((nint)self + 264) = 0.0f;
        *(float*)((nint)self + 284) = 1.0f;
        *(float*)((nint)self + 288) = 1.0f;
        *(float*)((nint)self + 308) = 1.0f;
        *(float*)((nint)self + 312) = 0.0f;
    }

    /// <summary>
    /// A 64-byte copy from the plain matrix structure.
    /// </summary>
    [SpecialName]
    public static D3DXMATRIX* Construct(D3DXMATRIX* self, _D3DMATRIX* matrix) {
        memcpy(self, matrix, 64);
        return self;
    }

    /// <summary>
    /// Delegates to the plain matrix copy constructor.
    /// </summary>
    [SpecialName]
    public static _D3DXMATRIXA16* Construct(_D3DXMATRIXA16* self, _D3DMATRIX* matrix) {
        Construct((D3DXMATRIX*)self, matrix);
        return self;
    }

    /// <summary>
    /// The two types share the same four-float layout, so only the pointer type changes.
    /// </summary>
    public static _D3DCOLORVALUE* ToColorValue(D3DXCOLOR* self) {
        return (_D3DCOLORVALUE*)self;
    }

    /// <summary>
    /// Supplies the two matrices kept at +1088 and +1024 of the graphics object, in that order, and
    /// calls the full form.
    /// </summary>
    public static void WorldToScreen(CDirectGraphics* self, D3DXVECTOR3* lpvOut, int Wnd_W, int Wnd_H, _D3DXMATRIXA16* lpMat) {
        WorldToScreen(self, lpvOut, Wnd_W, Wnd_H, lpMat, (_D3DXMATRIXA16*)((nint)self + 1088), (_D3DXMATRIXA16*)((nint)self + 1024));
    }

    /// <summary>
    /// GENERIC_READ (2147483648), FILE_SHARE_READ (1), OPEN_EXISTING (3) and FILE_ATTRIBUTE_NORMAL
    /// (128): the file must already exist, and other readers may open it meanwhile.
    /// </summary>
    public static int OpenRead(CFile* self, sbyte* lpName) {
        *(int*)self = (int)CreateFileA(lpName, 2147483648, 1, null, 3, 128, null);

        int result;

        // INVALID_HANDLE_VALUE (-1) means failure, which returns 0; success returns 1. The handle
        // is kept at +0 in both cases.
        if (*(int*)self == -1) {
            result = 0;
        } else {
            result = 1;
        }

        return result;
    }

    /// <summary>
    /// GENERIC_WRITE, no sharing and CREATE_ALWAYS (2), which creates the file or truncates one
    /// that exists.
    /// </summary>
    public static int OpenWrite(CFile* self, sbyte* lpName) {
        *(int*)self = (int)CreateFileA(lpName, 1073741824, 0, null, 2, 128, null);

        int result;

        if (*(int*)self == -1) {
            result = 0;
        } else {
            result = 1;
        }

        return result;
    }

    /// <summary>
    /// Closes the handle, zeroes +0 and returns CloseHandle's result.
    /// </summary>
    public static int Close(CFile* self) {
        int result = CloseHandle((void*)*(int*)self);
        *(int*)self = 0;
        return result;
    }

    [SpecialName]
    public static D3DXQUATERNION* Construct(D3DXQUATERNION* self) {
        return self;
    }

    /// <summary>
    /// x, y, z and w at +0..+12.
    /// </summary>
    [SpecialName]
    public static D3DXQUATERNION* Construct(D3DXQUATERNION* self, float x, float y, float z, float w) {
        *(float*)self = x;
        *(float*)((nint)self + 4) = y;
        *(float*)((nint)self + 8) = z;
        *(float*)((nint)self + 12) = w;
        return self;
    }

    /// <summary>
    /// Writes self + other into result, component by component, all four included.
    /// </summary>
    public static D3DXQUATERNION* Add(D3DXQUATERNION* self, D3DXQUATERNION* result, D3DXQUATERNION* other) {
        Construct(result, *(float*)self + *(float*)other, *(float*)((nint)self + 4) + *(float*)((nint)other + 4), *(float*)((nint)self + 8) + *(float*)((nint)other + 8), *(float*)((nint)self + 12) + *(float*)((nint)other + 12));
        return result;
    }

    /// <summary>
    /// pOut = V1 + s (V2 - V1) per component. s = 0 gives V1 and s = 1 gives V2; s = 0.25 from
    /// (0,0,0) to (4,8,0) gives (1,2,0). Each component reads its inputs before it is written, so
    /// pOut may alias V1 or V2.
    /// </summary>
    public static D3DXVECTOR3* D3DXVec3Lerp(D3DXVECTOR3* pOut, D3DXVECTOR3* pV1, D3DXVECTOR3* pV2, float s) {
        *(float*)pOut = *(float*)pV1 + s * ((*(float*)pV2) - (*(float*)pV1));
        *(float*)((nint)pOut + 4) = *(float*)((nint)pV1 + 4) + s * ((*(float*)((nint)pV2 + 4)) - (*(float*)((nint)pV1 + 4)));
        *(float*)((nint)pOut + 8) = *(float*)((nint)pV1 + 8) + s * ((*(float*)((nint)pV2 + 8)) - (*(float*)((nint)pV1 + 8)));
        return pOut;
    }

    /// <summary>
    /// (0,0,0,1), the quaternion of no rotation.
    /// </summary>
    public static D3DXQUATERNION* D3DXQuaternionIdentity(D3DXQUATERNION* pOut) {
        *(float*)((nint)pOut + 8) = 0.0f;
        *(float*)((nint)pOut + 4) = 0.0f;
        *(float*)pOut = 0.0f;
        *(float*)((nint)pOut + 12) = 1.0f;
        return pOut;
    }

    /// <summary>
    /// A closed file is 0 at +0; OpenRead and OpenWrite replace it.
    /// </summary>
    [SpecialName]
    public static CFile* Construct(CFile* self) {
        *(int*)self = 0;
        return self;
    }

    /// <summary>
    /// The effect interface is kept at +728.
    /// </summary>
    public static ID3DXEffect* GetEffect(CDirectGraphics* self) {
        return (ID3DXEffect*)*(int*)((nint)self + 728);
    }

    /// <summary>
    /// Returns the frame count kept at +772.
    /// </summary>
    public static uint GetFps(CDirectGraphics* self) {
        return *(uint*)((nint)self + 772);
    }

    /// <summary>
    /// Zeroes all seven 4-byte fields of the 28-byte record.
    /// </summary>
    [SpecialName]
    public static TrackData* Construct(TrackData* self) {
        *(int*)((nint)self + 20) = 0;
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        *(float*)((nint)self + 8) = 0.0f;
        *(float*)((nint)self + 12) = 0.0f;
        *(float*)((nint)self + 16) = 0.0f;
        *(int*)((nint)self + 24) = 0;
        return self;
    }

    public static void SetTrackEnable(CHierarchyObject* self, uint TrackNo, int NewEnable) {
        // Tracks are 28-byte records starting at +228 of the object, with the enable flag at +24
        // of a record, so track 2 writes +308. TrackNo must lie within the tracks the object
        // holds.
        int trackOffset = (int)(TrackNo * 28);
        *(int*)((nint)self + 228 + trackOffset + 24) = NewEnable;
    }

    public static void SetTrackPosition(CHierarchyObject* self, uint TrackNo, float NewPosition) {
        // The position is at +16 of the track record; track 1 writes +272.
        int trackOffset = (int)(TrackNo * 28);
        *(float*)((nint)self + 228 + trackOffset + 16) = NewPosition;
    }

    public static void axa(CHierarchyObject* self) {

    }

    /// <summary>
    /// Starts DrawTree at the root node kept at +216, with the matrix at +80 as the parent
    /// transform.
    /// </summary>
    public static void Draw(CHierarchyObject* self) {
        DrawTree(self, (CTreeNode*)*(int*)((nint)self + 216), (_D3DXMATRIXA16*)((nint)self + 80));
    }

    /// <summary>
    /// Frees the whole node tree from the root at +216.
    /// </summary>
    public static void Release(CHierarchyObject* self) {
        ReleaseFrom(self, (CTreeNode*)*(int*)((nint)self + 216));
    }

    /// <summary>
    /// Frees a subtree: the children first, then the node's keys and animation tables (their
    /// number at +504), then the node.
    /// </summary>
    public static void ReleaseFrom(CHierarchyObject* self, CTreeNode* lpNode) {
        // Children are freed first, so no node is freed while its child pointers are still needed.
        // The ten child slots at +0..+36 may have gaps, so each one is tested.
        for (int i = 0; i < 10; i++) {
            if (*(int*)((nint)lpNode + i * 4) != 0) {
                ReleaseFrom(self, (CTreeNode*)*(int*)((nint)lpNode + i * 4));
            }
        }

        // Each 8-byte table entry keeps its key array at +4.
        for (int i = 0; i < *(int*)((nint)lpNode + 504); i++) {
            DeleteArray((void*)*(int*)(*(int*)((nint)lpNode + 500) + i * 8 + 4));
        }

        DeleteArray((void*)*(int*)((nint)lpNode + 500));
        delete(lpNode);
    }

    public static void ClearKeys(CHierarchyObject* self) {
        ClearKeysFrom(self, (CTreeNode*)*(int*)((nint)self + 216));
    }

    /// <summary>
    /// Frees the keys of every animation of a node and its children, leaving each table with a
    /// count of 0. The nodes are kept.
    /// </summary>
    public static void ClearKeysFrom(CHierarchyObject* self, CTreeNode* lpNode) {
        for (int i = 0; i < *(int*)((nint)lpNode + 504); i++) {
            // Entry i of the node's tables is 8 bytes long: +0 holds the count and +4 the keys.
            int table = *(int*)((nint)lpNode + 500) + i * 8;
            DeleteArray((void*)*(int*)(table + 4));
            *(int*)(table + 4) = 0;
            *(int*)table = 0;
        }

        for (int i = 0; i < 10; i++) {
            if (*(int*)((nint)lpNode + i * 4) != 0) {
                ClearKeysFrom(self, (CTreeNode*)*(int*)((nint)lpNode + i * 4));
            }
        }
    }

    public static void CreateKeys(CHierarchyObject* self, int AnimeIndex, int Cnt) {
        CreateKeysFrom(self, (CTreeNode*)*(int*)((nint)self + 216), AnimeIndex, Cnt);
    }

    /// <summary>
    /// Pre-order: the node comes first, then each child in slot order. AnimeIndex must lie below
    /// every node's animation count at +504.
    /// </summary>
    public static void CreateKeysFrom(CHierarchyObject* self, CTreeNode* lpNode, int AnimeIndex, int Cnt) {
        CreateKeys(lpNode, AnimeIndex, Cnt);

        for (int i = 0; i < 10; i++) {
            if (*(int*)((nint)lpNode + i * 4) != 0) {
                CreateKeysFrom(self, (CTreeNode*)*(int*)((nint)lpNode + i * 4), AnimeIndex, Cnt);
            }
        }
    }

    public static void ResizeKeys(CHierarchyObject* self, int AnimeIndex, int Cnt) {
        ResizeKeysFrom(self, (CTreeNode*)*(int*)((nint)self + 216), AnimeIndex, Cnt);
    }

    /// <summary>
    /// Same walk as CreateKeysFrom, so every node ends up with Cnt keys for animation AnimeIndex.
    /// </summary>
    public static void ResizeKeysFrom(CHierarchyObject* self, CTreeNode* lpNode, int AnimeIndex, int Cnt) {
        ResizeKeys(lpNode, AnimeIndex, Cnt);

        for (int i = 0; i < 10; i++) {
            if (*(int*)((nint)lpNode + i * 4) != 0) {
                ResizeKeysFrom(self, (CTreeNode*)*(int*)((nint)lpNode + i * 4), AnimeIndex, Cnt);
            }
        }
    }

    public static void InsertKey(CHierarchyObject* self, int AnimeIndex, int Index) {
        InsertKeyFrom(self, (CTreeNode*)*(int*)((nint)self + 216), AnimeIndex, Index);
    }

    public static void InsertKeyFrom(CHierarchyObject* self, CTreeNode* lpNode, int AnimeIndex, int Index) {
        // The same key position is inserted in animation AnimeIndex of every node, which keeps all
        // the nodes' key counts in step.
        int tableOffset = AnimeIndex * 8;
        int tableBase = *(int*)((nint)lpNode + 500);
        InsertKey((TrackData*)(tableBase + tableOffset), Index);

        for (int i = 0; i < 10; i++) {
            if (*(int*)((nint)lpNode + i * 4) != 0) {
                InsertKeyFrom(self, (CTreeNode*)*(int*)((nint)lpNode + i * 4), AnimeIndex, Index);
            }
        }
    }

    public static void DeleteKey(CHierarchyObject* self, int AnimeIndex, int Index) {
        DeleteKeyFrom(self, (CTreeNode*)*(int*)((nint)self + 216), AnimeIndex, Index);
    }

    public static void DeleteKeyFrom(CHierarchyObject* self, CTreeNode* lpNode, int AnimeIndex, int Index) {
        // Deletes the same key position in every node, keeping the counts in step as InsertKeyFrom
        // does.
        int tableOffset = AnimeIndex * 8;
        int tableBase = *(int*)((nint)lpNode + 500);
        DeleteKey((TrackData*)(tableBase + tableOffset), Index);

        for (int i = 0; i < 10; i++) {
            if (*(int*)((nint)lpNode + i * 4) != 0) {
                DeleteKeyFrom(self, (CTreeNode*)*(int*)((nint)lpNode + i * 4), AnimeIndex, Index);
            }
        }
    }

    /// <summary>
    /// Adds the subtree's node count to *Cnt, which the caller sets to 0 first. A root with two
    /// leaf children adds 3.
    /// </summary>
    public static void CountNodes(CTreeNode* lpNode, int* Cnt) {
        *Cnt = *Cnt + 1;

        for (int i = 0; i < 10; i++) {
            if (*(int*)((nint)lpNode + i * 4) != 0) {
                CountNodes((CTreeNode*)*(int*)((nint)lpNode + i * 4), Cnt);
            }
        }
    }

    /// <summary>
    /// Bit 1 of flags also frees the object's memory. Without that bit only the destructor runs.
    /// self is returned either way.
    /// </summary>
    public static void* DeletingDestruct(CXFile* self, uint flags) {
        Destruct(self);

        if ((flags & 1) != 0) {
            delete(self);
        }

        return self;
    }

    public static CTreeNode* FindNode(CHierarchyObject* self, sbyte* FileName) {
        return FindNodeFrom(self, (CTreeNode*)*(int*)((nint)self + 216), FileName);
    }

    /// <summary>
    /// The first node in pre-order whose file name at +52 equals FileName, ignoring case, or null.
    /// </summary>
    public static CTreeNode* FindNodeFrom(CHierarchyObject* self, CTreeNode* lpNode, sbyte* FileName) {
        // lstrcmpiA compares without regard to case, so "Arm.x" matches "ARM.X".
        if (lstrcmpiA((sbyte*)((nint)lpNode + 52), FileName) == 0) {
            return lpNode;
        }

        for (int i = 0; i < 10; i++) {
            if (*(int*)((nint)lpNode + i * 4) != 0) {
                CTreeNode* node = FindNodeFrom(self, (CTreeNode*)*(int*)((nint)lpNode + i * 4), FileName);

                if (node != null) {
                    return node;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Writes the nodes in pre-order. The array must have room for the whole tree, which CountNodes can
    /// count beforehand.
    /// </summary>
    public static void ListNodes(CHierarchyObject* self, CTreeNode* lpNode, CTreeNode** lpTN_array, int* nC) {
        *(int*)((nint)lpTN_array + *nC * 4) = (int)lpNode;
        *nC = *nC + 1;

        for (int i = 0; i < 10; i++) {
            if (*(int*)((nint)lpNode + i * 4) != 0) {
                ListNodes(self, (CTreeNode*)*(int*)((nint)lpNode + i * 4), lpTN_array, nC);
            }
        }
    }

    public static int AtlIsValidString(sbyte* psz, uint nMaxLength) {
        bool isValid;

        if (psz == null) {
            isValid = false;
        } else {
            // IsBadStringPtrA returns 0 when the string can be read up to its NUL or nMaxLength
            // bytes, whichever comes first.
            isValid = IsBadStringPtrA(psz, nMaxLength) == 0;
        }

        return isValid ? 1 : 0;
    }

    /// <summary>
    /// The characters follow the 16-byte header: +0 manager, +4 length, +8 allocated length, +12
    /// reference count.
    /// </summary>
    public static void* GetChars(ATL.CStringData* self) {
        return (void*)((nint)self + 16);
    }

    /// <summary>
    /// A negative reference count marks locked data.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool IsLocked(ATL.CStringData* self) {
        return *(int*)((nint)self + 12) < 0;
    }

    /// <summary>
    /// More than one reference means the data is shared and must be copied before it is written.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool IsShared(ATL.CStringData* self) {
        return *(int*)((nint)self + 12) > 1;
    }

    /// <summary>
    /// Releases one reference, and frees the block when the count falls to 0 or below. The nil
    /// string is never freed, since every string that holds it added a reference when constructed.
    /// </summary>
    public static void Release(ATL.CStringData* self) {
        if (InterlockedDecrement((int*)((nint)self + 12)) <= 0) {
            free(self);
        }
    }

    /// <summary>
    /// Keeps the window's input context at +0. Release later hands it back together with the window
    /// kept at +4.
    /// </summary>
    public static void Init(CIme* self, HWND__* hWnd) {
        *(int*)self = (int)ImmGetContext(hWnd);
    }

    /// <summary>
    /// Replaces any font created earlier, then creates the font and selects it into the DC stored
    /// at +8. The previous font is kept at +16 so that DeleteFont can put it back before deleting this
    /// one. SetDC must be called first to supply that DC.
    /// </summary>
    public static int CreateFont(CIme* self, int Size, sbyte* FontName) {
        DeleteFont(self);
        // Weight 0x190 (400, FW_NORMAL), charset 0x80 (128, SHIFTJIS_CHARSET), quality 2
        // (PROOF_QUALITY) and pitch 1 (FIXED_PITCH). Width 0 lets GDI choose a width that matches
        // Size.
        void* font = CreateFontA(Size, 0, 0, 0, 0x190, 0, 0, 0, 0x80, 0, 0, 0x2, 0x1, FontName);
        *(int*)((nint)self + 12) = (int)font;
        // SelectObject returns the font that was selected before, which DeleteFont later puts
        // back.
        void* oldFont = SelectObject((HDC__*)*(int*)((nint)self + 8), font);
        *(int*)((nint)self + 16) = (int)oldFont;
        return 1;
    }

    public static void SetDC(CIme* self, HDC__* hdcFont) {
        *(int*)((nint)self + 8) = (int)hdcFont;
    }

    public static void DeleteFont(CIme* self) {
        // Only acts when a font exists. The DC's earlier font is selected back first, so the font
        // being deleted is no longer selected.
        if (*(int*)((nint)self + 12) != 0) {
            SelectObject((HDC__*)*(int*)((nint)self + 8), (void*)*(int*)((nint)self + 16));
            DeleteObject((void*)*(int*)((nint)self + 12));
            *(int*)((nint)self + 16) = 0;
            *(int*)((nint)self + 12) = 0;
        }
    }

    /// <summary>
    /// Hands the input context at +0 back to the window at +4.
    /// </summary>
    public static void Release(CIme* self) {
        ImmReleaseContext((HWND__*)*(int*)((nint)self + 4), (HIMC__*)*(int*)self);
    }

    /// <summary>
    /// Counts characters, not bytes, of the Shift_JIS text at +20. A two-byte pair counts once.
    /// </summary>
    public static int GetCharCount(CIme* self) {
        int count = 0;
        int index = 0;
        // GetBuffer with 0 copies the text first if it is shared, so this pointer refers to this
        // object's own data.
        sbyte* text = GetBuffer((ATL.CSimpleStringT*)((nint)self + 20), 0);
        int length = GetLength((ATL.CSimpleStringT*)((nint)self + 20));

        while (length > index) {
            int isLeadByte;
            byte value = (byte)text[index];

            // Bytes 129-159 and 224-252 (0x81-0x9F, 0xE0-0xFC) start a two-byte Shift_JIS
            // character, and every other byte stands alone. For 'a', 0x82 0xA0, 'b' the byte
            // length is 4 and the count 3.
            if ((value >= 129 && value <= 159) || (value >= 224 && value <= 252)) {
                isLeadByte = 1;
            } else {
                isLeadByte = 0;
            }

            if (isLeadByte == 0) {
                index = index + 1;
            } else {
                index = index + 2;
            }

            count = count + 1;
        }

        return count;
    }

    /// <summary>
    /// The length of the text in bytes.
    /// </summary>
    public static int GetLength(CIme* self) {
        return GetLength((ATL.CSimpleStringT*)((nint)self + 20));
    }

    public static int ByteToCharIndex(CIme* self, int Byte) {
        int count = 0;
        int index = 0;
        sbyte* text = GetBuffer((ATL.CSimpleStringT*)((nint)self + 20), 0);

        // A Byte that lands on the second byte of a pair is moved back to the pair's start, so
        // that character is not counted. In 'a', 0x82 0xA0, 'b', Byte 2 becomes 1 and gives 1,
        // while Byte 3 gives 2.
        if (Byte > 0) {
            int isLeadByte;
            byte previous = (byte)text[Byte - 1];

            if ((previous >= 129 && previous <= 159) || (previous >= 224 && previous <= 252)) {
                isLeadByte = 1;
            } else {
                isLeadByte = 0;
            }

            if (isLeadByte == 1) {
                Byte = Byte - 1;
            }
        }

        while (index < Byte) {
            // Stops at the terminating NUL, so a Byte past the end gives the full character count.
            if (text[index] == 0) {
                break;
            }

            int isLeadByte;
            byte value = (byte)text[index];

            if ((value >= 129 && value <= 159) || (value >= 224 && value <= 252)) {
                isLeadByte = 1;
            } else {
                isLeadByte = 0;
            }

            if (isLeadByte == 0) {
                index = index + 1;
            } else {
                index = index + 2;
            }

            count = count + 1;
        }

        return count;
    }

    /// <summary>
    /// Converts a character index into a byte offset. This is the inverse of ByteToCharIndex. If the text ends
    /// before MojiIndex characters, the result is the byte length of the text.
    /// </summary>
    public static int CharToByteIndex(CIme* self, int MojiIndex) {
        int index = 0;
        int count = 0;
        sbyte* text = GetBuffer((ATL.CSimpleStringT*)((nint)self + 20), 0);

        // Steps through whole characters until MojiIndex have been passed. For 'a', 0x82 0xA0,
        // 'b', MojiIndex 2 gives byte 3.
        while (MojiIndex != count) {
            if (text[index] == 0) {
                break;
            }

            int isLeadByte;
            byte value = (byte)text[index];

            if ((value >= 129 && value <= 159) || (value >= 224 && value <= 252)) {
                isLeadByte = 1;
            } else {
                isLeadByte = 0;
            }

            if (isLeadByte == 0) {
                index = index + 1;
            } else {
                index = index + 2;
            }

            count = count + 1;
        }

        return index;
    }

    /// <summary>
    /// The cursor is a byte offset into the text, kept at +24.
    /// </summary>
    public static int GetCursor(CIme* self) {
        return *(int*)((nint)self + 24);
    }

    /// <summary>
    /// Converts the byte cursor into a character index.
    /// </summary>
    public static int GetCursorCharIndex(CIme* self) {
        return ByteToCharIndex(self, *(int*)((nint)self + 24));
    }

    /// <summary>
    /// GCS_CURSORPOS (128) with no buffer returns the cursor position within the composition
    /// string.
    /// </summary>
    public static int GetCompositionCursor(CIme* self) {
        return ImmGetCompositionStringA((HIMC__*)*(int*)self, 128, null, 0);
    }

    public static void InputKey(CIme* self, int KeyCode) {
        sbyte* text;
        byte value;
        int isLeadByte;

        switch (KeyCode) {
            // VK_END moves the cursor to the end of the text.
            case 35:
                *(int*)((nint)self + 24) = GetLength((ATL.CSimpleStringT*)((nint)self + 20));
                break;

            // VK_HOME moves the cursor to the start of the text.
            case 36:
                *(int*)((nint)self + 24) = 0;
                break;

            // VK_LEFT: the byte two before the cursor decides the step. If it is a lead byte, the
            // previous character is a pair and the cursor moves 2, otherwise 1. For 'a', 0x82 0xA0
            // with the cursor at 3, byte 1 is 0x82, so the cursor moves to 1.
            case 37:
                text = GetBuffer((ATL.CSimpleStringT*)((nint)self + 20), 0);
                int checkIndex = *(int*)((nint)self + 24) - 2;

                if (checkIndex < 0) {
                    checkIndex = 0;
                }

                value = (byte)text[checkIndex];

                if ((value >= 129 && value <= 159) || (value >= 224 && value <= 252)) {
                    isLeadByte = 1;
                } else {
                    isLeadByte = 0;
                }

                *(int*)((nint)self + 24) = *(int*)((nint)self + 24) - (isLeadByte + 1);

                // Clamped so the cursor never goes below 0.
                if (*(int*)((nint)self + 24) < 0) {
                    *(int*)((nint)self + 24) = 0;
                }
                break;

            // VK_RIGHT: a lead byte under the cursor moves it past both bytes of the pair. At the
            // end the NUL lies under the cursor, so it moves 1 and is then clamped back to the
            // length.
            case 39:
                text = GetBuffer((ATL.CSimpleStringT*)((nint)self + 20), 0);
                value = (byte)text[*(int*)((nint)self + 24)];

                if ((value >= 129 && value <= 159) || (value >= 224 && value <= 252)) {
                    isLeadByte = 1;
                } else {
                    isLeadByte = 0;
                }

                *(int*)((nint)self + 24) = *(int*)((nint)self + 24) + (isLeadByte + 1);
                int textLength = (int)strlen(text);

                if (*(int*)((nint)self + 24) > textLength) {
                    *(int*)((nint)self + 24) = textLength;
                }
                break;

            // VK_DELETE: nothing happens at the end. Otherwise one byte is removed, or both bytes
            // of a pair.
            case 46:
                if (*(int*)((nint)self + 24) == GetLength((ATL.CSimpleStringT*)((nint)self + 20))) {
                    break;
                }

                text = GetBuffer((ATL.CSimpleStringT*)((nint)self + 20), 0);
                value = (byte)text[*(int*)((nint)self + 24)];

                if ((value >= 129 && value <= 159) || (value >= 224 && value <= 252)) {
                    isLeadByte = 1;
                } else {
                    isLeadByte = 0;
                }

                Delete((ATL.CStringT*)((nint)self + 20), *(int*)((nint)self + 24), isLeadByte + 1);
                break;
        }

        // After any key, including keys not handled above, the composition string is read again.
        // GCS_COMPSTR (8) with no buffer gives its byte length, then the text itself. The call
        // does not add a terminator, so the NUL is written by hand.
        int compositionLength = ImmGetCompositionStringA((HIMC__*)*(int*)self, 8, null, 0);
        sbyte* composition = (sbyte*)NewArray((uint)(compositionLength + 1));
        ImmGetCompositionStringA((HIMC__*)*(int*)self, 8, composition, (uint)compositionLength);
        composition[compositionLength] = 0;
        // SetString copies the text, so the temporary array can be freed right after. The
        // composition cursor goes to +32.
        SetString((ATL.CSimpleStringT*)((nint)self + 28), composition, (int)strlen(composition));
        *(int*)((nint)self + 32) = GetCompositionCursor(self);
        DeleteArray(composition);
    }

    /// <summary>
    /// Starts as the shared nil string of the default manager.
    /// </summary>
    [SpecialName]
    public static ATL.CStringT* Construct(ATL.CStringT* self) {
        Construct((ATL.CSimpleStringT*)self, GetDefaultManager());
        return self;
    }

    public static void Destruct(ATL.CStringT* self) {
        Destruct((ATL.CSimpleStringT*)self);
    }

    public static ATL.CStringT* Assign(ATL.CStringT* self, sbyte* pszSrc) {
        Assign((ATL.CSimpleStringT*)self, pszSrc);
        return self;
    }

    public static int Delete(ATL.CStringT* self, int iIndex, int nCount) {
        if (iIndex < 0) {
            iIndex = 0;
        }

        if (nCount < 0) {
            nCount = 0;
        }

        int length = GetLength((ATL.CSimpleStringT*)self);

        // A count that runs past the end is cut: for "abcdef", Delete(4, 5) removes 2 characters.
        if (nCount + iIndex > length) {
            nCount = length - iIndex;
        }

        if (nCount > 0) {
            int newLength = length - nCount;
            // The tail plus its NUL; in that example 6 - 6 + 1 = 1 byte.
            int copyLength = length - (iIndex + nCount) + 1;
            // GetBuffer copies shared data first, so other strings that shared the text are not
            // changed.
            sbyte* buffer = GetBuffer((ATL.CSimpleStringT*)self);
            memmove(buffer + iIndex, buffer + iIndex + nCount, (uint)copyLength);
            SetLength((ATL.CSimpleStringT*)self, newLength);
        }

        // Returns the new length; it is unchanged when nothing was removed.
        return GetLength((ATL.CSimpleStringT*)self);
    }

    public static int Insert(ATL.CStringT* self, int iIndex, sbyte* psz) {
        if (iIndex < 0) {
            iIndex = 0;
        }

        if (iIndex > GetLength((ATL.CSimpleStringT*)self)) {
            iIndex = GetLength((ATL.CSimpleStringT*)self);
        }

        // For "abc" with "XY" at 1: the new length is 5, the 3 bytes "bc" and the NUL move to
        // index 3, and "XY" goes to index 1, giving "aXYbc". A null or empty psz changes nothing.
        int insertLength = SafeStringLen(psz);
        int newLength = GetLength((ATL.CSimpleStringT*)self);

        if (insertLength > 0) {
            newLength = newLength + insertLength;
            sbyte* buffer = GetBuffer((ATL.CSimpleStringT*)self, newLength);
            // The tail is moved before the copy, so that the bytes at iIndex are not overwritten
            // before they are shifted. The count includes the terminating NUL. GetBuffer may move the
            // buffer, so psz must not point into this same string.
            memmove(buffer + iIndex + insertLength, buffer + iIndex, (uint)(newLength - iIndex - insertLength + 1));
            memcpy(buffer + iIndex, psz, (uint)insertLength);
            SetLength((ATL.CSimpleStringT*)self, newLength);
        }

        return newLength;
    }

    public static sbyte* ToPointer(ATL.CSimpleStringT* self) {
        return (sbyte*)*(int*)self;
    }

    /// <summary>
    /// Makes the data unshared and large enough for nMinBufferLength characters, then returns it
    /// for writing.
    /// </summary>
    public static sbyte* GetBuffer(ATL.CSimpleStringT* self, int nMinBufferLength) {
        return PrepareWrite(self, nMinBufferLength);
    }

    /// <summary>
    /// The length is at +4 of the header.
    /// </summary>
    public static int GetLength(ATL.CSimpleStringT* self) {
        return *(int*)((nint)GetData(self) + 4);
    }

    public static void SetString(ATL.CSimpleStringT* self, sbyte* pszSrc, int nLength) {
        // A zero length empties the string even when pszSrc is null.
        if (nLength == 0) {
            Empty(self);
            return;
        }

        // A null source with a nonzero length throws E_INVALIDARG.
        if (pszSrc == null) {
            AtlThrow(-2147024809);
        }

        uint oldLength = (uint)GetLength(self);
        // The offset is computed before GetBuffer can reallocate, because pszSrc may point inside this
        // string's own buffer. If that buffer moves, the source is found again by offset. The
        // unsigned compare also sends sources that lie before the buffer to the memcpy path.
        uint offset = (uint)((nint)pszSrc - (nint)GetString(self));
        sbyte* buffer = GetBuffer(self, nLength);

        if (offset <= oldLength) {
            CopyCharsOverlapped(buffer, buffer + offset, nLength);
        } else {
            CopyChars(buffer, pszSrc, nLength);
        }

        // SetLength also writes the NUL after the new text.
        SetLength(self, nLength);
    }

    /// <summary>
    /// Constructor: attaches the manager's nil string, adding a reference to it as a manager does
    /// when it hands the nil string out.
    /// </summary>
    [SpecialName]
    public static ATL.CSimpleStringT* Construct(ATL.CSimpleStringT* self, void* pStringMgr) {
        System.Threading.Interlocked.Increment(ref *(int*)((nint)pStringMgr + 12));
        Attach(self, (ATL.CStringData*)pStringMgr);
        return self;
    }

    /// <summary>
    /// Releasing the nil string only lowers its count, which never reaches 0.
    /// </summary>
    public static void Destruct(ATL.CSimpleStringT* self) {
        ATL.CStringData* data = GetData(self);
        Release(data);
    }

    /// <summary>
    /// Copies the NUL-terminated pszSrc; a null pointer gives an empty string.
    /// </summary>
    public static ATL.CSimpleStringT* Assign(ATL.CSimpleStringT* self, sbyte* pszSrc) {
        SetString(self, pszSrc);
        return self;
    }

    /// <summary>
    /// Empties the string. Locked data keeps its buffer and is cut to length 0; otherwise the data
    /// is released and the manager's nil string attached.
    /// </summary>
    public static void Empty(ATL.CSimpleStringT* self) {
        ATL.CStringData* data = GetData(self);

        if (*(int*)((nint)data + 4) == 0) {
            return;
        }

        if (IsLocked(data)) {
            SetLength(self, 0);
        } else {
            void* manager = (void*)*(int*)data;
            Release(data);
            Construct(self, manager);
        }
    }

    /// <summary>
    /// Copies the data only when it is shared, at its current length; there is no growth.
    /// </summary>
    public static sbyte* GetBuffer(ATL.CSimpleStringT* self) {
        ATL.CStringData* data = GetData(self);

        if (IsShared(data)) {
            Fork(self, *(int*)((nint)data + 4));
        }

        return (sbyte*)*(int*)self;
    }

    /// <summary>
    /// Reads the text without copying shared data, so the result must not be written through.
    /// </summary>
    public static sbyte* GetString(ATL.CSimpleStringT* self) {
        return (sbyte*)*(int*)self;
    }

    /// <summary>
    /// The caller must have room for nLength characters plus the NUL, which goes at chars +
    /// nLength.
    /// </summary>
    public static void SetLength(ATL.CSimpleStringT* self, int nLength) {
        *(int*)((nint)GetData(self) + 4) = nLength;
        *(sbyte*)(*(int*)self + nLength) = 0;
    }

    /// <summary>
    /// memcpy, for source and destination that do not overlap.
    /// </summary>
    public static void CopyChars(sbyte* pchDest, sbyte* pchSrc, int nChars) {
        memcpy(pchDest, pchSrc, (uint)nChars);
    }

    /// <summary>
    /// memmove, for source and destination that may overlap.
    /// </summary>
    public static void CopyCharsOverlapped(sbyte* pchDest, sbyte* pchSrc, int nChars) {
        memmove(pchDest, pchSrc, (uint)nChars);
    }

    /// <summary>
    /// The header sits 16 bytes before the characters that +0 points at.
    /// </summary>
    public static ATL.CStringData* GetData(ATL.CSimpleStringT* self) {
        return (ATL.CStringData*)(*(int*)self - 16);
    }

    public static sbyte* PrepareWrite(ATL.CSimpleStringT* self, int nLength) {
        ATL.CStringData* data = GetData(self);
        // 1 - refs is negative only when refs is above 1, that is, shared. A locked string's
        // negative count gives a positive value here, so it is not treated as shared.
        int shared = 1 - *(int*)((nint)data + 12);
        // Negative when the allocated length at +8 is below nLength.
        int shortfall = *(int*)((nint)data + 8) - nLength;

        // The OR of two ints is negative when either one is, so a single test covers both cases. A
        // count of 2 gives -1 and sends the call to PrepareWrite2.
        if ((shared | shortfall) < 0) {
            PrepareWrite2(self, nLength);
        }

        return (sbyte*)*(int*)self;
    }

    /// <summary>
    /// The address of the single manager block, or 0 until GetDefaultManager first runs.
    /// </summary>
    public static int StringManager;

    /// <summary>
    /// The module's one string manager, made once in the low heap. Its nil string is the manager
    /// itself: a CStringData whose +0 points back at the manager, with length 0, allocated length 0
    /// and a reference count of 2 that every holder adds to, so it is never written or freed. The
    /// characters at +16 are "\0".
    /// </summary>
    public static void* GetDefaultManager() {
        if (StringManager == 0) {
            // 20 bytes: the 16-byte header plus room for the empty text.
            int manager = (int)malloc(20);
            *(int*)manager = manager;
            *(int*)(manager + 4) = 0;
            *(int*)(manager + 8) = 0;
            *(int*)(manager + 12) = 2;
            *(int*)(manager + 16) = 0;
            StringManager = manager;
        }

        return (void*)StringManager;
    }

    /// <summary>
    /// Gives strlen, or 0 for a null pointer.
    /// </summary>
    public static int SafeStringLen(sbyte* psz) {
        uint length;

        if (psz != null) {
            length = strlen(psz);
        } else {
            length = 0;
        }

        return (int)length;
    }

    /// <summary>
    /// The length comes from strlen. A null or empty source has length 0, which empties the string.
    /// </summary>
    public static void SetString(ATL.CSimpleStringT* self, sbyte* pszSrc) {
        int length = StringLength(pszSrc);
        SetString(self, pszSrc, length);
    }

    /// <summary>
    /// self points at the characters, not at the header.
    /// </summary>
    public static void Attach(ATL.CSimpleStringT* self, ATL.CStringData* pData) {
        *(int*)self = (int)GetChars(pData);
    }

    /// <summary>
    /// Fork: copies the data out into a new block of nLength characters with a reference count of
    /// 1, keeping the old length, and releases the old data.
    /// </summary>
    public static void Fork(ATL.CSimpleStringT* self, int nLength) {
        ATL.CStringData* oldData = GetData(self);
        int oldLength = *(int*)((nint)oldData + 4);
        // 16 header bytes, nLength characters and the NUL.
        int newData = (int)malloc((uint)(16 + nLength + 1));

        if (newData == 0) {
            ThrowMemoryException();
        }

        *(int*)newData = *(int*)oldData;
        *(int*)(newData + 4) = oldLength;
        *(int*)(newData + 8) = nLength;
        *(int*)(newData + 12) = 1;
        // Callers here pass an nLength no smaller than the current length, so the whole text and
        // its NUL are copied.
        memcpy((void*)(newData + 16), GetChars(oldData), (uint)((oldLength < nLength ? oldLength : nLength) + 1));
        // The old data is released only after the copy, so its characters stay valid while they
        // are read.
        Release(oldData);
        Attach(self, (ATL.CStringData*)newData);
    }

    /// <summary>
    /// Grows the buffer, never below the current length at +4. Shared data is copied out first
    /// through Fork. For unshared data, a capacity of 1024 or less doubles, and anything larger
    /// grows by 1024. For example, 600 grows to 1200, and 2000 grows to 3024.
    /// </summary>
    public static void PrepareWrite2(ATL.CSimpleStringT* self, int nLength) {
        ATL.CStringData* data = GetData(self);

        if (*(int*)((nint)data + 4) > nLength) {
            nLength = *(int*)((nint)data + 4);
        }

        if (IsShared(data)) {
            Fork(self, nLength);
        } else if (*(int*)((nint)data + 8) < nLength) {
            int newLength = *(int*)((nint)data + 8);

            if (newLength > 1024) {
                newLength = newLength + 1024;
            } else {
                newLength = newLength * 2;
            }

            if (newLength < nLength) {
                newLength = nLength;
            }

            Reallocate(self, newLength);
        }
    }

    /// <summary>
    /// _vscprintf gives the formatted length without the NUL, so a buffer needs one more byte.
    /// </summary>
    public static int GetFormattedLength(sbyte* pszFormat, sbyte* args) {
        return _vscprintf(pszFormat, args);
    }

    /// <summary>
    /// The buffer must hold the formatted length plus the NUL, which GetFormattedLength measures
    /// first.
    /// </summary>
    public static int Format(sbyte* pszBuffer, sbyte* pszFormat, sbyte* args) {
        return vsprintf(pszBuffer, pszFormat, args);
    }

    public static int StringLength(sbyte* psz) {
        int length;

        if (psz == null) {
            length = 0;
        } else {
            length = (int)strlen(psz);
        }

        return length;
    }

    /// <summary>
    /// Throws E_OUTOFMEMORY (-2147024882).
    /// </summary>
    public static void ThrowMemoryException() {
        AtlThrow(-2147024882);
    }

    /// <summary>
    /// Moves this unshared data into a block of nLength characters, keeping its contents.
    /// </summary>
    public static void Reallocate(ATL.CSimpleStringT* self, int nLength) {
        ATL.CStringData* oldData = GetData(self);
        int newData = (int)malloc((uint)(16 + nLength + 1));

        if (newData == 0) {
            ThrowMemoryException();
        }

        // Copies the header, the text and its NUL, so the manager, the length and the reference
        // count of 1 carry over. Only the allocated length at +8 changes.
        memcpy((void*)newData, oldData, (uint)(16 + *(int*)((nint)oldData + 4) + 1));
        *(int*)(newData + 8) = nLength;
        free(oldData);
        Attach(self, (ATL.CStringData*)newData);
    }

    public static float acosf(float _X) {
        return (float)acos((double)_X);
    }

    /// <summary>
    /// Computes in double through acosf; the input must lie in -1..1 for a real angle.
    /// </summary>
    public static float acos(float _X) {
        return acosf(_X);
    }

    /// <summary>
    /// self becomes self x other.
    /// </summary>
    public static D3DXMATRIX* MultiplyAssign(D3DXMATRIX* self, D3DXMATRIX* other) {
        D3DXMatrixMultiply(self, self, other);
        return self;
    }

    /// <summary>
    /// x1*x2 + y1*y2 + z1*z2; perpendicular vectors give 0.
    /// </summary>
    public static float D3DXVec3Dot(D3DXVECTOR3* pV1, D3DXVECTOR3* pV2) {
        return (*(float*)pV1) * (*(float*)pV2) + (*(float*)((nint)pV1 + 4)) * (*(float*)((nint)pV2 + 4)) + (*(float*)((nint)pV1 + 8)) * (*(float*)((nint)pV2 + 8));
    }

    /// <summary>
    /// Per component pV1 - pV2. Each component reads its inputs before writing, so pOut may alias
    /// either.
    /// </summary>
    public static D3DXVECTOR3* D3DXVec3Subtract(D3DXVECTOR3* pOut, D3DXVECTOR3* pV1, D3DXVECTOR3* pV2) {
        *(float*)pOut = *(float*)pV1 - *(float*)pV2;
        *(float*)((nint)pOut + 4) = *(float*)((nint)pV1 + 4) - *(float*)((nint)pV2 + 4);
        *(float*)((nint)pOut + 8) = *(float*)((nint)pV1 + 8) - *(float*)((nint)pV2 + 8);
        return pOut;
    }

    /// <summary>
    /// The translation row of the matrix at +80; +128..+136 are its fourth-row x, y and z.
    /// </summary>
    public static D3DXVECTOR3* GetPosition(CMatrix* self, D3DXVECTOR3* result) {
        Construct(result, *(float*)((nint)self + 128), *(float*)((nint)self + 132), *(float*)((nint)self + 136));
        return result;
    }

    /// <summary>
    /// The frame root is at +4.
    /// </summary>
    public static _D3DXFRAME* GetFrameRoot(CSkinXFile* self) {
        return (_D3DXFRAME*)*(int*)((nint)self + 4);
    }

    /// <summary>
    /// The animation controller is at +8.
    /// </summary>
    public static ID3DXAnimationController* GetAnimationController(CSkinXFile* self) {
        return (ID3DXAnimationController*)*(int*)((nint)self + 8);
    }

    /// <summary>
    /// The frame pointer is at +0 and the combined matrix at +16.
    /// </summary>
    [SpecialName]
    public static FRAMEARRAYDATA* Construct(FRAMEARRAYDATA* self) {
        Construct((_D3DXMATRIXA16*)((nint)self + 16));
        return self;
    }

    /// <summary>
    /// Restarts the count at +208 and refills the frame array at +216 from the root of the skin
    /// file held at +212, with the matrix at +80 as the root's parent. The array must have room for
    /// every frame, which CountFrames can give.
    /// </summary>
    public static void UpdateFrames(CSkinObject* self) {
        *(int*)((nint)self + 208) = 0;
        _D3DXFRAME* lpNode = GetFrameRoot((CSkinXFile*)*(int*)((nint)self + 212));
        UpdateFramesFrom(self, lpNode, (D3DXMATRIX*)((nint)self + 80));
    }

    /// <summary>
    /// Walks the frames as UpdateFrameMatrices does (siblings get pParentMatrix, children this frame's matrix),
    /// storing at index +208 of the frame array at +216 the frame and its transformation matrix
    /// times pParentMatrix, then counting +208 up.
    /// </summary>
    public static void UpdateFramesFrom(CSkinObject* self, _D3DXFRAME* pFrame, D3DXMATRIX* pParentMatrix) {
        // Entries are 80 bytes: the frame pointer at +0 and the 64-byte matrix at +16. The count
        // goes up before recursing, so sibling and child entries come after this one.
        int entry = *(int*)((nint)self + 216) + *(int*)((nint)self + 208) * 80;
        *(int*)((nint)self + 208) = *(int*)((nint)self + 208) + 1;
        *(int*)entry = (int)pFrame;
        D3DXMatrixMultiply((D3DXMATRIX*)(entry + 16), (D3DXMATRIX*)((nint)pFrame + 4), pParentMatrix);

        if (*(int*)((nint)pFrame + 72) != 0) {
            UpdateFramesFrom(self, (_D3DXFRAME*)*(int*)((nint)pFrame + 72), pParentMatrix);
        }

        if (*(int*)((nint)pFrame + 76) != 0) {
            UpdateFramesFrom(self, (_D3DXFRAME*)*(int*)((nint)pFrame + 76), (D3DXMATRIX*)(entry + 16));
        }
    }

    [SpecialName]
    public static D3DXCOLOR* Construct(D3DXCOLOR* self) {
        return self;
    }

    public static void* AlignedNew(uint size) {
        // The 16 extra bytes cover the largest shift.
        byte* buffer = (byte*)@new(size + 16);

        if (buffer != null) {
            // The shift is 1 to 16, never 0, so there is always a byte before the result in which
            // to keep it. A block at an address ending in 8 moves 8, and one that is already
            // aligned moves 16.
            byte offset = (byte)(16 - ((nint)buffer & 0xF));
            buffer += offset;
            *(buffer - 1) = offset;
        }

        return buffer;
    }

    /// <summary>
    /// Only accepts pointers that came from AlignedNew. It reads the shift byte stored at ptr-1 to recover
    /// the raw block that was allocated. Passing null does nothing.
    /// </summary>
    public static void AlignedDelete(void* memory) {
        if (memory != null) {
            byte* block = (byte*)memory;
            block -= *(block - 1);
            delete(block);
        }
    }

    /// <summary>
    /// Copies the four channels of the colour value.
    /// </summary>
    [SpecialName]
    public static D3DXCOLOR* Construct(D3DXCOLOR* self, _D3DCOLORVALUE* color) {
        *(float*)self = *(float*)color;
        *(float*)((nint)self + 4) = *(float*)((nint)color + 4);
        *(float*)((nint)self + 8) = *(float*)((nint)color + 8);
        *(float*)((nint)self + 12) = *(float*)((nint)color + 12);
        return self;
    }

    /// <summary>
    /// Adds all four channels, alpha included, with no clamping.
    /// </summary>
    public static D3DXCOLOR* AddAssign(D3DXCOLOR* self, D3DXCOLOR* other) {
        *(float*)self = *(float*)self + *(float*)other;
        *(float*)((nint)self + 4) = *(float*)((nint)self + 4) + *(float*)((nint)other + 4);
        *(float*)((nint)self + 8) = *(float*)((nint)self + 8) + *(float*)((nint)other + 8);
        *(float*)((nint)self + 12) = *(float*)((nint)self + 12) + *(float*)((nint)other + 12);
        return self;
    }

    /// <summary>
    /// Multiplies each channel, alpha included: (1, 0.5, 0, 1) by (0.5, 0.5, 1, 1) gives (0.5,
    /// 0.25, 0, 1).
    /// </summary>
    public static D3DXCOLOR* D3DXColorModulate(D3DXCOLOR* pOut, D3DXCOLOR* pC1, D3DXCOLOR* pC2) {
        *(float*)pOut = (*(float*)pC1) * (*(float*)pC2);
        *(float*)((nint)pOut + 4) = (*(float*)((nint)pC1 + 4)) * (*(float*)((nint)pC2 + 4));
        *(float*)((nint)pOut + 8) = (*(float*)((nint)pC1 + 8)) * (*(float*)((nint)pC2 + 8));
        *(float*)((nint)pOut + 12) = (*(float*)((nint)pC1 + 12)) * (*(float*)((nint)pC2 + 12));
        return pOut;
    }

    [SpecialName]
    public static ID3DXAllocateHierarchy* Construct(ID3DXAllocateHierarchy* self) {
        return self;
    }

    public static int AllocateName(sbyte* Name, sbyte** pNewName) {
        if (Name != null) {
            // Adds 1 so the NUL is copied too.
            uint length = strlen(Name) + 1;
            *pNewName = (sbyte*)NewArray(length);

            if (*pNewName == null) {
                // Returns E_OUTOFMEMORY when the array cannot be made.
                return -2147024882;
            }

            memcpy(*pNewName, Name, length);
        } else {
            *pNewName = null;
        }

        // A null name gives a null copy and still returns S_OK.
        return 0;
    }

    /// <summary>
    /// The base frame's local matrix is at +4 and the combined matrix at +80.
    /// </summary>
    [SpecialName]
    public static D3DXFRAME_DERIVED* Construct(D3DXFRAME_DERIVED* self) {
        Construct((_D3DXFRAME*)self);
        Construct((_D3DXMATRIXA16*)((nint)self + 80));
        return self;
    }

    /// <summary>
    /// Constructs only the local matrix at +4, leaving its values unset.
    /// </summary>
    [SpecialName]
    public static _D3DXFRAME* Construct(_D3DXFRAME* self) {
        Construct((D3DXMATRIX*)((nint)self + 4));
        return self;
    }

    /// <summary>
    /// Prepares a container for drawing. With skin information at +28, the mesh drawn (+8) is made
    /// anew from the original mesh (+40) by ConvertToBlendedMesh (slot 25), releasing the one made
    /// before. The bone combination table it also gives is released, as nothing here keeps it.
    /// </summary>
    public static void GenerateSkinnedMesh(CSkinXFile* self, D3DXMESHCONTAINER_DERIVED* pMeshContainer) {
        int skinInfo = *(int*)((nint)pMeshContainer + 28);

        if (skinInfo == 0) {
            return;
        }

        uint maxFaceInfluences;
        uint boneCombinations;
        nint boneCombinationTable = 0;
        nint mesh = 0;
        // The mesh from the previous call is released first; the call below writes a new one in
        // its place.
        ComRelease(*(int*)((nint)pMeshContainer + 8));
        // 0x4000220 is D3DXMESH_MANAGED with D3DXMESHOPT_VERTEXCACHE.
        ((delegate* unmanaged[Stdcall]<nint, nint, uint, nint, nint, nint, nint, uint*, uint*, nint*, nint*, int>)(*(void***)skinInfo)[25])(skinInfo, *(int*)((nint)pMeshContainer + 40), 0x4000220, *(int*)((nint)pMeshContainer + 24), 0, 0, 0, &maxFaceInfluences, &boneCombinations, &boneCombinationTable, &mesh);
        *(int*)((nint)pMeshContainer + 8) = (int)mesh;
        ComRelease(boneCombinationTable);
    }

    /// <summary>
    /// D3DXFrameDestroy calls this through the allocator table for each frame. It frees the name at
    /// +0, then the frame, and returns S_OK.
    /// </summary>
    public static int DestroyFrame(CAllocateHierarchy* self, _D3DXFRAME* pFrameToFree) {
        if (*(int*)pFrameToFree != 0) {
            DeleteArray((void*)*(int*)pFrameToFree);
            *(int*)pFrameToFree = 0;
        }

        if (pFrameToFree != null) {
            delete(pFrameToFree);
            pFrameToFree = null;
        }

        return 0;
    }

    /// <summary>
    /// Zeroes the five words from +0 to +16, including the frame root at +4 and the controller at
    /// +8.
    /// </summary>
    [SpecialName]
    public static CSkinXFile* Construct(CSkinXFile* self) {
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
        *(int*)((nint)self + 12) = 0;
        *(int*)((nint)self + 16) = 0;
        *(int*)self = 0;
        return self;
    }

    /// <summary>
    /// Destruction is Release: the frame tree is freed and the controller released.
    /// </summary>
    public static void Destruct(CSkinXFile* self) {
        Release(self);
    }

    /// <summary>
    /// Points each bone of a skinned container at the combined matrix (+80) of the frame of the same
    /// name, found from the root with D3DXFrameFind. The skin information's GetNumBones (slot 9)
    /// gives the count, kept at +44, and GetBoneName (slot 15) the names; the matrix pointers go into
    /// an array made with new[] at +48. S_OK without skin information, E_FAIL for a bone with no
    /// frame.
    /// </summary>
    public static int SetupBoneMatrixPointersOnMesh(CSkinXFile* self, D3DXMESHCONTAINER_DERIVED* pMeshContainer) {
        int skinInfo = *(int*)((nint)pMeshContainer + 28);

        if (skinInfo == 0) {
            return 0;
        }

        uint bones = ((delegate* unmanaged[Stdcall]<nint, uint>)(*(void***)skinInfo)[9])(skinInfo);
        // An array from an earlier call is freed before the new one is made.
        DeleteArray((void*)*(int*)((nint)pMeshContainer + 48));
        *(uint*)((nint)pMeshContainer + 44) = bones;
        *(int*)((nint)pMeshContainer + 48) = (int)NewArray(bones * 4);

        for (uint i = 0; i < bones; i++) {
            sbyte* name = ((delegate* unmanaged[Stdcall]<nint, uint, sbyte*>)(*(void***)skinInfo)[15])(skinInfo, i);
            _D3DXFRAME* frame = D3DXFrameFind((_D3DXFRAME*)*(int*)((nint)self + 4), name);

            if (frame == null) {
                return -2147467259;
            }

            *(int*)(*(int*)((nint)pMeshContainer + 48) + i * 4) = (int)((nint)frame + 80);
        }

        return 0;
    }

    /// <summary>
    /// Visits the frame's first mesh container, then its siblings, then its children, and stops at
    /// the first failure, returning its HRESULT. The hierarchy at +4 must already be loaded, since
    /// bones are found there by name.
    /// </summary>
    public static int SetupBoneMatrixPointers(CSkinXFile* self, _D3DXFRAME* pFrame) {
        int hr;

        if (*(int*)((nint)pFrame + 68) != 0) {
            hr = SetupBoneMatrixPointersOnMesh(self, (D3DXMESHCONTAINER_DERIVED*)*(int*)((nint)pFrame + 68));
            if (hr < 0) {
                return hr;
            }
        }

        if (*(int*)((nint)pFrame + 72) != 0) {
            hr = SetupBoneMatrixPointers(self, (_D3DXFRAME*)*(int*)((nint)pFrame + 72));
            if (hr < 0) {
                return hr;
            }
        }

        if (*(int*)((nint)pFrame + 76) != 0) {
            hr = SetupBoneMatrixPointers(self, (_D3DXFRAME*)*(int*)((nint)pFrame + 76));
            if (hr < 0) {
                return hr;
            }
        }

        return 0;
    }

    /// <summary>
    /// The signature of the allocator's DestroyFrame method. Its first argument receives the
    /// allocator object itself.
    /// </summary>
    public delegate int DestroyFrameProc(CAllocateHierarchy* self, _D3DXFRAME* pFrameToFree);

    /// <summary>
    /// The signature of DestroyMeshContainer. Its first argument is also the allocator object.
    /// </summary>
    public delegate int DestroyMeshContainerProc(CAllocateHierarchy* self, D3DXMESHCONTAINER_DERIVED* pMeshContainerToFree);

    /// <summary>
    /// Kept in static fields so the delegates stay reachable for as long as their function pointers
    /// sit in the allocator table. A collected delegate would leave the table pointing at a freed
    /// thunk.
    /// </summary>
    public static DestroyFrameProc DestroyFrameCall = DestroyFrame;

    /// <summary>
    /// Holds the container delegate for the same reason as DestroyFrameCall.
    /// </summary>
    public static DestroyMeshContainerProc DestroyMeshContainerCall = DestroyMeshContainer;

    /// <summary>
    /// Made by Release on first use. Only slots 2 and 3 of its table are filled, the destroy
    /// methods that D3DXFrameDestroy calls.
    /// </summary>
    public static ID3DXAllocateHierarchy* SkinAllocator;

    /// <summary>
    /// The allocator's DestroyMeshContainer: frees the name, materials, adjacency, textures and bone
    /// matrix pointers, releases the meshes and the skin information, then frees the container.
    /// </summary>
    public static int DestroyMeshContainer(CAllocateHierarchy* self, D3DXMESHCONTAINER_DERIVED* pMeshContainerToFree) {
        nint container = (nint)pMeshContainerToFree;

        // One texture per material (the count is at +20) is released, and only when the texture
        // array at +36 exists.
        for (int i = 0; *(int*)(container + 36) != 0 && i < *(int*)(container + 20); i++) {
            ComRelease(*(int*)(*(int*)(container + 36) + i * 4));
        }

        // Frees +0 the name, +12 the materials, +24 the adjacency, +36 the texture array and +48
        // the bone matrix pointers.
        DeleteArray((void*)*(int*)container);
        DeleteArray((void*)*(int*)(container + 12));
        DeleteArray((void*)*(int*)(container + 24));
        DeleteArray((void*)*(int*)(container + 36));
        DeleteArray((void*)*(int*)(container + 48));
        // Releases +8 the drawn mesh, +40 the original mesh and +28 the skin information.
        ComRelease(*(int*)(container + 8));
        ComRelease(*(int*)(container + 40));
        ComRelease(*(int*)(container + 28));
        delete(pMeshContainerToFree);
        return 0;
    }

    /// <summary>
    /// Frees the frame tree through D3DXFrameDestroy with the module's allocator, whose table
    /// (0 CreateFrame, 1 CreateMeshContainer, 2 DestroyFrame, 3 DestroyMeshContainer) is made here
    /// once from DestroyFrame and DestroyMeshContainer, then releases the animation controller. +4 and +8
    /// become 0.
    /// </summary>
    public static void Release(CSkinXFile* self) {
        if (SkinAllocator == null) {
            // Four slots, one per method in the order given above. A pointer to that table is all
            // the allocator object holds.
            nint* table = (nint*)Marshal.AllocHGlobal(4 * sizeof(nint));
            table[0] = 0;
            table[1] = 0;
            table[2] = Marshal.GetFunctionPointerForDelegate(DestroyFrameCall);
            table[3] = Marshal.GetFunctionPointerForDelegate(DestroyMeshContainerCall);
            SkinAllocator = (ID3DXAllocateHierarchy*)Marshal.AllocHGlobal(sizeof(nint));
            *(nint**)SkinAllocator = table;
        }

        if (*(int*)((nint)self + 4) != 0) {
            D3DXFrameDestroy((_D3DXFRAME*)*(int*)((nint)self + 4), SkinAllocator);
            *(int*)((nint)self + 4) = 0;
        }

        ComRelease(*(int*)((nint)self + 8));
        *(int*)((nint)self + 8) = 0;
    }

    /// <summary>
    /// Draws every container in the chain at +68 (each container's next is at +32), then the
    /// sibling at +72, then the first child at +76, so the whole tree is drawn in pre-order.
    /// </summary>
    public static void DrawFrame(CSkinXFile* self, _D3DXFRAME* pFrameBase) {
        var frame = (D3DXFRAME_DERIVED*)pFrameBase;
        D3DXMESHCONTAINER_DERIVED* container = (D3DXMESHCONTAINER_DERIVED*)*(int*)((nint)frame + 68);

        while (container != null) {
            DrawMeshContainer(self, container, frame);
            container = (D3DXMESHCONTAINER_DERIVED*)*(int*)((nint)container + 32);
        }

        if (*(int*)((nint)frame + 72) != 0) {
            DrawFrame(self, (_D3DXFRAME*)*(int*)((nint)frame + 72));
        }

        if (*(int*)((nint)frame + 76) != 0) {
            DrawFrame(self, (_D3DXFRAME*)*(int*)((nint)frame + 76));
        }
    }

    /// <summary>
    /// Starts at the frame root at +4.
    /// </summary>
    public static void Draw(CSkinXFile* self) {
        DrawFrame(self, (_D3DXFRAME*)*(int*)((nint)self + 4));
    }

    public static void UpdateFrameMatrices(CSkinXFile* self, _D3DXFRAME* pFrameBase, D3DXMATRIX* pParentMatrix) {
        var frame = (D3DXFRAME_DERIVED*)pFrameBase;

        // Combined = local (+4) x parent. A frame with no parent, such as the root, copies its
        // local matrix.
        if (pParentMatrix != null) {
            D3DXMatrixMultiply((D3DXMATRIX*)((nint)frame + 80), (D3DXMATRIX*)((nint)frame + 4), pParentMatrix);
        } else {
            Assign((_D3DXMATRIXA16*)((nint)frame + 80), (D3DXMATRIX*)((nint)frame + 4));
        }

        if (*(int*)((nint)frame + 72) != 0) {
            // A sibling shares the same parent matrix.
            UpdateFrameMatrices(self, (_D3DXFRAME*)*(int*)((nint)frame + 72), pParentMatrix);
        }

        if (*(int*)((nint)frame + 76) != 0) {
            // Children are placed relative to this frame's new combined matrix, so that matrix
            // must be written above first.
            UpdateFrameMatrices(self, (_D3DXFRAME*)*(int*)((nint)frame + 76), (D3DXMATRIX*)((nint)frame + 80));
        }
    }

    /// <summary>
    /// Starts at the root at +4, so lpParentMatrix places the whole model.
    /// </summary>
    public static void UpdateMatrices(CSkinXFile* self, _D3DXMATRIXA16* lpParentMatrix) {
        UpdateFrameMatrices(self, (_D3DXFRAME*)*(int*)((nint)self + 4), (D3DXMATRIX*)lpParentMatrix);
    }

    /// <summary>
    /// Same traversal as DrawFrame, rebuilding the mesh of every container.
    /// </summary>
    public static void GenerateSkinnedMeshes(CSkinXFile* self, _D3DXFRAME* pFrameBase) {
        var frame = (D3DXFRAME_DERIVED*)pFrameBase;
        D3DXMESHCONTAINER_DERIVED* container = (D3DXMESHCONTAINER_DERIVED*)*(int*)((nint)frame + 68);

        while (container != null) {
            GenerateSkinnedMesh(self, container);
            container = (D3DXMESHCONTAINER_DERIVED*)*(int*)((nint)container + 32);
        }

        if (*(int*)((nint)frame + 72) != 0) {
            GenerateSkinnedMeshes(self, (_D3DXFRAME*)*(int*)((nint)frame + 72));
        }

        if (*(int*)((nint)frame + 76) != 0) {
            GenerateSkinnedMeshes(self, (_D3DXFRAME*)*(int*)((nint)frame + 76));
        }
    }

    /// <summary>
    /// Adds the number of frames reached to *Cnt, which the caller sets to 0 first.
    /// </summary>
    public static void CountFrames(CSkinXFile* self, _D3DXFRAME* pFrameBase, int* Cnt) {
        var frame = (D3DXFRAME_DERIVED*)pFrameBase;
        *Cnt = *Cnt + 1;

        if (*(int*)((nint)frame + 72) != 0) {
            CountFrames(self, (_D3DXFRAME*)*(int*)((nint)frame + 72), Cnt);
        }

        if (*(int*)((nint)frame + 76) != 0) {
            CountFrames(self, (_D3DXFRAME*)*(int*)((nint)frame + 76), Cnt);
        }
    }

    public static uint ToArgb(D3DXCOLOR* self) {
        uint red;

        // Each channel is clamped to 0..1 and rounded: 0.5 gives 127.5 + 0.5 = 128, 1.2 gives 255
        // and -0.1 gives 0.
        if (*(float*)self >= 1.0f) {
            red = 255;
        } else if (*(float*)self <= 0.0f) {
            red = 0;
        } else {
            red = (uint)((*(float*)self) * 255.0f + 0.5f);
        }

        uint green;

        if (*(float*)((nint)self + 4) >= 1.0f) {
            green = 255;
        } else if (*(float*)((nint)self + 4) <= 0.0f) {
            green = 0;
        } else {
            green = (uint)((*(float*)((nint)self + 4)) * 255.0f + 0.5f);
        }

        uint blue;

        if (*(float*)((nint)self + 8) >= 1.0f) {
            blue = 255;
        } else if (*(float*)((nint)self + 8) <= 0.0f) {
            blue = 0;
        } else {
            blue = (uint)((*(float*)((nint)self + 8)) * 255.0f + 0.5f);
        }

        uint alpha;

        if (*(float*)((nint)self + 12) >= 1.0f) {
            alpha = 255;
        } else if (*(float*)((nint)self + 12) <= 0.0f) {
            alpha = 0;
        } else {
            alpha = (uint)((*(float*)((nint)self + 12)) * 255.0f + 0.5f);
        }

        // Packed as 0xAARRGGBB: alpha in the top byte, then red, green and blue.
        return alpha << 24 | red << 16 | green << 8 | blue;
    }

    /// <summary>
    /// The texture interface at +0, a zero word at +4, 28 cleared bytes from +8 and an empty
    /// rectangle at +36.
    /// </summary>
    [SpecialName]
    public static CTexture* Construct(CTexture* self) {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        memset((void*)((nint)self + 8), 0, 28);
        SetRect((tagRECT*)((nint)self + 36), 0, 0, 0, 0);
        return self;
    }

    public static void Destruct(CTexture* self) {
        Release(self);
    }

    /// <summary>
    /// Releases the texture and clears the pointer, so a second call does nothing.
    /// </summary>
    public static void Release(CTexture* self) {
        ComRelease(*(int*)self);
        *(int*)self = 0;
    }

    /// <summary>
    /// Zeroes both words.
    /// </summary>
    [SpecialName]
    public static MATRIXTABLE* Construct(MATRIXTABLE* self) {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        return self;
    }

    /// <summary>
    /// Deletes key Index of the table, moving the later keys down. An index out of range changes
    /// nothing.
    /// </summary>
    public static void DeleteKey(TrackData* table, int Index) {
        int count = *(int*)table;

        if (Index < 0 || Index >= count) {
            return;
        }

        int keys = *(int*)((nint)table + 4);
        // For count 4 and Index 1, keys 2 and 3 (256 bytes) move down one slot. The array keeps
        // its size, and its last slot is left as it was.
        memmove((void*)(keys + Index * 128), (void*)(keys + (Index + 1) * 128), (uint)((count - Index - 1) * 128));
        *(int*)table = count - 1;
    }

    /// <summary>
    /// Inserts a key at Index, moving the later keys up: a copy of the key at Index, or of the last
    /// key when Index is the count, or a new key when the table is empty. An index out of range
    /// changes nothing.
    /// </summary>
    public static void InsertKey(TrackData* table, int Index) {
        int count = *(int*)table;

        if (Index < 0 || Index > count) {
            return;
        }

        int keys = *(int*)((nint)table + 4);
        // A new array one key larger. For count 3 and Index 1: key 0 is copied, keys 1 and 2 move
        // to slots 2 and 3, and slot 1 gets a copy of the old key 1.
        int newKeys = (int)NewArray((uint)((count + 1) * 128));
        memcpy((void*)newKeys, (void*)keys, (uint)(Index * 128));
        memcpy((void*)(newKeys + (Index + 1) * 128), (void*)(keys + Index * 128), (uint)((count - Index) * 128));

        if (count == 0) {
            NewKey((MatData*)newKeys);
        } else {
            // When Index equals count there is no key at Index, so the last key is copied instead.
            memcpy((void*)(newKeys + Index * 128), (void*)(keys + (Index < count ? Index : count - 1) * 128), 128);
        }

        DeleteArray((void*)keys);
        *(int*)((nint)table + 4) = newKeys;
        *(int*)table = count + 1;
    }

    /// <summary>
    /// Makes a key as a new one is made: cleared, constructed as a MatData, with an identity matrix and
    /// rotation.
    /// </summary>
    public static void NewKey(MatData* key) {
        memset(key, 0, 128);
        Construct(key);
        D3DXMatrixIdentity((D3DXMATRIX*)((nint)key + 32));
        D3DXQuaternionIdentity((D3DXQUATERNION*)((nint)key + 96));
    }

    /// <summary>
    /// The matrix is at +32, the quaternion at +96 and the vector at +112 of the 128-byte key.
    /// </summary>
    [SpecialName]
    public static MatData* Construct(MatData* self) {
        Construct((_D3DXMATRIXA16*)((nint)self + 32));
        Construct((D3DXQUATERNION*)((nint)self + 96));
        Construct((D3DXVECTOR3*)((nint)self + 112));
        return self;
    }

    /// <summary>
    /// Counts the filled slots among the ten. Slots need not be contiguous, so a count of 2 may
    /// mean slots 0 and 7.
    /// </summary>
    public static int GetChildCount(CTreeNode* self) {
        int count = 0;

        for (int i = 0; i < 10; i++) {
            if (*(int*)((nint)self + i * 4) != 0) {
                count = count + 1;
            }
        }

        return count;
    }

    /// <summary>
    /// Gives animation AnimeIndex Cnt new keys, freeing the keys it had. The node's tables at +500
    /// hold 8 bytes per animation: +0 key count, +4 the keys, 128 bytes each.
    /// </summary>
    public static void CreateKeys(CTreeNode* self, int AnimeIndex, int Cnt) {
        int table = *(int*)((nint)self + 500) + AnimeIndex * 8;
        DeleteArray((void*)*(int*)(table + 4));
        *(int*)(table + 4) = (int)NewArray((uint)(Cnt * 128));
        *(int*)table = Cnt;

        for (int i = 0; i < Cnt; i++) {
            NewKey((MatData*)(*(int*)(table + 4) + i * 128));
        }
    }

    /// <summary>
    /// Sets the number of keys of animation AnimeIndex to Cnt, keeping the first ones and making the
    /// rest new.
    /// </summary>
    public static void ResizeKeys(CTreeNode* self, int AnimeIndex, int Cnt) {
        int table = *(int*)((nint)self + 500) + AnimeIndex * 8;
        // A count of 5 resized to 3 keeps 3 keys; a count of 2 resized to 4 keeps 2 and makes 2
        // new ones.
        int kept = *(int*)table < Cnt ? *(int*)table : Cnt;
        int keys = (int)NewArray((uint)(Cnt * 128));
        memcpy((void*)keys, (void*)*(int*)(table + 4), (uint)(kept * 128));

        for (int i = kept; i < Cnt; i++) {
            NewKey((MatData*)(keys + i * 128));
        }

        DeleteArray((void*)*(int*)(table + 4));
        *(int*)(table + 4) = keys;
        *(int*)table = Cnt;
    }

    /// <summary>
    /// Writes flg to byte +48 of lpNode and of every descendant.
    /// </summary>
    public static void SetFlag(CTreeNode* self, CTreeNode* lpNode, byte flg) {
        *(byte*)((nint)lpNode + 48) = flg;

        for (int i = 0; i < 10; i++) {
            if (*(int*)((nint)lpNode + i * 4) != 0) {
                SetFlag(self, (CTreeNode*)*(int*)((nint)lpNode + i * 4), flg);
            }
        }
    }

    /// <summary>
    /// +0 holds the control ID, +4 the tree control's window and +8 the label edit window that
    /// GetEditControl fills in.
    /// </summary>
    public static void Init(CTreeView* self, HWND__* hDlg, uint TreeControlID) {
        *(int*)((nint)self + 4) = (int)GetDlgItem(hDlg, (int)TreeControlID);
        *(uint*)self = TreeControlID;
    }

    public static void SelectItem(CTreeView* self, _TREEITEM* hItem) {
        // 4363 is TVM_SELECTITEM, and 9 is TVGN_CARET, which selects the item.
        SendMessageA((HWND__*)*(int*)((nint)self + 4), 4363, 9, (int)hItem);
    }

    /// <summary>
    /// 4353 is TVM_DELETEITEM, which returns nonzero on success.
    /// </summary>
    public static int DeleteItem(CTreeView* self, _TREEITEM* hItem) {
        return SendMessageA((HWND__*)*(int*)((nint)self + 4), 4353, 0, (int)hItem);
    }

    /// <summary>
    /// TVI_ROOT (0xFFFF0000, here -65536) given as the item deletes every item.
    /// </summary>
    public static void DeleteAllItems(CTreeView* self) {
        SendMessageA((HWND__*)*(int*)((nint)self + 4), 4353, 0, -65536);
    }

    /// <summary>
    /// 4362 is TVM_GETNEXTITEM, and flag 0 is TVGN_ROOT. It returns null for an empty tree.
    /// </summary>
    public static _TREEITEM* GetRootItem(CTreeView* self) {
        return (_TREEITEM*)SendMessageA((HWND__*)*(int*)((nint)self + 4), 4362, 0, 0);
    }

    /// <summary>
    /// TVGN_CARET (9) gives the selected item, or null when nothing is selected.
    /// </summary>
    public static _TREEITEM* GetSelectedItem(CTreeView* self) {
        return (_TREEITEM*)SendMessageA((HWND__*)*(int*)((nint)self + 4), 4362, 0x9, 0);
    }

    /// <summary>
    /// TVGN_PARENT (3) gives null for a top-level item.
    /// </summary>
    public static _TREEITEM* GetParentItem(CTreeView* self, _TREEITEM* hItem) {
        return (_TREEITEM*)SendMessageA((HWND__*)*(int*)((nint)self + 4), 4362, 0x3, (int)hItem);
    }

    /// <summary>
    /// TVGN_CHILD (4) gives the first child, or null for a leaf.
    /// </summary>
    public static _TREEITEM* GetChildItem(CTreeView* self, _TREEITEM* hItem) {
        return (_TREEITEM*)SendMessageA((HWND__*)*(int*)((nint)self + 4), 4362, 0x4, (int)hItem);
    }

    /// <summary>
    /// TVGN_NEXT (1) gives null after the last sibling.
    /// </summary>
    public static _TREEITEM* GetNextSiblingItem(CTreeView* self, _TREEITEM* hItem) {
        return (_TREEITEM*)SendMessageA((HWND__*)*(int*)((nint)self + 4), 4362, 0x1, (int)hItem);
    }

    /// <summary>
    /// TVGN_PREVIOUS (2) gives null before the first sibling.
    /// </summary>
    public static _TREEITEM* GetPrevSiblingItem(CTreeView* self, _TREEITEM* hItem) {
        return (_TREEITEM*)SendMessageA((HWND__*)*(int*)((nint)self + 4), 4362, 0x2, (int)hItem);
    }

    /// <summary>
    /// 4367 is TVM_GETEDITCONTROL. It gives the edit control of a label being edited, or null when
    /// no label is being edited.
    /// </summary>
    public static void GetEditControl(CTreeView* self) {
        *(int*)((nint)self + 8) = SendMessageA((HWND__*)*(int*)((nint)self + 4), 4367, 0, 0);
    }

    /// <summary>
    /// Reads through the edit window at +8, which GetEditControl must have stored during the edit.
    /// </summary>
    public static void GetEditText(CTreeView* self, sbyte* str, int Size) {
        GetWindowTextA((HWND__*)*(int*)((nint)self + 8), str, Size);
    }

    /// <summary>
    /// Writes through the same edit window at +8.
    /// </summary>
    public static void SetEditText(CTreeView* self, sbyte* str) {
        SetWindowTextA((HWND__*)*(int*)((nint)self + 8), str);
    }

    /// <summary>
    /// Computes in double and narrows the result to float.
    /// </summary>
    public static float tanf(float _X) {
        return (float)tan((double)_X);
    }

    public static float tan(float _X) {
        return tanf(_X);
    }

    public static int IsSphereInside(CViewFrustum* self, float qx, float qy, float qz, float r) {
        // The sphere centre's offset from the origin at +0..+8.
        float dx = qx - (*(float*)self);
        float dy = qy - (*(float*)((nint)self + 4));
        float dz = qz - (*(float*)((nint)self + 8));
        // The depth along the axis at +12..+20.
        float depth = (*(float*)((nint)self + 12)) * dx + (*(float*)((nint)self + 16)) * dy + (*(float*)((nint)self + 20)) * dz;
        int result;

        // Rejected only when the whole sphere lies nearer than the near distance at +72 or beyond
        // the far distance at +76. With a near distance of 1 and r 1, a depth of 0.5 still passes.
        if ((depth < (*(float*)((nint)self + 72)) - r) || (depth > (*(float*)((nint)self + 76)) + r)) {
            result = 0;
        } else if (((*(float*)((nint)self + 24)) * dx + (*(float*)((nint)self + 28)) * dy + (*(float*)((nint)self + 32)) * dz) > r) {
            result = 0;
        } else if (((*(float*)((nint)self + 36)) * dx + (*(float*)((nint)self + 40)) * dy + (*(float*)((nint)self + 44)) * dz) > r) {
            result = 0;
        } else if (((*(float*)((nint)self + 48)) * dx + (*(float*)((nint)self + 52)) * dy + (*(float*)((nint)self + 56)) * dz) > r) {
            result = 0;
        } else if (((*(float*)((nint)self + 60)) * dx + (*(float*)((nint)self + 64)) * dy + (*(float*)((nint)self + 68)) * dz) > r) {
            result = 0;
        } else {
            // 1 means none of the six tests rejected the sphere; 0 means one did.
            result = 1;
        }

        return result;
    }

    /// <summary>
    /// Returns bit flags per side: 16 for nearer than +72, 32 for beyond +76, and 2, 8, 4 and 1 for
    /// the positive sides of the normals at +24, +36, +48 and +60. 0 means inside all six, and a
    /// point exactly on a boundary counts as inside.
    /// </summary>
    public static int GetOutcode(CViewFrustum* self, float qx, float qy, float qz) {
        int flags = 0;
        float dx = qx - (*(float*)self);
        float dy = qy - (*(float*)((nint)self + 4));
        float dz = qz - (*(float*)((nint)self + 8));
        float depth = (*(float*)((nint)self + 12)) * dx + (*(float*)((nint)self + 16)) * dy + (*(float*)((nint)self + 20)) * dz;

        if (depth < (*(float*)((nint)self + 72))) {
            flags = flags | 16;
        }

        if (depth > (*(float*)((nint)self + 76))) {
            flags = flags | 32;
        }

        if (((*(float*)((nint)self + 24)) * dx + (*(float*)((nint)self + 28)) * dy + (*(float*)((nint)self + 32)) * dz) > 0.0f) {
            flags = flags | 2;
        }

        if (((*(float*)((nint)self + 36)) * dx + (*(float*)((nint)self + 40)) * dy + (*(float*)((nint)self + 44)) * dz) > 0.0f) {
            flags = flags | 8;
        }

        if (((*(float*)((nint)self + 48)) * dx + (*(float*)((nint)self + 52)) * dy + (*(float*)((nint)self + 56)) * dz) > 0.0f) {
            flags = flags | 4;
        }

        if (((*(float*)((nint)self + 60)) * dx + (*(float*)((nint)self + 64)) * dy + (*(float*)((nint)self + 68)) * dz) > 0.0f) {
            flags = flags | 1;
        }

        return flags;
    }

    /// <summary>
    /// Adds other into self, component by component.
    /// </summary>
    public static D3DXVECTOR3* AddAssign(D3DXVECTOR3* self, D3DXVECTOR3* other) {
        *(float*)self = *(float*)self + *(float*)other;
        *(float*)((nint)self + 4) = *(float*)((nint)self + 4) + *(float*)((nint)other + 4);
        *(float*)((nint)self + 8) = *(float*)((nint)self + 8) + *(float*)((nint)other + 8);
        return self;
    }

    /// <summary>
    /// Writes -self into result; result may be self.
    /// </summary>
    public static D3DXVECTOR3* Negate(D3DXVECTOR3* self, D3DXVECTOR3* result) {
        Construct(result, -(*(float*)self), -(*(float*)((nint)self + 4)), -(*(float*)((nint)self + 8)));
        return result;
    }

    /// <summary>
    /// Writes self scaled by scale into result, reading every component first, so result may be
    /// self.
    /// </summary>
    public static D3DXVECTOR3* Multiply(D3DXVECTOR3* self, D3DXVECTOR3* result, float scale) {
        Construct(result, *(float*)self * scale, *(float*)((nint)self + 4) * scale, *(float*)((nint)self + 8) * scale);
        return result;
    }

    public static void Destruct(CXFile* self) {
        Release(self);
    }

    /// <summary>
    /// Releases the mesh interface at +0 and clears it, so a second call does nothing.
    /// </summary>
    public static void Release(CXFile* self) {
        ComRelease(*(int*)self);
        *(int*)self = 0;
    }

    /// <summary>
    /// The start of the current one-second window, in timeGetTime milliseconds.
    /// </summary>
    public static uint FpsStartTime;

    public static uint FpsNowTime;

    /// <summary>
    /// Calls counted in the current window.
    /// </summary>
    public static uint FpsCount;

    /// <summary>
    /// The count of the last finished window, which FpsProc returns.
    /// </summary>
    public static uint FpsLastCount;

    public static uint FpsProc() {
        FpsNowTime = timeGetTime();
        FpsCount = FpsCount + 1;

        // The unsigned subtraction keeps the elapsed time correct across the 32-bit wrap of
        // timeGetTime. Once a full second has passed, the count is published and restarted; 60
        // calls in that second make the result 60 until the next window closes.
        if ((FpsNowTime - FpsStartTime) >= 1000) {
            FpsStartTime = timeGetTime();
            FpsLastCount = FpsCount;
            FpsCount = 0;
        }

        return FpsLastCount;
    }

    /// <summary>
    /// Axis-aligned boxes overlap when their ranges overlap on x, y and z, and faces that only
    /// touch count. Returns 1 or 0.
    /// </summary>
    public static int CheckBoxToBox(D3DXVECTOR3* min1, D3DXVECTOR3* max1, D3DXVECTOR3* min2, D3DXVECTOR3* max2) {
        int result;

        if (*(float*)max1 >= *(float*)min2 && *(float*)min1 <= *(float*)max2 && *(float*)((nint)max1 + 4) >= *(float*)((nint)min2 + 4) && *(float*)((nint)min1 + 4) <= *(float*)((nint)max2 + 4) && *(float*)((nint)max1 + 8) >= *(float*)((nint)min2 + 8) && *(float*)((nint)min1 + 8) <= *(float*)((nint)max2 + 8)) {
            result = 1;
        } else {
            result = 0;
        }

        return result;
    }

    /// <summary>
    /// The message that the socket's events are posted with, at +28.
    /// </summary>
    public static uint GetNotifyMessage(CClient* self) {
        return *(uint*)((nint)self + 28);
    }

    /// <summary>
    /// The window that the socket's events are posted to, kept at +32.
    /// </summary>
    public static void* GetNotifyWindow(CClient* self) {
        return (void*)*(int*)((nint)self + 32);
    }

    /// <summary>
    /// Returns 1 when any bit of StateFlag is set in the state at +0; bit 2 marks a completed
    /// connection.
    /// </summary>
    public static int CheckState(CClient* self, uint StateFlag) {
        int result;

        if ((*(int*)self & (int)StateFlag) != 0) {
            result = 1;
        } else {
            result = 0;
        }

        return result;
    }

    /// <summary>
    /// Forwards to ShowError.
    /// </summary>
    public static void DISPERROR(int ErrorNo) {
        ShowError(ErrorNo);
    }

    /// <summary>
    /// DISPERROR: shows the error number in a message box.
    /// </summary>
    public static void ShowError(int ErrorNo) {
        // The text is ASCII with an explicit NUL, since MessageBoxA reads C strings. fixed pins
        // both arrays for the duration of the call.
        fixed (byte* text = System.Text.Encoding.ASCII.GetBytes("Error No." + ErrorNo + "\0"), caption = System.Text.Encoding.ASCII.GetBytes("DISPERROR\0")) {
            MessageBoxA(null, (sbyte*)text, (sbyte*)caption, 0);
        }
    }

    public static int SendData2(uint Sock, PACKET_DATA* lpSendData) {
        int sPtr2;
        uint remainSize;
        int retryCount;
        // PACKET_DATA holds a 16-bit size at +0 and the data pointer at +4.
        sbyte* data = (sbyte*)*(int*)((nint)lpSendData + 4);
        remainSize = *(ushort*)lpSendData;
        retryCount = 0;

        while (remainSize > 0) {
            // send may take only part of the buffer; the loop carries on from where it stopped.
            sPtr2 = send(Sock, data, (int)remainSize, 0);

            if (sPtr2 == -1) {
                sPtr2 = WSAGetLastError();

                // WSAEWOULDBLOCK (10035) means the non-blocking socket has no room, so the loop
                // waits 1 ms and retries. Retries are counted over the whole packet, and the 99th
                // gives -1.
                if (sPtr2 == 10035) {
                    retryCount = retryCount + 1;

                    if (retryCount >= 99) {
                        return -1;
                    }

                    Sleep(1);
                    continue;
                }

                // Any other socket error gives -1.
                return -1;
            }

            // A send of 0 bytes gives -2.
            if (sPtr2 == 0) {
                return -2;
            }

            remainSize = remainSize - (uint)sPtr2;
            data += sPtr2;
        }

        // Everything has been sent by now, so this is the packet size: 300 bytes sent as 200 then
        // 100 return 300.
        return *(ushort*)lpSendData - (int)remainSize;
    }

    /// <summary>
    /// Shuts the socket down both ways (SD_BOTH 2) and closes it.
    /// </summary>
    public static void CloseSocket(uint sock) {
        shutdown(sock, 2);
        closesocket(sock);
    }

    /// <summary>
    /// The socket is at +28 (-1 when there is none), the lock at +48 and the receive buffer at +4.
    /// The socket is closed first, then the lock and buffer are freed.
    /// </summary>
    public static void Release(SERVER_CLIENTDATA* self) {
        if (*(int*)((nint)self + 28) != -1) {
            CloseSocket((uint)*(int*)((nint)self + 28));
            *(int*)((nint)self + 28) = -1;
        }

        DeleteCriticalSection((_RTL_CRITICAL_SECTION*)((nint)self + 48));
        Release((RECV_BUFFER*)((nint)self + 4));
    }

    /// <summary>
    /// Shuts the server down. It closes the listening socket, sets a running worker thread's state
    /// at +28 to 2 and waits for the thread to reset it to 0, tears down all 1000 client slots,
    /// deletes the locks and frees the buffer, and finally calls WSACleanup to balance the WSAStartup.
    /// </summary>
    public static int Close(CServer* self) {
        if (*(int*)((nint)self + 8) != -1) {
            CloseSocket((uint)*(int*)((nint)self + 8));
            *(int*)((nint)self + 8) = -1;
        }

        if (*(int*)((nint)self + 28) == 1) {
            *(int*)((nint)self + 28) = 2;

            while (*(int*)((nint)self + 28) != 0) {
                Sleep(100);
            }
        }

        // The client table holds 1000 entries of 72 bytes each, starting at +41096. Both FindClient and
        // this loop depend on that layout.
        for (int i = 0; i < 1000; i++) {
            // Every slot is released, used or not; an unused slot's socket is skipped by its -1
            // test.
            Release((SERVER_CLIENTDATA*)((nint)self + 41096 + i * 72));
        }

        *(int*)self = 0;

        // +41044 is the send lock that Send takes around the queue at +41024.
        DeleteCriticalSection((_RTL_CRITICAL_SECTION*)((nint)self + 41044));
        DeleteCriticalSection((_RTL_CRITICAL_SECTION*)((nint)self + 41068));
        Release((RECV_BUFFER*)((nint)self + 41000));
        Clear((SEND_QUEUE*)((nint)self + 41024));

        if (*(int*)((nint)self + 4) != 0) {
            free((void*)*(int*)((nint)self + 4));
            *(int*)((nint)self + 4) = 0;
        }

        WSACleanup();
        return 1;
    }

    /// <summary>
    /// Returns 1 without queueing when the client has no socket. Otherwise it returns 0 once the
    /// packet has been queued under the send lock. Push copies the data, so the caller keeps its
    /// own PACKET_DATA.
    /// </summary>
    public static int Send(CServer* self, SERVER_CLIENTDATA* lpClient, PACKET_DATA* lpSendData) {
        if (*(int*)((nint)lpClient + 28) == -1) {
            return 1;
        }

        EnterCriticalSection((_RTL_CRITICAL_SECTION*)((nint)self + 41044));

        Push((SEND_QUEUE*)((nint)self + 41024), (uint)(*(int*)((nint)lpClient + 28)), lpSendData);

        LeaveCriticalSection((_RTL_CRITICAL_SECTION*)((nint)self + 41044));
        return 0;
    }

    /// <summary>
    /// A linear search of the 1000 slots for the socket at +28 of each; returns null when no slot
    /// has it.
    /// </summary>
    public static SERVER_CLIENTDATA* FindClient(CServer* self, uint sock) {
        for (int i = 0; i < 1000; i++) {
            if (*(int*)((nint)self + 41096 + i * 72 + 28) == (int)sock) {
                return (SERVER_CLIENTDATA*)((nint)self + 41096 + i * 72);
            }
        }

        return null;
    }

    /// <summary>
    /// Opens the client's connection: WSAStartup 2.2, the send and receive locks, a TCP socket at +4
    /// whose events go to hWnd as msg (FD_READ 1 | FD_CONNECT 16 | FD_CLOSE 32, which also makes
    /// it non-blocking), and a connect to lpHost:port, for which WSAEWOULDBLOCK (10035) is the normal
    /// answer. Returns 1, or 0 with the socket closed and -1 at +4.
    /// </summary>
    public static int Connect(CClient* self, sbyte* lpHost, ushort port, uint msg, void* hWnd) {
        byte* wsaData = stackalloc byte[400];
        byte* address = stackalloc byte[16];
        // The locks are set up before anything can fail, so Cleanup can delete them after any
        // return.
        InitializeCriticalSection((_RTL_CRITICAL_SECTION*)((nint)self + 41040));
        InitializeCriticalSection((_RTL_CRITICAL_SECTION*)((nint)self + 41064));

        // 514 is 0x0202, version 2.2, and the 400-byte block holds the WSAData.
        if (WSAStartup(514, (WSAData*)wsaData) != 0) {
            return 0;
        }

        *(int*)((nint)self + 4) = (int)socket(2, 1, 6);

        // socket(2, 1, 6) is AF_INET, SOCK_STREAM, IPPROTO_TCP, and -1 is INVALID_SOCKET. The
        // result is 0 with -1 at +4.
        if (*(int*)((nint)self + 4) == -1) {
            return 0;
        }

        if (WSAAsyncSelect((uint)*(int*)((nint)self + 4), (HWND__*)hWnd, msg, 49) == 0) {
            ClientAddress(address, lpHost, port);

            // 16 is the size of a sockaddr_in.
            if (connect((uint)*(int*)((nint)self + 4), (sockaddr*)address, 16) == 0 || WSAGetLastError() == 10035) {
                return 1;
            }
        }

        CloseSocket((uint)*(int*)((nint)self + 4));
        *(int*)((nint)self + 4) = -1;
        return 0;
    }

    /// <summary>
    /// Fills a 16-byte sockaddr_in: AF_INET 2, the port in network order, the host's address.
    /// </summary>
    public static void ClientAddress(byte* address, sbyte* lpHost, ushort port) {
        *(short*)address = 2;
        *(ushort*)(address + 2) = htons(port);
        *(uint*)(address + 4) = inet_addr(lpHost);
    }

    /// <summary>
    /// Closes the socket at +4 and stops the worker as the server's Close does (+24: 1 running, 2
    /// stop, 0 ended). It waits while the connect status at +41352 is 1, then frees the receive
    /// buffer at +40996 and the send queue at +41020. The locks and Winsock stay up for Cleanup.
    /// </summary>
    public static void Close(CClient* self) {
        if (*(int*)((nint)self + 4) != -1) {
            CloseSocket((uint)*(int*)((nint)self + 4));
            *(int*)((nint)self + 4) = -1;
        }

        if (*(int*)((nint)self + 24) == 1) {
            *(int*)((nint)self + 24) = 2;

            while (*(int*)((nint)self + 24) != 0) {
                Sleep(100);
            }
        }

        while (*(int*)((nint)self + 41352) == 1) {
            Sleep(100);
        }

        Release((RECV_BUFFER*)((nint)self + 40996));
        Clear((SEND_QUEUE*)((nint)self + 41020));
        *(int*)((nint)self + 41352) = 0;

        // Subtracting 2 only when the bit is set clears that one bit.
        if ((*(int*)self & 2) != 0) {
            *(int*)self = *(int*)self - 2;
        }
    }

    /// <summary>
    /// Runs after Close: deletes the two locks and balances WSAStartup, and the state at +0 becomes
    /// 0.
    /// </summary>
    public static int Cleanup(CClient* self) {
        DeleteCriticalSection((_RTL_CRITICAL_SECTION*)((nint)self + 41040));
        DeleteCriticalSection((_RTL_CRITICAL_SECTION*)((nint)self + 41064));
        WSACleanup();
        *(int*)self = 0;
        return 1;
    }

    /// <summary>
    /// Starts the client's worker thread, which waits nWait ms between passes. +24 becomes 1.
    /// Returns 0, or 1 when the thread cannot be started.
    /// </summary>
    public static int StartThread(CClient* self, int nWait) {
        nint client = (nint)self;
        var worker = new System.Threading.Thread(() => ClientWorker((CClient*)client, nWait));
        // A background thread does not keep the process alive once the foreground threads end.
        worker.IsBackground = true;
        *(int*)((nint)self + 24) = 1;

        try {
            worker.Start();
        } catch (OutOfMemoryException) {
            *(int*)((nint)self + 24) = 0;
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// The client's worker thread. Pass after pass, nWait ms apart, until +24 is 2: once the
    /// connect has completed it sets bit 2 of +0; then, under the send lock, it sends each queued
    /// packet with SendData2, and under the receive lock appends what has arrived to the buffer at
    /// +40996. The peer closing or the socket failing clears bit 2 and ends its work on the socket.
    /// At 2 it sets +24 to 0 and ends.
    /// </summary>
    public static void ClientWorker(CClient* self, int nWait) {
        byte* address = stackalloc byte[16];
        sbyte* received = stackalloc sbyte[4096];
        bool failed = false;

        while (*(int*)((nint)self + 24) != 2) {
            // The socket is read afresh on each pass, since Close may set it to -1 meanwhile.
            uint sock = (uint)*(int*)((nint)self + 4);

            // Polls the connect until it has completed or failed; after a failure it stops
            // polling.
            if (sock != 0xFFFFFFFF && !failed && (*(int*)self & 2) == 0) {
                // connect again tells how the first one went: 0 or WSAEISCONN (10056) once it has
                // completed, WSAEWOULDBLOCK (10035) or WSAEALREADY (10037) while it is under way.
                ClientAddress(address, (sbyte*)((nint)self + 41092), *(ushort*)((nint)self + 41348));
                int error = connect(sock, (sockaddr*)address, 16) == 0 ? 10056 : WSAGetLastError();

                if (error == 10056) {
                    *(int*)self = *(int*)self | 2;
                } else if (error != 10035 && error != 10037) {
                    failed = true;
                }
            }

            // Only a connected socket is used for sending and receiving.
            if (sock != 0xFFFFFFFF && (*(int*)self & 2) != 0) {
                EnterCriticalSection((_RTL_CRITICAL_SECTION*)((nint)self + 41040));

                while (*(int*)((nint)self + 41020) != 0) {
                    // Each packet is unlinked from the head. When it was the last one, the tail at
                    // +41024 is cleared as well, so the next Push starts a new list.
                    int packet = *(int*)((nint)self + 41020);
                    *(int*)((nint)self + 41020) = *(int*)packet;
                    *(int*)((nint)self + 41028) = *(int*)((nint)self + 41028) - 1;

                    if (*(int*)packet == 0) {
                        *(int*)((nint)self + 41024) = 0;
                    }

                    // The socket is at +4 of the node and the PACKET_DATA copy at +8. Its data
                    // block at +12 and the node are freed after sending, whatever SendData2
                    // returned.
                    SendData2(*(uint*)(packet + 4), (PACKET_DATA*)(packet + 8));
                    free((void*)*(int*)(packet + 12));
                    free((void*)packet);
                }

                LeaveCriticalSection((_RTL_CRITICAL_SECTION*)((nint)self + 41040));
                EnterCriticalSection((_RTL_CRITICAL_SECTION*)((nint)self + 41064));
                int size;

                // recv is read repeatedly into a 4096-byte stack buffer until it returns 0 or -1,
                // so one pass empties what has arrived.
                while ((size = recv(sock, received, 4096, 0)) > 0) {
                    Append((RECV_BUFFER*)((nint)self + 40996), received, size);
                }

                // 0 is the peer's orderly close. -1 with WSAEWOULDBLOCK only means nothing more
                // has arrived, and the connection stays up.
                if (size == 0 || WSAGetLastError() != 10035) {
                    *(int*)self = *(int*)self & ~2;
                    failed = true;
                }

                LeaveCriticalSection((_RTL_CRITICAL_SECTION*)((nint)self + 41064));
            }

            Sleep((uint)nWait);
        }

        *(int*)((nint)self + 24) = 0;
    }

    public static int Send(CClient* self, PACKET_DATA* lpSendData) {
        if (*(int*)((nint)self + 4) == -1) {
            return 1;
        }

        if ((*(int*)self & 2) == 0) {
            return 2;
        }

        EnterCriticalSection((_RTL_CRITICAL_SECTION*)((nint)self + 41040));

        Push((SEND_QUEUE*)((nint)self + 41020), (uint)(*(int*)((nint)self + 4)), lpSendData);

        LeaveCriticalSection((_RTL_CRITICAL_SECTION*)((nint)self + 41040));
        return 0;
    }

    /// <summary>
    /// Connects to the host at +41092 and port at +41348 with the notify message and window, then
    /// starts the worker with the wait at +41088 and waits for bit 2. It ends by setting the status
    /// at +41352: 3 on failure, 2 once connected.
    /// </summary>
    public static void ConnectThread(void* lpvoid) {
        CClient* client = (CClient*)lpvoid;

        if (Connect(client, (sbyte*)((nint)client + 41092), *(ushort*)((nint)client + 41348), GetNotifyMessage(client), GetNotifyWindow(client)) == 0) {
            Cleanup(client);
            *(int*)((nint)client + 41352) = 3;
            _endthread();
        } else if (StartThread(client, *(int*)((nint)client + 41088)) != 0) {
            Close(client);
            Cleanup(client);
            *(int*)((nint)client + 41352) = 3;
            _endthread();
        } else {
            // Waits up to about 5 s, 50 polls of 100 ms. After the 51st poll the status becomes 3,
            // and the next pass takes the failure path.
            int waitCount = 0;

            while (CheckState(client, 2) == 0) {
                // Status 3 here is the time-out set below. Close and Cleanup then undo everything,
                // and because the status is 3 and not 1, Close's wait on it returns at once.
                if (*(int*)((nint)client + 41352) == 3) {
                    Close(client);
                    Cleanup(client);
                    // Close leaves the state idle (0); the attempt has failed, so 3 is put back.
                    *(int*)((nint)client + 41352) = 3;
                    _endthread();
                    return;
                }

                Sleep(100);
                waitCount = waitCount + 1;

                if (waitCount > 50) {
                    *(int*)((nint)client + 41352) = 3;
                }
            }

            *(int*)((nint)client + 41352) = 2;
            _endthread();
        }
    }

    /// <summary>
    /// Returns 0 on success and 1 for null or empty input, with nothing changed. 2 means the first
    /// block could not be made, and the buffer is unchanged. 3 means the second block could not be
    /// made; the old data has already been freed, so the buffer is left empty.
    /// </summary>
    public static int Append(RECV_BUFFER* self, sbyte* lpData, int Size) {
        if (lpData == null || Size <= 0) {
            return 1;
        }

        int oldSize = *(int*)((nint)self + 20);
        int newSize = *(int*)((nint)self + 20) + Size;
        // The old data and the new bytes are joined in a temporary block: 10 bytes held and 5
        // appended give 15.
        byte* buffer = (byte*)malloc((uint)newSize);

        if (buffer == null) {
            return 2;
        }

        if (*(int*)((nint)self + 16) != 0) {
            memcpy(buffer, (void*)*(int*)((nint)self + 16), (uint)(*(int*)((nint)self + 20)));
            free((void*)*(int*)((nint)self + 16));
            *(int*)((nint)self + 16) = 0;
        }

        memcpy(buffer + oldSize, lpData, (uint)Size);
        *(int*)((nint)self + 20) = 0;
        *(int*)((nint)self + 16) = (int)malloc((uint)newSize);

        // The joined bytes go into a second block of the same size, which becomes the buffer, and
        // the temporary block is freed.
        if (*(int*)((nint)self + 16) == 0) {
            free(buffer);
            return 3;
        }

        memcpy((void*)*(int*)((nint)self + 16), buffer, (uint)newSize);
        *(int*)((nint)self + 20) = newSize;
        free(buffer);
        return 0;
    }

    /// <summary>
    /// Frees the buffer at +16 and sets its length at +20 to 0.
    /// </summary>
    public static void Release(RECV_BUFFER* self) {
        free((void*)*(int*)((nint)self + 16));
        *(int*)((nint)self + 16) = 0;
        *(int*)((nint)self + 20) = 0;
    }

    /// <summary>
    /// Appends a copy of the packet for sock to the queue (+0 head, +4 tail, +8 count). A waiting
    /// packet is +0 next, +4 socket, then a PACKET_DATA at +8 with its own copy of the data.
    /// </summary>
    public static void Push(SEND_QUEUE* self, uint sock, PACKET_DATA* lpSendData) {
        int packet = (int)malloc(16);
        *(int*)packet = 0;
        *(uint*)(packet + 4) = sock;
        *(int*)(packet + 8) = *(ushort*)lpSendData;
        *(int*)(packet + 12) = (int)malloc(*(ushort*)lpSendData);
        // The packet's data is copied, so the caller may free or reuse its PACKET_DATA at once.
        memcpy((void*)*(int*)(packet + 12), (void*)*(int*)((nint)lpSendData + 4), *(ushort*)lpSendData);

        // Links the packet after the tail, or makes it the head when the queue is empty.
        if (*(int*)((nint)self + 4) != 0) {
            *(int*)*(int*)((nint)self + 4) = packet;
        } else {
            *(int*)self = packet;
        }

        *(int*)((nint)self + 4) = packet;
        *(int*)((nint)self + 8) = *(int*)((nint)self + 8) + 1;
    }

    /// <summary>
    /// Frees every waiting packet and empties the queue.
    /// </summary>
    public static void Clear(SEND_QUEUE* self) {
        while (*(int*)self != 0) {
            int packet = *(int*)self;
            *(int*)self = *(int*)packet;
            free((void*)*(int*)(packet + 12));
            free((void*)packet);
        }

        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
    }
}
