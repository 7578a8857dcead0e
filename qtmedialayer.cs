/// <summary>
/// Initialize starts the QuickTime layer in qtmlClient.dll and reports whether that worked. Module
/// declares StdCall bindings into the same library for loading images through graphics importers,
/// drawing them into offscreen graphics worlds that wrap caller-owned pixel buffers, locking those
/// pixels, building transform matrices, and managing handles and memory. Of these bindings, only
/// InitializeQTML is called here. QuickTime on Windows expects InitializeQTML to succeed before its
/// other functions are used, so Initialize must run first and its result must be checked.
/// </summary>
public class qtmedialayer
{
    /// <summary>
    /// Passes zero flags and maps the native status to a bool. It does not throw on a failing
    /// status. A missing or unloadable DLL still surfaces as the usual P/Invoke exception at the
    /// first call.
    /// </summary>
    public static bool Initialize()
    {
        // The native call returns a short status where 0 means no error, so any other value,
        // including negative error codes, yields false.
        return Module.InitializeQTML(0) == 0;
    }
}

/// <summary>
/// Each binding uses StdCall and an EntryPoint equal to the method name, so a C# method can be
/// renamed only if its EntryPoint string keeps the export name. PreserveSig returns native results
/// unchanged, with no HRESULT-to-exception mapping. SuppressUnmanagedCodeSecurity skips the
/// per-call security stack walk.
/// </summary>
internal class Module {
    /// <summary>
    /// The only binding used within this code. A zero short return is what Initialize treats as
    /// success.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute("qtmlClient.dll", EntryPoint="InitializeQTML", CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute((System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig))]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public extern static short InitializeQTML(int p0) ;
    
    /// <summary>
    /// Releases a graphics world made by QTNewGWorldFromPtr. The pixel buffer handed to that call
    /// stays owned by the caller, so it is freed separately and only after this disposal.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute("qtmlClient.dll", EntryPoint="DisposeGWorld", CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute((System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig))]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public extern static unsafe void DisposeGWorld(CGrafPort* p0) ;
    
    /// <summary>
    /// Pairs with GetGWorld: the port and device saved there are passed back here to restore the
    /// previous drawing target after drawing into an offscreen world.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute("qtmlClient.dll", EntryPoint="SetGWorld", CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute((System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig))]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public extern static unsafe void SetGWorld(CGrafPort* p0, GDevice** p1) ;
    
    /// <summary>
    /// Closes an importer instance obtained from GetGraphicsImporterForFile or
    /// GetGraphicsImporterForDataRef. Each instance needs one close, and it returns a short status.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute("qtmlClient.dll", EntryPoint="CloseComponent", CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute((System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig))]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public extern static unsafe short CloseComponent(ComponentInstanceRecord* p0) ;
    
    /// <summary>
    /// Balances a successful LockPixels on the same pixel map handle.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute("qtmlClient.dll", EntryPoint="UnlockPixels", CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute((System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig))]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public extern static unsafe void UnlockPixels(PixMap** p0) ;
    
    /// <summary>
    /// Draws the importer's image into the world set by GraphicsImportSetGWorld, using the matrix
    /// and quality set beforehand. It returns an int status.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute("qtmlClient.dll", EntryPoint="GraphicsImportDraw", CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute((System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig))]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public extern static unsafe int GraphicsImportDraw(ComponentInstanceRecord* p0) ;
    
    /// <summary>
    /// Returns a byte used as a boolean, where nonzero means the pixels are locked and their
    /// address can be relied on until UnlockPixels.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute("qtmlClient.dll", EntryPoint="LockPixels", CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute((System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig))]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public extern static unsafe byte LockPixels(PixMap** p0) ;
    
    /// <summary>
    /// Returns the pixel map handle of a graphics world, which is the value LockPixels and
    /// UnlockPixels take.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute("qtmlClient.dll", EntryPoint="GetGWorldPixMap", CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute((System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig))]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public extern static unsafe PixMap** GetGWorldPixMap(CGrafPort* p0) ;
    
    /// <summary>
    /// The quality is a uint code passed straight through to the importer.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute("qtmlClient.dll", EntryPoint="GraphicsImportSetQuality", CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute((System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig))]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public extern static unsafe int GraphicsImportSetQuality(ComponentInstanceRecord* p0, uint p1) ;
    
    /// <summary>
    /// Points the importer's output at a port and device, typically a world from
    /// QTNewGWorldFromPtr, so GraphicsImportDraw writes into the caller's buffer.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute("qtmlClient.dll", EntryPoint="GraphicsImportSetGWorld", CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute((System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig))]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public extern static unsafe int GraphicsImportSetGWorld(ComponentInstanceRecord* p0, CGrafPort* p1, GDevice** p2) ;
    
    /// <summary>
    /// Applies a matrix prepared with SetIdentityMatrix and then ScaleMatrix and TranslateMatrix.
    /// The matrix is read through the pointer, so it must stay valid for the call.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute("qtmlClient.dll", EntryPoint="GraphicsImportSetMatrix", CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute((System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig))]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public extern static unsafe int GraphicsImportSetMatrix(ComponentInstanceRecord* p0, MatrixRecord* p1) ;
    
    /// <summary>
    /// The two int offsets are 16.16 fixed-point values, so a shift of 10 pixels is 10 &lt;&lt; 16
    /// = 655360.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute("qtmlClient.dll", EntryPoint="TranslateMatrix", CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute((System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig))]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public extern static unsafe void TranslateMatrix(MatrixRecord* p0, int p1, int p2) ;
    
    /// <summary>
    /// Returns the ratio of two shorts as 16.16 fixed point. For example, FixRatio(1, 2) gives
    /// 0x8000 = 32768 (0.5), and FixRatio(320, 640) gives the same result. This produces the scale
    /// factors ScaleMatrix takes.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute("qtmlClient.dll", EntryPoint="FixRatio", CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute((System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig))]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public extern static  int FixRatio(short p0, short p1) ;
    
    /// <summary>
    /// Takes horizontal and vertical scale factors followed by the fixed-point point the scaling is
    /// relative to. All four ints are 16.16 values.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute("qtmlClient.dll", EntryPoint="ScaleMatrix", CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute((System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig))]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public extern static unsafe void ScaleMatrix(MatrixRecord* p0, int p1, int p2, int p3, int p4) ;
    
    /// <summary>
    /// Resets the matrix in place. This is needed before scaling or translating because those calls
    /// modify the existing matrix rather than replace it.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute("qtmlClient.dll", EntryPoint="SetIdentityMatrix", CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute((System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig))]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public extern static unsafe void SetIdentityMatrix(MatrixRecord* p0) ;
    
    /// <summary>
    /// Writes the current port and device through the two out pointers so they can later be
    /// restored with SetGWorld.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute("qtmlClient.dll", EntryPoint="GetGWorld", CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute((System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig))]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public extern static unsafe void GetGWorld(CGrafPort** p0, GDevice*** p1) ;
    
    /// <summary>
    /// Creates a graphics world over memory the caller supplies. The arguments are, in order: an
    /// out world, a pixel format code, the bounds rect, a color table, a device, flags, the buffer
    /// base address, and the row length in bytes. The row length must cover a full row, so a
    /// 640-pixel-wide 32-bit image needs at least 640 * 4 = 2560. It returns a short status.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute("qtmlClient.dll", EntryPoint="QTNewGWorldFromPtr", CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute((System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig))]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public extern static unsafe short QTNewGWorldFromPtr(CGrafPort** p0, uint p1, Rect* p2, ColorTable** p3, GDevice** p4, uint p5, void* p6, int p7) ;
    
    /// <summary>
    /// Fills the rect with the image's own size, which is the basis for computing scale ratios and
    /// buffer sizes before drawing.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute("qtmlClient.dll", EntryPoint="GraphicsImportGetNaturalBounds", CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute((System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig))]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public extern static unsafe int GraphicsImportGetNaturalBounds(ComponentInstanceRecord* p0, Rect* p1) ;
    
    /// <summary>
    /// Takes an FSSpec produced by NativePathNameToFSSpec and writes the new importer instance
    /// through the out pointer. A nonzero short means no instance was created.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute("qtmlClient.dll", EntryPoint="GetGraphicsImporterForFile", CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute((System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig))]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public extern static unsafe short GetGraphicsImporterForFile(FSSpec* p0, ComponentInstanceRecord** p1) ;
    
    /// <summary>
    /// The path is not marshalled. The caller passes a pointer to zero-terminated 8-bit characters,
    /// which must stay valid during the call.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute("qtmlClient.dll", EntryPoint="NativePathNameToFSSpec", CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute((System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig))]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public extern static unsafe short NativePathNameToFSSpec(sbyte* p0, FSSpec* p1, int p2) ;
    
    /// <summary>
    /// Releases blocks from the malloc binding below. The two come from the same library and are
    /// used as a pair.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute("qtmlClient.dll", EntryPoint="free", CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute((System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig))]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public extern static unsafe void free(void* p0) ;
    
    /// <summary>
    /// Releases handles created by PtrToHand, including any grown with PtrAndHand.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute("qtmlClient.dll", EntryPoint="DisposeHandle", CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute((System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig))]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public extern static unsafe void DisposeHandle(sbyte** p0) ;
    
    /// <summary>
    /// Takes a data reference handle and a uint type code, and writes the importer through the out
    /// pointer. It returns a short status.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute("qtmlClient.dll", EntryPoint="GetGraphicsImporterForDataRef", CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute((System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig))]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public extern static unsafe short GetGraphicsImporterForDataRef(sbyte** p0, uint p1, ComponentInstanceRecord** p2) ;
    
    /// <summary>
    /// Appends the given number of bytes to an existing handle, growing it. It returns a short
    /// status.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute("qtmlClient.dll", EntryPoint="PtrAndHand", CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute((System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig))]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public extern static unsafe short PtrAndHand(void* p0, sbyte** p1, int p2) ;
    
    /// <summary>
    /// Converts a zero-terminated C string, passed second, into a length-prefixed Pascal string in
    /// the first buffer. For example, "abc" becomes the 4 bytes 3, 'a', 'b', 'c', so the
    /// destination needs the string length plus one byte, and that length must fit in the single
    /// prefix byte.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute("qtmlClient.dll", EntryPoint="c2pstrcpy", CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute((System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig))]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public extern static unsafe void c2pstrcpy(byte* p0, sbyte* p1) ;
    
    /// <summary>
    /// Copies the given number of bytes into a newly allocated handle written through the out
    /// pointer. That handle is later released with DisposeHandle.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute("qtmlClient.dll", EntryPoint="PtrToHand", CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute((System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig))]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public extern static unsafe short PtrToHand(void* p0, sbyte*** p1, int p2) ;
    
    /// <summary>
    /// The uint size is the byte count. Memory from this binding goes back through the free binding
    /// above.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute("qtmlClient.dll", EntryPoint="malloc", CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute((System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig))]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public extern static unsafe void* malloc(uint p0) ;
    
    /// <summary>
    /// Takes two pointers and a uint and returns an int, bound like every other entry by its exact
    /// export name.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute("qtmlClient.dll", EntryPoint="NativeHelper", CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute((System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig))]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    public extern static unsafe int NativeHelper(void* p0, uint p1, void* p2) ;
    
}
