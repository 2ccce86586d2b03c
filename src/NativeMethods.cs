using System;
using System.Runtime.InteropServices;

/// <summary>
/// Native segy blocks; no member of them is read, so only their sizes are kept.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 624)]
public struct CSegyFileIn
{
}

[StructLayout(LayoutKind.Sequential, Size = 96)]
public struct CSegyTrace
{
}

/// <summary>
/// Opaque GSL tables, only handled through pointers.
/// </summary>
public struct gsl_fft_real_wavetable
{
}

public struct gsl_fft_halfcomplex_wavetable
{
}

public struct gsl_fft_real_workspace
{
}

/// <summary>
/// All native calls of the program: the native heap, the segy blocks set up in it, and GSL's real
/// FFT from libgsl.so.27, whose size_t is 64-bit.
/// </summary>
public static unsafe class NativeMethods
{
    private const string gsl = "libgsl.so.27";

    /// <summary>
    /// Returns null when the block can't be had.
    /// </summary>
    public static void* allocate(uint size)
    {
        try
        {
            return (void*)Marshal.AllocHGlobal((IntPtr)size);
        }
        catch (OutOfMemoryException)
        {
            return null;
        }
    }

    public static void free(void* block)
    {
        Marshal.FreeHGlobal((IntPtr)block);
    }

    public static CSegyFileIn* construct_segy_file_in(CSegyFileIn* segy)
    {
        *segy = new CSegyFileIn();
        return segy;
    }

    public static CSegyTrace* construct_segy_trace(CSegyTrace* trace)
    {
        *trace = new CSegyTrace();
        return trace;
    }

    [DllImport(gsl)]
    public static extern gsl_fft_real_workspace* gsl_fft_real_workspace_alloc(ulong n);

    [DllImport(gsl)]
    public static extern void gsl_fft_real_workspace_free(gsl_fft_real_workspace* workspace);

    [DllImport(gsl)]
    public static extern gsl_fft_real_wavetable* gsl_fft_real_wavetable_alloc(ulong n);

    [DllImport(gsl)]
    public static extern void gsl_fft_real_wavetable_free(gsl_fft_real_wavetable* wavetable);

    [DllImport(gsl)]
    public static extern gsl_fft_halfcomplex_wavetable* gsl_fft_halfcomplex_wavetable_alloc(ulong n);

    [DllImport(gsl)]
    public static extern void gsl_fft_halfcomplex_wavetable_free(gsl_fft_halfcomplex_wavetable* wavetable);

    [DllImport(gsl)]
    public static extern int gsl_fft_real_transform(double* data, ulong stride, ulong n, gsl_fft_real_wavetable* wavetable, gsl_fft_real_workspace* work);

    [DllImport(gsl)]
    public static extern int gsl_fft_halfcomplex_inverse(double* data, ulong stride, ulong n, gsl_fft_halfcomplex_wavetable* wavetable, gsl_fft_real_workspace* work);
}
