/*
 * Drives Form1 directly, first toggling the noise-file menu item and then converting JPEG2000
 * files that carry an appended segy box into SEG-Y. Each conversion builds a greyscale PGM whose
 * samples follow a known formula and compresses it with opj_compress. It then appends a box
 * holding a 3600-byte file header and one 240-byte header per trace, selects the file in the
 * form's list, adjusts the range controls and calls convert_jp2_to_sgy. The output is checked for
 * size, format code and trace numbers, and each float sample is compared with the formula. Tests
 * across the assembly run one at a time.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using SEGY;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Form1Tests
{
    [Fact]
    public void menu_item_toggles_the_noise_file_check_box()
    {
        using (Form1 form = new Form1(new string[0]))
        {
            // Controls are found by name, searching nested children.
            ToolStripItem item = ((MenuStrip)form.Controls.Find("menuStrip1", true)[0]).Items["toolStripMenuItem1"];
            CheckBox check = (CheckBox)form.Controls.Find("checkBox1", true)[0];
            // Each click flips the check box and switches the menu text between enable and
            // disable.
            item.PerformClick();
            Assert.True(check.Checked);
            Assert.Equal("Disable SEGY Noise File", item.Text);
            item.PerformClick();
            Assert.False(check.Checked);
            Assert.Equal("Enable SEGY Noise File", item.Text);
            // A second Dispose, as Mono's Application.Exit gives after an unhandled error, frees nothing twice.
            form.Dispose();
        }
    }
}

public class Jpeg2000ToSegyTests
{
    /// <summary>
    /// Gives a value wrapped into 0..maxval, so trace 1, row 2 with maxval 255 gives (1000 + 14) %
    /// 256 = 246.
    /// </summary>
    static int sample(int trace, int j, int maxval)
    {
        return (trace * 1000 + j * 7) % (maxval + 1);
    }

    // A JP2 of opj_compress with a segy box appended; trace i starts at 12:00:30 on day 100 plus i minutes.
    static string make_jp2(int traces, int samples, int maxval, int year)
    {
        // Each call gets its own folder, which convert deletes with everything in it.
        string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(folder);
        string pgm = Path.Combine(folder, "in.pgm");
        string jp2 = Path.Combine(folder, "in.jp2");
        using (BinaryWriter writer = new BinaryWriter(File.Create(pgm)))
        {
            // The width is the trace count and the height is the sample count, so each image
            // column is one trace.
            writer.Write(Encoding.ASCII.GetBytes("P5\n" + traces + " " + samples + "\n" + maxval + "\n"));
            for (int j = 0; j < samples; j++)
                for (int i = 0; i < traces; i++)
                {
                    // A maxval above 255 means two bytes per sample, most significant byte first.
                    if (maxval > 255) writer.Write((byte)(sample(i, j, maxval) >> 8));
                    writer.Write((byte)sample(i, j, maxval));
                }
        }
        Process.Start(new ProcessStartInfo("opj_compress", "-n 1 -i " + pgm + " -o " + jp2) { UseShellExecute = false, RedirectStandardOutput = true }).WaitForExit();
        // The box holds an 8-byte box header with length and type, a 3600-byte file header, and
        // 240 bytes per trace header.
        byte[] box = new byte[8 + 3600 + 240 * traces];
        Array.Copy(big_endian(box.Length, 4), box, 4);
        Encoding.ASCII.GetBytes("segy").CopyTo(box, 4);
        box[8] = (byte)'C';
        // The byte at box offset 8 + 3225 is the low byte of the file header's SEG-Y sample format
        // code, set to 1 here, while the output is expected to carry 5.
        box[8 + 3225] = 1;
        for (int i = 0; i < traces; i++)
        {
            int header = 8 + 3600 + 240 * i;
            // Each trace header starts with its 1-based sequence number.
            Array.Copy(big_endian(i + 1, 4), 0, box, header, 4);
            // The year, day of year, hour, minute and second go at trace-header offsets 156 to
            // 164, and the minute equals the trace index.
            int[] time = { year, 100, 12, i, 30 };
            for (int t = 0; t < 5; t++)
                Array.Copy(big_endian(time[t], 2), 0, box, header + 156 + 2 * t, 2);
        }
        using (FileStream stream = new FileStream(jp2, FileMode.Append))
            stream.Write(box, 0, box.Length);
        return jp2;
    }

    /// <summary>
    /// Writes the low count bytes of value, most significant first, so 3600 with count 2 gives
    /// 0x0E, 0x10.
    /// </summary>
    static byte[] big_endian(int value, int count)
    {
        byte[] bytes = new byte[count];
        for (int b = 0; b < count; b++)
            bytes[b] = (byte)(value >> (8 * (count - 1 - b)));
        return bytes;
    }

    static T find<T>(Form form, string name) where T : Control
    {
        return (T)form.Controls.Find(name, true)[0];
    }

    // Selects the file as the user does, lets set change the controls, then converts.
    static byte[] convert(string jp2, Action<Form1> set)
    {
        // The output lands in the temporary folder, which is deleted after it has been read.
        string output = Path.ChangeExtension(jp2, ".sgy");
        using (Form1 form = new Form1(new string[0]))
        {
            ListBox list = find<ListBox>(form, "listBox_sgyjp2");
            list.Items.Add(jp2);
            // Selecting the file lets the form read its headers and set the range controls before
            // set inspects or changes them.
            list.SelectedIndex = 0;
            set(form);
            form.convert_jp2_to_sgy(jp2, output);
        }
        byte[] segy = File.ReadAllBytes(output);
        // Deletes the temporary folder, including the input, the PGM and the output.
        Directory.Delete(Path.GetDirectoryName(jp2), true);
        return segy;
    }

    // Checks that the output holds the given 1-based traces, each with its header and float samples.
    static void assert_traces(byte[] segy, int samples, int maxval, params int[] traces)
    {
        // The expected size is the 3600-byte header plus, per trace, a 240-byte header and 4 bytes
        // per sample.
        Assert.Equal(3600 + traces.Length * (240 + 4 * samples), segy.Length);
        Assert.Equal((byte)'C', segy[0]);
        Assert.Equal(5, JPEG2000_SEGY.get_number(segy, 3224, 2));
        for (int t = 0; t < traces.Length; t++)
        {
            int header = 3600 + t * (240 + 4 * samples);
            Assert.Equal(traces[t], JPEG2000_SEGY.get_number(segy, header, 4));
            for (int j = 0; j < samples; j++)
            {
                byte[] value = new byte[4];
                Array.Copy(segy, header + 240 + 4 * j, value, 0, 4);
                // Samples are stored big-endian and reversed for BitConverter on a little-endian
                // machine.
                Array.Reverse(value);
                // Trace numbers are 1-based, but the formula takes the 0-based trace index.
                Assert.Equal(sample(traces[t] - 1, j, maxval), BitConverter.ToSingle(value, 0));
            }
        }
    }

    [Fact]
    public void year_zero_leaves_the_pickers_off_and_writes_a_trace_range()
    {
        byte[] segy = convert(make_jp2(4, 6, 255, 0), form =>
        {
            Assert.False(find<DateTimePicker>(form, "dateTimePicker_min").Enabled);
            Assert.False(find<DateTimePicker>(form, "dateTimePicker_max").Enabled);
            NumericUpDown end = find<NumericUpDown>(form, "numericUpDown_end_trace");
            // The end-trace control's maximum and default both equal the trace count.
            Assert.Equal(4, end.Maximum);
            Assert.Equal(4, end.Value);
            // The 1-based range 2..3 is inclusive.
            find<NumericUpDown>(form, "numericUpDown_start_trace").Value = 2;
            end.Value = 3;
        });
        assert_traces(segy, 6, 255, 2, 3);
    }

    [Fact]
    public void timed_traces_are_written_by_time_range()
    {
        // Maxval 65535 exercises two-byte samples.
        byte[] segy = convert(make_jp2(5, 8, 65535, 2024), form =>
        {
            DateTimePicker min = find<DateTimePicker>(form, "dateTimePicker_min");
            DateTimePicker max = find<DateTimePicker>(form, "dateTimePicker_max");
            Assert.True(max.Enabled);
            // Day 100 of leap year 2024 is April 9, and the pickers default to the first trace at
            // 12:00:30 and the last at 12:04:30.
            Assert.Equal(new DateTime(2024, 4, 9, 12, 0, 30), min.Value);
            Assert.Equal(new DateTime(2024, 4, 9, 12, 4, 30), max.Value);
            // The window 12:01:30 to 12:03:00 covers indices 1 and 2, which are traces 2 and 3,
            // and leaves out 12:03:30.
            min.Value = new DateTime(2024, 4, 9, 12, 1, 30);
            max.Value = new DateTime(2024, 4, 9, 12, 3, 0);
        });
        assert_traces(segy, 8, 65535, 2, 3);
    }
}
