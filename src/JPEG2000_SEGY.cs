using System;
using System.Diagnostics;
using System.IO;

/// <summary>
/// A seismic record kept as JPEG2000: image column i is trace i and row j is sample j. A top-level
/// box of type segy after the image holds the 3600-byte SEG-Y file header and one 240-byte trace
/// header per trace.
/// </summary>
public class JPEG2000_SEGY
{
    public byte[] file_header;

    public byte[][] trace_headers;

    public int number_of_traces;

    public int number_of_samples;

    /// <summary>
    /// Decoded samples by row: sample j of trace i is samples[j * number_of_traces + i].
    /// </summary>
    public int[] samples;

    public JPEG2000_SEGY(string file_name)
    {
        read_segy_box(file_name);
        string pgm = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".pgm");
        try
        {
            ProcessStartInfo start = new ProcessStartInfo("opj_decompress", "-i \"" + file_name + "\" -o \"" + pgm + "\"");
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            using (Process decompress = Process.Start(start))
            {
                decompress.StandardOutput.ReadToEnd();
                decompress.WaitForExit();
            }
            read_pgm(File.ReadAllBytes(pgm));
        }
        finally
        {
            File.Delete(pgm);
        }
    }

    /// <summary>
    /// Walks the top-level boxes: a 4-byte big-endian length that includes the 8-byte header, then
    /// the type; a length of 1 means an 8-byte length follows, 0 that the box runs to the end.
    /// </summary>
    private void read_segy_box(string file_name)
    {
        using (BinaryReader reader = new BinaryReader(File.OpenRead(file_name)))
        {
            long length = reader.BaseStream.Length;
            long position = 0;
            while (position + 8 <= length)
            {
                reader.BaseStream.Position = position;
                long box_length = get_number(reader.ReadBytes(4), 0, 4);
                string type = new string(reader.ReadChars(4));
                long header_length = 8;
                if (box_length == 1)
                {
                    box_length = get_number(reader.ReadBytes(8), 0, 8);
                    header_length = 16;
                }
                else if (box_length == 0)
                {
                    box_length = length - position;
                }
                if (type == "segy")
                {
                    int count = (int)((box_length - header_length - 3600) / 240);
                    file_header = reader.ReadBytes(3600);
                    trace_headers = new byte[count][];
                    for (int i = 0; i < count; i++)
                    {
                        trace_headers[i] = reader.ReadBytes(240);
                    }
                    return;
                }
                position += box_length;
            }
        }
        throw new InvalidDataException("No segy box in " + file_name);
    }

    /// <summary>
    /// A binary PGM (P5); # comments may stand in its header. Samples take 1 byte when maxval is
    /// below 256, else 2 bytes big-endian.
    /// </summary>
    private void read_pgm(byte[] pgm)
    {
        int position = 2;
        int[] values = new int[3];
        for (int v = 0; v < 3; v++)
        {
            while (pgm[position] == '#' || char.IsWhiteSpace((char)pgm[position]))
            {
                if (pgm[position] == '#')
                {
                    while (pgm[position] != '\n')
                    {
                        position++;
                    }
                }
                position++;
            }
            while (char.IsDigit((char)pgm[position]))
            {
                values[v] = values[v] * 10 + pgm[position] - '0';
                position++;
            }
        }
        position++;
        number_of_traces = values[0];
        number_of_samples = values[1];
        int bytes_per_sample = values[2] < 256 ? 1 : 2;
        samples = new int[number_of_traces * number_of_samples];
        for (int i = 0; i < samples.Length; i++)
        {
            samples[i] = (int)get_number(pgm, position + i * bytes_per_sample, bytes_per_sample);
        }
    }

    /// <summary>
    /// The big-endian unsigned number of the given bytes.
    /// </summary>
    public static long get_number(byte[] bytes, int offset, int count)
    {
        long number = 0;
        for (int i = 0; i < count; i++)
        {
            number = (number << 8) | bytes[offset + i];
        }
        return number;
    }

    /// <summary>
    /// The time in a trace header: year, day of year, hour, minute and second at bytes 157 to 166.
    /// </summary>
    public DateTime get_trace_time(int trace)
    {
        byte[] header = trace_headers[trace];
        return new DateTime((int)get_number(header, 156, 2), 1, 1).AddDays(get_number(header, 158, 2) - 1)
            .AddHours(get_number(header, 160, 2)).AddMinutes(get_number(header, 162, 2)).AddSeconds(get_number(header, 164, 2));
    }
}
