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
					this.release_resources();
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
	
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.listBox_input_files = new System.Windows.Forms.ListBox();
			this.comboBox1 = new System.Windows.Forms.ComboBox();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.label60 = new System.Windows.Forms.Label();
			this.textBox2 = new System.Windows.Forms.TextBox();
			this.button2 = new System.Windows.Forms.Button();
			this.listBox_sgyjp2 = new System.Windows.Forms.ListBox();
			this.label58 = new System.Windows.Forms.Label();
			this.dateTimePicker_min = new System.Windows.Forms.DateTimePicker();
			this.label59 = new System.Windows.Forms.Label();
			this.dateTimePicker_max = new System.Windows.Forms.DateTimePicker();
			this.label56 = new System.Windows.Forms.Label();
			this.numericUpDown_start_trace = new System.Windows.Forms.NumericUpDown();
			this.label57 = new System.Windows.Forms.Label();
			this.numericUpDown_end_trace = new System.Windows.Forms.NumericUpDown();
			this.button7 = new System.Windows.Forms.Button();
			this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
			this.folderBrowserDialog2 = new System.Windows.Forms.FolderBrowserDialog();
			this.menuStrip1.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_start_trace)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_end_trace)).BeginInit();
			this.SuspendLayout();
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripMenuItem1});
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Size = new System.Drawing.Size(560, 24);
			this.menuStrip1.TabIndex = 0;
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new System.Drawing.Size(150, 20);
			this.toolStripMenuItem1.Text = "Enable SEGY Noise File";
			this.toolStripMenuItem1.Click += new System.EventHandler(this.toolStripMenuItem1_Click);
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Location = new System.Drawing.Point(0, 27);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(560, 333);
			this.tabControl1.TabIndex = 1;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.listBox_input_files);
			this.tabPage1.Controls.Add(this.comboBox1);
			this.tabPage1.Controls.Add(this.checkBox1);
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Size = new System.Drawing.Size(552, 307);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "SEG-Y to JPEG2000";
			// 
			// listBox_input_files
			// 
			this.listBox_input_files.Location = new System.Drawing.Point(8, 8);
			this.listBox_input_files.Name = "listBox_input_files";
			this.listBox_input_files.Size = new System.Drawing.Size(536, 199);
			this.listBox_input_files.TabIndex = 0;
			// 
			// comboBox1
			// 
			this.comboBox1.Items.AddRange(new object[] {
			"Default"});
			this.comboBox1.Location = new System.Drawing.Point(8, 216);
			this.comboBox1.Name = "comboBox1";
			this.comboBox1.Size = new System.Drawing.Size(200, 21);
			this.comboBox1.TabIndex = 1;
			// 
			// checkBox1
			// 
			this.checkBox1.Location = new System.Drawing.Point(8, 248);
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.Size = new System.Drawing.Size(200, 24);
			this.checkBox1.TabIndex = 2;
			this.checkBox1.Text = "SEGY Noise File";
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.label60);
			this.tabPage2.Controls.Add(this.textBox2);
			this.tabPage2.Controls.Add(this.button2);
			this.tabPage2.Controls.Add(this.listBox_sgyjp2);
			this.tabPage2.Controls.Add(this.label58);
			this.tabPage2.Controls.Add(this.dateTimePicker_min);
			this.tabPage2.Controls.Add(this.label59);
			this.tabPage2.Controls.Add(this.dateTimePicker_max);
			this.tabPage2.Controls.Add(this.label56);
			this.tabPage2.Controls.Add(this.numericUpDown_start_trace);
			this.tabPage2.Controls.Add(this.label57);
			this.tabPage2.Controls.Add(this.numericUpDown_end_trace);
			this.tabPage2.Controls.Add(this.button7);
			this.tabPage2.Location = new System.Drawing.Point(4, 22);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Size = new System.Drawing.Size(552, 307);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "JPEG2000 to SEG-Y";
			// 
			// label60
			// 
			this.label60.Location = new System.Drawing.Point(8, 11);
			this.label60.Name = "label60";
			this.label60.Size = new System.Drawing.Size(80, 20);
			this.label60.Text = "Folder";
			// 
			// textBox2
			// 
			this.textBox2.Location = new System.Drawing.Point(90, 8);
			this.textBox2.Name = "textBox2";
			this.textBox2.ReadOnly = true;
			this.textBox2.Size = new System.Drawing.Size(360, 20);
			this.textBox2.TabIndex = 0;
			// 
			// button2
			// 
			this.button2.Location = new System.Drawing.Point(460, 6);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(84, 23);
			this.button2.TabIndex = 1;
			this.button2.Text = "Browse...";
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// listBox_sgyjp2
			// 
			this.listBox_sgyjp2.Location = new System.Drawing.Point(8, 36);
			this.listBox_sgyjp2.Name = "listBox_sgyjp2";
			this.listBox_sgyjp2.Size = new System.Drawing.Size(536, 160);
			this.listBox_sgyjp2.TabIndex = 2;
			this.listBox_sgyjp2.SelectedIndexChanged += new System.EventHandler(this.listBox_sgyjp2_SelectedIndexChanged);
			// 
			// label58
			// 
			this.label58.Location = new System.Drawing.Point(8, 208);
			this.label58.Name = "label58";
			this.label58.Size = new System.Drawing.Size(80, 20);
			this.label58.Text = "Start time";
			// 
			// dateTimePicker_min
			// 
			this.dateTimePicker_min.CustomFormat = "yyyy-MM-dd HH:mm:ss";
			this.dateTimePicker_min.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.dateTimePicker_min.Location = new System.Drawing.Point(90, 204);
			this.dateTimePicker_min.Name = "dateTimePicker_min";
			this.dateTimePicker_min.Size = new System.Drawing.Size(180, 20);
			this.dateTimePicker_min.TabIndex = 3;
			// 
			// label59
			// 
			this.label59.Location = new System.Drawing.Point(282, 208);
			this.label59.Name = "label59";
			this.label59.Size = new System.Drawing.Size(80, 20);
			this.label59.Text = "End time";
			// 
			// dateTimePicker_max
			// 
			this.dateTimePicker_max.CustomFormat = "yyyy-MM-dd HH:mm:ss";
			this.dateTimePicker_max.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.dateTimePicker_max.Location = new System.Drawing.Point(364, 204);
			this.dateTimePicker_max.Name = "dateTimePicker_max";
			this.dateTimePicker_max.Size = new System.Drawing.Size(180, 20);
			this.dateTimePicker_max.TabIndex = 4;
			// 
			// label56
			// 
			this.label56.Location = new System.Drawing.Point(8, 238);
			this.label56.Name = "label56";
			this.label56.Size = new System.Drawing.Size(80, 20);
			this.label56.Text = "Start trace";
			// 
			// numericUpDown_start_trace
			// 
			this.numericUpDown_start_trace.Location = new System.Drawing.Point(90, 234);
			this.numericUpDown_start_trace.Minimum = new decimal(1);
			this.numericUpDown_start_trace.Name = "numericUpDown_start_trace";
			this.numericUpDown_start_trace.Size = new System.Drawing.Size(100, 20);
			this.numericUpDown_start_trace.TabIndex = 5;
			// 
			// label57
			// 
			this.label57.Location = new System.Drawing.Point(282, 238);
			this.label57.Name = "label57";
			this.label57.Size = new System.Drawing.Size(80, 20);
			this.label57.Text = "End trace";
			// 
			// numericUpDown_end_trace
			// 
			this.numericUpDown_end_trace.Location = new System.Drawing.Point(364, 234);
			this.numericUpDown_end_trace.Minimum = new decimal(1);
			this.numericUpDown_end_trace.Name = "numericUpDown_end_trace";
			this.numericUpDown_end_trace.Size = new System.Drawing.Size(100, 20);
			this.numericUpDown_end_trace.TabIndex = 6;
			// 
			// button7
			// 
			this.button7.Location = new System.Drawing.Point(8, 270);
			this.button7.Name = "button7";
			this.button7.Size = new System.Drawing.Size(200, 23);
			this.button7.TabIndex = 7;
			this.button7.Text = "Write SEG-Y subrecord";
			this.button7.Click += new System.EventHandler(this.button7_Click);
			// 
			// Form1
			// 
			this.ClientSize = new System.Drawing.Size(560, 360);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.menuStrip1);
			this.MainMenuStrip = this.menuStrip1;
			this.Name = "Form1";
			this.Text = "SEGY";
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.tabPage2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_start_trace)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_end_trace)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void button2_Click(object sender, EventArgs e)
		{
			if (this.folderBrowserDialog2.ShowDialog() == DialogResult.OK)
			{
				this.textBox2.Text = this.folderBrowserDialog2.SelectedPath;
				this.listBox_sgyjp2.Items.Clear();
				this.listBox_sgyjp2.Items.AddRange(Directory.GetFiles(this.folderBrowserDialog2.SelectedPath, "*.jp2"));
			}
		}

		private void button7_Click(object sender, EventArgs e)
		{
			// With nothing selected there is no file to convert.
			if (this.listBox_sgyjp2.SelectedIndex < 0) return;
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
                    SEGYname = string.Concat(new object[] { "_subrecord_", this.dateTimePicker_min.Value.DayOfYear, "_", this.dateTimePicker_min.Value.ToString("HHmm"), "_", this.dateTimePicker_max.Value.DayOfYear, "_", this.dateTimePicker_max.Value.ToString("HHmm"), "_jp2.sgy" });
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
			// Clearing the list leaves nothing selected.
			if (this.listBox_sgyjp2.SelectedIndex < 0) return;
			this.jp2 = new JPEG2000_SEGY(this.listBox_sgyjp2.Items[this.listBox_sgyjp2.SelectedIndex].ToString());
			int traces = this.jp2.trace_headers.Length;
			this.no_time = JPEG2000_SEGY.get_number(this.jp2.trace_headers[0], 156, 2) == 0;
			this.dateTimePicker_min.Enabled = !this.no_time;
			this.dateTimePicker_max.Enabled = !this.no_time;
			if (!this.no_time)
			{
				this.dateTimePicker_min.Value = this.jp2.get_trace_time(0);
				this.dateTimePicker_max.Value = this.jp2.get_trace_time(traces - 1);
			}
			this.numericUpDown_start_trace.Maximum = traces;
			this.numericUpDown_end_trace.Maximum = traces;
			this.numericUpDown_start_trace.Value = 1;
			this.numericUpDown_end_trace.Value = traces;
		}

		/// <summary>
		/// Writes the selected traces of jp2 as big-endian SEG-Y with 4-byte IEEE float samples
		/// (format code 5): by time when the pickers are enabled, else by 1-based trace number.
		/// </summary>
		public void convert_jp2_to_sgy(string file, string outFile)
		{
			byte[] file_header = (byte[])this.jp2.file_header.Clone();
			file_header[3224] = 0;
			file_header[3225] = 5;
			using (BinaryWriter writer = new BinaryWriter(File.Create(outFile)))
			{
				writer.Write(file_header);
				for (int i = 0; i < this.jp2.trace_headers.Length; i++)
				{
					bool selected;
					if (this.dateTimePicker_max.Enabled)
					{
						DateTime time = this.jp2.get_trace_time(i);
						selected = time >= this.dateTimePicker_min.Value && time <= this.dateTimePicker_max.Value;
					}
					else
					{
						selected = i + 1 >= this.numericUpDown_start_trace.Value && i + 1 <= this.numericUpDown_end_trace.Value;
					}
					if (!selected) continue;
					writer.Write(this.jp2.trace_headers[i]);
					for (int j = 0; j < this.jp2.number_of_samples; j++)
					{
						byte[] sample = BitConverter.GetBytes((float)this.jp2.samples[j * this.jp2.number_of_traces + i]);
						Array.Reverse(sample);
						writer.Write(sample);
					}
				}
			}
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
