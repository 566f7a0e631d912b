// Every type that src/Module.cs names and does not declare. The module reaches fields by offset,
// so none is declared here; a comment gives the offsets chosen where the file does not show them.
#pragma warning disable CS0436

struct _D3DCOLORVALUE { }
struct _D3DMATRIX { }
struct _D3DXFONT_DESCA { }
struct _D3DXFRAME { }
struct _D3DXIMAGE_INFO { }
struct _D3DXMACRO { }
struct _D3DXMATRIXA16 { }
struct _GUID { }
struct _iobuf { }
struct _MMCKINFO { }
struct _MMIOINFO { }
struct _OSVERSIONINFOA { }
struct _OVERLAPPED { }
struct _RTL_CRITICAL_SECTION { }
struct _s__ThrowInfo { }
struct _SECURITY_ATTRIBUTES { }
struct _TREEITEM { }
struct RECV_BUFFER { }
// Chosen layout (20 bytes): +0 head, +4 tail, +8 count of waiting packets; each packet is +0 next, +4 socket, +8 size, +12 data.
struct SEND_QUEUE { }
struct CAllocateHierarchy { }
struct CBillBoard { }
struct CClient { }
struct CDirectGraphics { }
struct CFile { }
// Chosen layout: the "set up" flag at +0.
struct CGameScene { }
struct CHierarchyObject { }
struct CIme { }
struct CMatrix { }
struct CServer { }
// Chosen layout: +216 pointer to the frame array (FRAMEARRAYDATA, 80 bytes: +0 frame, +16 matrix).
struct CSkinObject { }
struct CSkinXFile { }
struct CTexture { }
// Chosen layout: the "set up" flag at +0.
struct CTitleScene { }
// Chosen layout: the node's file name, char[256] at +52; the number of animation tables at +500, at +504.
struct CTreeNode { }
struct CTreeView { }
struct CUSTOMVERTEX { }
struct CViewFrustum { }
struct CWaveSoundRead { }
// Chosen layout: the mesh it holds at +0.
struct CXFile { }
struct D3DXCOLOR { }
struct D3DXFLOAT16 { }
struct D3DXFRAME_DERIVED { }
struct D3DXMATRIX { }
// Chosen layout of the derived part: +36 textures, +40 original mesh, +44 bone count, +48 bone matrix pointers.
struct D3DXMESHCONTAINER_DERIVED { }
struct D3DXQUATERNION { }
struct D3DXVECTOR2 { }
struct D3DXVECTOR3 { }
struct D3DXVECTOR4 { }
struct FADE_OUT { }
struct FRAMEARRAYDATA { }
struct HDC__ { }
struct HFONT__ { }
struct HICON__ { }
struct HIMC__ { }
struct HINSTANCE__ { }
struct HKEY__ { }
struct HMENU__ { }
struct HMMIO__ { }
struct HWND__ { }
struct ID3DXAllocateHierarchy { }
struct ID3DXAnimationController { }
struct ID3DXBaseMesh { }
struct ID3DXBuffer { }
struct ID3DXEffect { }
struct ID3DXEffectPool { }
struct ID3DXFont { }
struct ID3DXInclude { }
struct ID3DXLoadUserData { }
struct ID3DXMesh { }
struct ID3DXSprite { }
struct IDirect3D9 { }
struct IDirect3DDevice9 { }
struct IDirect3DTexture9 { }
struct IDirectSound8 { }
struct IUnknown { }
struct LIBRARY2 { }
struct MatData { }
struct MATRIXTABLE { }
struct PACKET_DATA { }
struct SERVER_CLIENTDATA { }
struct sockaddr { }
struct tagMSG { }
struct tagPALETTEENTRY { }
struct tagPOINT { }
struct tagRECT { }
struct tagSIZE { }
struct tagVARIANT { }
struct tagWNDCLASSA { }
struct TAMA { }
struct TLVERTEX { }
struct TrackData { }
struct tWAVEFORMATEX { }
struct WSAData { }

namespace ATL {
    struct CAtlBaseModule { }
    struct CAtlException { }
    struct CComBSTR { }
    struct CComCriticalSection { }
    struct CComVariant { }
    struct CHandle { }
    struct CRegKey { }
    struct CStringData { }
    struct CTrace { }
    struct CTraceCategory { }
    struct CTraceFileAndLineInfo { }
    struct _ATL_WIN_MODULE70 { }
    struct CComQIPtrIUnknown { }
    struct CComPtrIUnknown { }
    struct CTempBuffer { }
    struct CW2AEX { }
    struct CComPtrBase { }
    struct CComPtrBaseIUnknown { }
    struct CSimpleArray { }
    struct CStringT { }
    struct CSimpleStringT { }
    struct CComPtr { }

    static class _ATL_SAFE_ALLOCA_IMPL {
        public struct CAtlSafeAllocBufferManager {
            public struct CAtlSafeAllocBufferNode { }
        }
    }
}
