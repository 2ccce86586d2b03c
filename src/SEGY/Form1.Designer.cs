using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace SEGY
{
	public partial class Form1 : Form
	{
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.adr();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	
		private void button7_Click(object sender, EventArgs e)
		{
			this.folderBrowserDialog1.Description = "Enter path for output";
			if (this.folderBrowserDialog1.ShowDialog() == DialogResult.OK)
			{
				string outDir = this.folderBrowserDialog1.SelectedPath;
				Directory.SetCurrentDirectory(outDir);
				string outFile;
                string SEGYname;
				decimal start_trace;
				decimal end_trace;
				
                if (this.dateTimePicker_max.Enabled)
                {
                    string start_time = string.Concat(new object[] { "_subrecord_", this.dateTimePicker_min.Value.DayOfYear, "_", this.dateTimePicker_min.Value.ToString("HHmm"), "_", this.dateTimePicker_max.Value.DayOfYear, "_", this.dateTimePicker_max.Value.ToString("HHmm"), "_jp2.sgy" });
                    SEGYname = start_time;
                }
                else
                {
                    start_trace = this.numericUpDown_start_trace.Value;
                    end_trace = this.numericUpDown_end_trace.Value;
                    SEGYname = "_subrecord_trace_" + start_trace.ToString() + "_to_" + end_trace.ToString() + "_jp2.sgy";
                }

                string file = this.listBox_sgyjp2.Items[this.listBox_sgyjp2.SelectedIndex].ToString();
                outFile = outDir + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(file) + SEGYname;
                this.convert_jp2_to_sgy(file, outFile);

            }
        }

		private void listBox_sgyjp2_SelectedIndexChanged(object sender, EventArgs e)
		{
		}
		

		private void toolStripMenuItem1_Click(object sender, EventArgs e)
		{
			if (this.checkBox1.Checked)
			{
				this.checkBox1.Checked = false;
                this.toolStripMenuItem1.Text = "Enable SEGY Noise File";

			}
			else
			{
				this.checkBox1.Checked = true;
                this.toolStripMenuItem1.Text = "Disable SEGY Noise File";
			}
		}

	}
}
