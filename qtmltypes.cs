// The structures the media library's entry points take by pointer. The library owns the ports,
// devices, colour tables and importer instances, so the binding keeps those opaque.

using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public struct CGrafPort { }

[StructLayout(LayoutKind.Sequential)]
public struct GDevice { }

[StructLayout(LayoutKind.Sequential)]
public struct ComponentInstanceRecord { }

[StructLayout(LayoutKind.Sequential)]
public struct ColorTable { }

/// <summary>Rectangle in the library's order: top, left, bottom, right.</summary>
[StructLayout(LayoutKind.Sequential)]
public struct Rect
{
    public short top;
    public short left;
    public short bottom;
    public short right;
}

/// <summary>3 by 3 matrix of 16.16 fixed-point values, row by row.</summary>
[StructLayout(LayoutKind.Sequential)]
public unsafe struct MatrixRecord
{
    public fixed int matrix[9];
}

[StructLayout(LayoutKind.Sequential, Pack = 2)]
public struct PixMap
{
    public System.IntPtr baseAddr;
    public short rowBytes;
    public Rect bounds;
}

/// <summary>File reference: volume, parent folder and a length-prefixed name of at most 63 bytes.</summary>
[StructLayout(LayoutKind.Sequential, Pack = 2)]
public unsafe struct FSSpec
{
    public short vRefNum;
    public int parID;
    public fixed byte name[64];
}
