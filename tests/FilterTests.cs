/*
 * Checks segy_filter's forward and inverse spectra and its band-pass weighting against synthetic
 * traces built from whole-bin cosines, whose exact amplitudes are known in advance. The filter
 * sizes itself to each input length, releases that size on Deallocate, and sizes itself again on
 * the next call. The band-pass tests filter a trace and then read the amplitude spectrum of the
 * result, so each expected value is an input amplitude times the filter's weight at that bin.
 */
using System;
using Xunit;

public class FilterTests
{
    /// <summary>
    /// Each sample is the offset plus one unit cosine per listed bin. A bin b gives amplitude n/2
    /// at bins b and n-b, and the offset gives n times itself at bin 0. For an even length, bin n/2
    /// alternates ±1 and gives n, as with 64 at bin 32.
    /// </summary>
    static double[] cosines(int n, double offset, params int[] bins)
    {
        double[] x = new double[n];
        for (int i = 0; i < n; i++)
        {
            x[i] = offset;
            foreach (int bin in bins)
                x[i] += Math.Cos(2 * Math.PI * bin * i / n);
        }
        return x;
    }

    [Fact]
    public void amplitude_spectrum_peaks_at_the_cosine_bin_for_even_and_odd_lengths_and_reallocates()
    {
        using (segy_filter filter = new segy_filter())
        {
            // Even: bin 5 and the Nyquist bin 32, which comes from data[n-1].
            double[] even = filter.get_amplitude_spectrum(cosines(64, 0, 5, 32));
            // The reported FFT size follows the length of the input trace.
            Assert.Equal(64, filter.get_fft_number());
            for (int k = 0; k < 64; k++)
                Assert.Equal(k == 5 || k == 59 ? 32 : k == 32 ? 64 : 0, even[k], 6);

            // A different, odd length resizes the filter, and offset 2 appears at bin 0 as 2 × 63
            // = 126.
            double[] odd = filter.get_amplitude_spectrum(cosines(63, 2, 5));
            Assert.Equal(63, filter.get_fft_number());
            for (int k = 0; k < 63; k++)
                Assert.Equal(k == 0 ? 126 : k == 5 || k == 58 ? 31.5 : 0, odd[k], 6);

            // The using block disposes the filter again at its end, so Dispose runs twice here;
            // after Deallocate the size reads -1.
            filter.Dispose();
            filter.Deallocate();
            Assert.Equal(-1, filter.get_fft_number());

            // The same length after Deallocate allocates again.
            Assert.Equal(odd, filter.get_amplitude_spectrum(cosines(63, 2, 5)));
            Assert.Equal(63, filter.get_fft_number());
        }
    }

    [Fact]
    public void complex_spectrum_and_its_inverse_give_back_the_trace()
    {
        // A fixed seed keeps the trace reproducible, and the odd length 45 is not a power of two.
        Random random = new Random(7);
        double[] trace = new double[45];
        for (int i = 0; i < trace.Length; i++)
            trace[i] = random.NextDouble() - 0.5;
        using (segy_filter filter = new segy_filter())
        {
            // The round trip must return every sample to 10 decimal places.
            double[] back = filter.invert_complex_amplitude_spectrum(filter.get_complex_amplitude_spectrum(trace));
            for (int i = 0; i < trace.Length; i++)
                Assert.Equal(trace[i], back[i], 10);
        }
    }

    /// <summary>
    /// Sizes the filter to the trace before setting the parameters, filters the trace, and then
    /// returns the amplitude spectrum of the filtered result.
    /// </summary>
    static double[] band_pass(double[] trace, double flow, double fhigh, double attenuation)
    {
        using (segy_filter filter = new segy_filter())
        {
            filter.set_fft_number(trace.Length);
            filter.set_filter_parameters(flow, fhigh, trace.Length / 2, attenuation);
            return filter.get_amplitude_spectrum(filter.filter(trace));
        }
    }

    [Fact]
    public void band_pass_keeps_the_band_ramps_its_edges_and_removes_the_rest()
    {
        // With fnyquist = n/2 a bin is 1 Hz: pass 8..12, ramps 4..8 and 12..16.
        double[] spectrum = band_pass(cosines(64, 1, 2, 6, 10, 14, 20), 8, 12, 4);
        // Offset 1 over 64 samples would give 64 at DC, and bin 2 lies below the low ramp, so both
        // are removed.
        Assert.Equal(0, spectrum[0], 6);
        Assert.Equal(0, spectrum[2], 6);
        // Bin 6 is halfway up the 4..8 ramp, so its 32 is weighted by 0.5.
        Assert.Equal(16, spectrum[6], 6);
        Assert.Equal(32, spectrum[10], 6);
        // Bin 14 is halfway down the 12..16 ramp.
        Assert.Equal(16, spectrum[14], 6);
        Assert.Equal(0, spectrum[20], 6);
    }

    [Fact]
    public void low_pass_and_a_ramp_below_zero_weigh_dc_alone()
    {
        // With flow 0, DC sits inside the pass band and keeps 65 × 1, bin 3 keeps its full 32.5,
        // and bin 20 lies past the upper ramp.
        double[] low_pass = band_pass(cosines(65, 1, 3, 20), 0, 10, 2);
        Assert.Equal(65, low_pass[0], 6);
        Assert.Equal(32.5, low_pass[3], 6);
        Assert.Equal(0, low_pass[20], 6);

        // The low ramp starts at bin -2, so DC gets (0 + 2) / 3.
        double[] ramp = band_pass(cosines(64, 1), 1, 10, 3);
        // Offset 1 over 64 samples gives 64 at bin 0 before weighting.
        Assert.Equal(64 * 2.0 / 3, ramp[0], 6);
    }
}
