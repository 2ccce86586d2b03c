/*
 * Band-pass filters a real trace in the frequency domain using GSL's real FFT routines.
 * set_fft_number allocates the native workspace, both wavetables and two double buffers for one
 * trace length, and each spectrum method reallocates them all when handed an array of a different
 * length. set_filter_parameters must run after the length is set, because it turns the band edges
 * into per-index weights using fft_number. filter then multiplies the forward halfcomplex spectrum
 * by those weights and inverts it, all through the one shared data buffer.
 */
using System;

internal class segy_filter : IDisposable
{
    private bool fft_initialized;

    private bool filter_initialized;

    private int fft_number;

    /// <summary>
    /// The forward wavetable, inverse wavetable and workspace are all built for fft_number and must
    /// be rebuilt together when it changes.
    /// </summary>
    private unsafe gsl_fft_real_wavetable* real;

    private unsafe gsl_fft_halfcomplex_wavetable* hc;

    private unsafe gsl_fft_real_workspace* work;

    /// <summary>
    /// Scratch buffer of fft_number + 4 doubles, transformed in place and overwritten by every
    /// spectrum call.
    /// </summary>
    private unsafe double* data;

    private double fhi;

    private double flo;

    private double fnyq;

    private double fatten;

    private unsafe double* filter_coefficents;

    public unsafe segy_filter()
    {
        // Null pointers let Deallocate skip frees for anything not yet allocated.
        fft_initialized = false;
        data = null;
        filter_coefficents = null;
        real = null;
        work = null;
        hc = null;
    }

    private void release_buffers()
    {
        Deallocate();
    }

    /// <summary>
    /// The flag guards the frees, and clearing it makes a second call or Dispose a no-op, so
    /// pointers are never freed twice.
    /// Clearing the length too makes the next spectrum call allocate again.
    /// </summary>
    public unsafe void Deallocate()
    {
        if (fft_initialized)
        {
            if (data != null)
            {
                NativeMethods.free(data);
            }
            if (real != null)
            {
                NativeMethods.gsl_fft_real_wavetable_free(real);
            }
            if (work != null)
            {
                NativeMethods.gsl_fft_real_workspace_free(work);
            }
            if (hc != null)
            {
                NativeMethods.gsl_fft_halfcomplex_wavetable_free(hc);
            }
            if (filter_coefficents != null)
            {
                NativeMethods.free(filter_coefficents);
            }
        }
        fft_initialized = false;
        fft_number = 0;
    }

    public unsafe void set_fft_number(int n)
    {
        // Nothing already held is freed here, so callers run Deallocate first, as the spectrum
        // methods do.
        fft_initialized = true;
        fft_number = n;
        work = NativeMethods.gsl_fft_real_workspace_alloc((uint)n);
        real = NativeMethods.gsl_fft_real_wavetable_alloc((uint)n);
        hc = NativeMethods.gsl_fft_halfcomplex_wavetable_alloc((uint)n);
        int count = n + 4;
        uint data_bytes;
        // 536870911 is the largest count whose size at 8 bytes per double still fits in a uint; a
        // larger or negative count falls back to uint.MaxValue. For n = 1000, the buffer is 1004 *
        // 8 = 8032 bytes.
        if ((uint)count <= 536870911u)
        {
            data_bytes = (uint)(count << 3);
        }
        else
        {
            data_bytes = uint.MaxValue;
        }
        data = (double*)NativeMethods.allocate(data_bytes);
        uint coefficient_bytes;
        if ((uint)count <= 536870911u)
        {
            coefficient_bytes = (uint)(count << 3);
        }
        else
        {
            coefficient_bytes = uint.MaxValue;
        }
        filter_coefficents = (double*)NativeMethods.allocate(coefficient_bytes);
    }

    public int get_fft_number()
    {
        // -1 marks that no buffers are allocated.
        if (fft_initialized)
        {
            return fft_number;
        }
        return -1;
    }

    public unsafe void set_filter_parameters(double flow, double fhigh, double fnyquist, double attenuation)
    {
        flo = flow;
        fhi = fhigh;
        fatten = attenuation;
        filter_initialized = true;
        fnyq = fnyquist;
        // Frequencies map linearly to bin numbers. With n = 1000, half = 500 and fnyquist = 250, a
        // flow of 10 gives bin 20 and an attenuation of 5 gives a taper of 10 bins.
        int half = (int)Math.Ceiling(fft_number * 0.5);
        int taper = (int)(fatten * half / fnyq);
        int low = (int)(flo * half / fnyq);
        int high = (int)(fhi * half / fnyq);
        int k = 0;
        if (k > half)
        {
            return;
        }

        int ramp_start = low - taper;
        // Coefficients follow GSL's halfcomplex layout, with Re at 2k-1 and Im at 2k, so both
        // parts of a bin get the same weight; bin 0 (DC) is real and takes index 0 alone.
        do
        {
            int re = k == 0 ? 0 : 2 * k - 1;
            if (k < ramp_start)
            {
                if (k == 0)
                {
                    *filter_coefficents = 0.0;
                }
                else
                {
                    filter_coefficents[2 * k - 1] = 0.0;
                    filter_coefficents[2 * k] = 0.0;
                }
            }
            else if (k < low)
            {
                // The weight reduces to (k - ramp_start) / taper, rising linearly from 0 at
                // ramp_start to 1 at low. With taper 4 and low 10, bin 8 gets 0.5. A taper of 0
                // leaves this range empty, so there is no division by zero.
                double step = 2.0 / taper;
                double weight = (-1.0 - ramp_start * step + k * step + 1.0) * 0.5;
                filter_coefficents[re] = weight;
                filter_coefficents[2 * k] = weight;
            }
            else if (k <= high)
            {
                filter_coefficents[re] = 1.0;
                filter_coefficents[2 * k] = 1.0;
            }
            else
            {
                // Mirror of the lower ramp. The weight is 1 - (k - high) / taper, so with high 20
                // and taper 4, bin 22 gets 0.5 and bin 24 gets 0.
                int ramp_end = taper + high;
                if (k <= ramp_end)
                {
                    double step = -2.0 / taper;
                    double weight = (1.0 - high * step + k * step + 1.0) * 0.5;
                    filter_coefficents[re] = weight;
                    filter_coefficents[2 * k] = weight;
                }
                else if (k > ramp_end)
                {
                    // Past the ramp, writes are limited to indices below fft_number.
                    int index = k * 2;
                    if (re < fft_number)
                    {
                        filter_coefficents[re] = 0.0;
                    }
                    if (index < fft_number)
                    {
                        filter_coefficents[index] = 0.0;
                    }
                }
            }
            k++;
        }
        while (k <= half);
    }

    public unsafe double[] filter(double[] x)
    {
        double[] complex_amplitude_spectrum = get_complex_amplitude_spectrum(x);
        for (int i = 0; i < complex_amplitude_spectrum.Length; i++)
        {
            // Spectrum and coefficients share the halfcomplex layout, so an elementwise product
            // scales each bin's real and imaginary parts alike. The coefficients match only the
            // length that set_filter_parameters saw; after a reallocation they must be set again.
            complex_amplitude_spectrum[i] = filter_coefficents[i] * complex_amplitude_spectrum[i];
        }
        return invert_complex_amplitude_spectrum(complex_amplitude_spectrum);
    }

    public unsafe double[] get_amplitude_spectrum(double[] x)
    {
        // A new length frees and reallocates every native buffer, including the filter
        // coefficients.
        if (x.Length != fft_number)
        {
            Deallocate();
            set_fft_number(x.Length);
        }
        for (int i = 0; i < fft_number; i++)
        {
            data[i] = x[i];
        }
        NativeMethods.gsl_fft_real_transform(data, 1u, (uint)fft_number, real, work);
        double[] spectrum = new double[fft_number];
        int k = 1;
        bool even = fft_number % 2 == 0;
        int last = fft_number / 2;
        // DC is purely real, so its magnitude is its absolute value.
        spectrum[0] = Math.Abs(*data);
        if (even)
        {
            // For even n the Nyquist bin is real and sits at index n - 1. For n = 8, spectrum[4] =
            // |data[7]| and the loop then covers bins 1 to 3.
            spectrum[last] = Math.Abs(data[fft_number - 1]);
            last--;
        }
        if (1 <= last)
        {
            do
            {
                double re = data[2 * k - 1];
                double im = data[2 * k];
                spectrum[k] = Math.Sqrt(im * im + re * re);
                // Magnitudes are mirrored so the result has one value per FFT index, like a full
                // complex spectrum.
                spectrum[fft_number - k] = spectrum[k];
                k++;
            }
            while (k <= last);
        }
        return spectrum;
    }

    public unsafe double[] get_complex_amplitude_spectrum(double[] x)
    {
        if (x.Length != fft_number)
        {
            Deallocate();
            set_fft_number(x.Length);
        }
        for (int i = 0; i < fft_number; i++)
        {
            data[i] = x[i];
        }
        NativeMethods.gsl_fft_real_transform(data, 1u, (uint)fft_number, real, work);
        double[] spectrum = new double[fft_number];
        for (int i = 0; i < fft_number; i++)
        {
            spectrum[i] = data[i];
        }
        return spectrum;
    }

    public unsafe double[] invert_complex_amplitude_spectrum(double[] x)
    {
        if (x.Length != fft_number)
        {
            Deallocate();
            set_fft_number(x.Length);
        }
        for (int i = 0; i < fft_number; i++)
        {
            data[i] = x[i];
        }
        // GSL's halfcomplex inverse applies the 1/n scaling, so a forward transform followed by
        // this call returns the original samples.
        NativeMethods.gsl_fft_halfcomplex_inverse(data, 1u, (uint)fft_number, hc, work);
        double[] samples = new double[fft_number];
        for (int i = 0; i < fft_number; i++)
        {
            samples[i] = data[i];
        }
        return samples;
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Native buffers are freed only on explicit disposal.
            release_buffers();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
