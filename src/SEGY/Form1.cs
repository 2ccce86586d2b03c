/*
 * Sets up the main window's native and process state for a SEG-Y processing tool. Both
 * constructors build the designer controls, prepend the executable's folder to the process PATH,
 * create the HTML help object from that folder, and allocate three native SEG-Y objects through
 * NativeMethods. Those objects are a batch input file plus a file and a trace for the single-trace
 * (SP_) view. The form owns these raw pointers until release_resources frees them and nulls the
 * fields. The many designer fields are shared by event handlers kept in other parts of this
 * partial class.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;

using Steema.TeeChart;
using Steema.TeeChart.Styles;


namespace SEGY
{
    public unsafe partial class Form1 : Form
    {        public bool batchjob;
        /// <summary>
        /// Native SEG-Y input object used by batch processing; allocated and constructed in each
        /// constructor, released only by release_resources.
        /// </summary>
        public CSegyFileIn* input_segy;
        public JPEG2000_SEGY jp2   ;
        /// <summary>
        /// Set to false in both constructors; other parts of the form can raise it to stop a
        /// running job.
        /// </summary>
        public bool cancel_job;
        public bool no_time   ;
        public string instrument_type  ;
        public string data_type;
        public string expedition_id  ;
        public string exped_cd;
        public double errordb, tmp1, tmp2;

        /// <summary>
        /// Filled in by SetCommandPath; the help object is built from it, so SetCommandPath must
        /// run before help is created.
        /// </summary>
        public string application_directory;

        /// <summary>
        /// Trace index for the single-trace view, reset to 0 at construction.
        /// </summary>
        public int SP_trace_number;
        /// <summary>
        /// Separate native SEG-Y file for the single-trace view, so browsing one trace does not
        /// disturb input_segy.
        /// </summary>
        public CSegyFileIn* SP_segy;
        public CSegyTrace* SP_trace;
        /// <summary>
        /// Both SP_ flags start false in the constructors; nothing is open until a file is chosen
        /// for the single-trace view.
        /// </summary>
        public bool SP_changed_file;
        public bool SP_file_open;
        public string SP_file_name;

        public ProcessingHelp.htmlhelp help;

        private TabControl tabControl1;
        private TabPage Main;
        private TabPage tabPage2;
        private BackgroundWorker backgroundWorker_prescan;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel toolStripStatusLabel;
        private ToolStripProgressBar toolStripProgressBar;
        private Label label1;
        private Label label3;
        private Panel panel1;
        private Label label4;
        private Label label2;
        private Label label5;
        private TextBox text_scientist;
        private Label label6;
        private ComboBox comboBox_instrument_type;
        private TextBox text_instrument_comments;
        private Label label8;
        private TextBox text_expedition_comments;
        private Label label9;
        private Label label11;
        private Label label10;
        private Button button_cancel;
        private Button button_start;
        private Label label_convert_to_jpeg2000;
        private Label label_transcribe;
        private Label label_prescan;
        private Label label_input_file;
        private BackgroundWorker backgroundWorker_transcribe_segy;
        private BackgroundWorker backgroundWorker_convert_to_jpeg2000;
        private Label label13;
        private NumericUpDown numericUpDown_prescribed_compression_ratio;
        private Label label16;
        private Label label_calculated_bits_sample;
        private Label label15;
        private NumericUpDown numericUpDown_bits_per_sample;
        private Label label14;
        private Label label_calculate_RMS_error;
        private CheckBox checkBox1;
        private NumericUpDown numericUpDown_quality_layers;
        private Label label17;
        private Button button_clear_input_listbox;
        private Button button_clear_selected;
        private Process process1;
        private CheckBox checkBox_auto_file_name;
        private BackgroundWorker backgroundWorker_rms_error;
        private CheckBox checkBox_create_thumbnail;
        private CheckBox checkBox_reversible;
        private TabPage tabPage1;
        private NumericUpDown numericUpDownHiEnd;
        private NumericUpDown numericUpDownLoEnd;
        private CheckBox checkBox_prefilter_trace;
        private Label label19;
        private Label label12;
        private Label label20;
        private Button button2;
        private ListBox listBox_sgyjp2;
        private TextBox textBox2;
        private Label label21;
        private FolderBrowserDialog folderBrowserDialog1;
        private Process process2;
        private FolderBrowserDialog folderBrowserDialog2;
        private CheckBox checkBox_calculate_envelope;
        private Label label7;
        private NumericUpDown numericUpDown_envelope_ratio;
        private ComboBox comboBox_data_type;
        private Label label18;
        private ComboBox comboBox1;
        private TabPage tabPage3;
        private Button button_get_next_segy_file;
        private Label label_current_segy_file;
        private Button button_see_single_trace;
        private TChart tChart1;
        private Button button_compute_single_spectra;
        private FastLine fastLine1;
        private Button button_compute_stacked_spectra;
        private NumericUpDown numericUpDown_hi_cut;
        private NumericUpDown numericUpDown_lo_cut;
        private Panel panel2;
        private Commander commander1;
        private Editor editor1;
        private Label label24;
        private Label label23;
        private Label label22;
        private NumericUpDown numericUpDown_taper;
        private Button button3;
        private Button button1;
        private FastLine fastLine2;
        private Label label25;
        private BackgroundWorker backgroundWorker1;
        private NumericUpDown numericUpDown_clipping;
        private Button button4;
        private Label label26;
        private NumericUpDown numericUpDown_taper2;
        private NumericUpDown numericUpDown_SP_envelope_exponent;
        private Label label27;
        private Label label54;
        private Label label55;
        private NumericUpDown numericUpDown_SEGY_clipping;
        private Label label28;
        private Label label29;
        private Label label30;
        private NumericUpDown numericUpDown1;
        private Label label31;
        private NumericUpDown numericUpDown2;
        private CheckBox checkBox2;
        private Label label32;
        private Label label33;
        private NumericUpDown numericUpDown3;
        private NumericUpDown numericUpDown4;
        private CheckBox checkBox3;
        private CheckBox checkBox4;
        private CheckBox checkBox5;
        private Label label34;
        private CheckBox checkBox6;
        private NumericUpDown numericUpDown5;
        private Label label35;
        private NumericUpDown numericUpDown6;
        private Label label36;
        private Label label37;
        private Label label38;
        private NumericUpDown numericUpDown7;
        private Label label39;
        private Label label40;
        private Label label41;
        private Label label42;
        private Label label43;
        private Label label44;
        private Panel panel3;
        private ComboBox comboBox2;
        private ComboBox comboBox3;
        private Label label45;
        private CheckBox checkBox7;
        private Button button5;
        private Button button6;
        private Label label46;
        private Label label47;
        private TextBox textBox3;
        private Label label48;
        private TextBox textBox4;
        private Label label49;
        private ComboBox comboBox4;
        private TextBox textBox5;
        private Label label50;
        private Label label51;
        private Label label52;
        private Label label53;
        private CheckBox checkBox_half_wave_rectified;
        private ToolStripMenuItem helpToolStripMenuItem1;
        private CheckBox checkBox_show_histograms;
        private CheckBox checkBox_make_local_copy;
        private BindingSource bindingSource1;
        private DateTimePicker dateTimePicker_min;
        private DateTimePicker dateTimePicker_max;
        private Button button7;
        private Label label58;
        private Label label57;
        private Label label56;
        private NumericUpDown numericUpDown_end_trace;
        private NumericUpDown numericUpDown_start_trace;
        private Label label59;
        private Label label60;
        private ToolStripMenuItem toolStripMenuItem1;
        private ToolStripMenuItem toolStripMenuItem2;
        private ToolStripTextBox toolStripTextBox1;
        private TextBox textBox1;
        private CheckBox checkBox_flip_amplitudes;
        private ListBox listBox_input_files;
        private OpenFileDialog openFileDialog1;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem openToolStripMenuItem;
        private ToolStripMenuItem exitToolStripMenuItem;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem exitToolStripMenuItem1;
        private IContainer components;

        /// <summary>
        /// Records the folder holding the executable and puts it at the front of the PATH variable
        /// for this process. Anything later resolved through PATH, such as DLLs or launched
        /// programs, is then searched there first. Example: executable in folder D with PATH "A;B"
        /// gives "D;A;B". Each call prepends again, so the folder can appear more than once.
        /// </summary>
        public void SetCommandPath(){
             // Element 0 of the command-line arguments is the program path; GetDirectoryName
             // strips the file name to leave its folder.
             string directory = System.IO.Path.GetDirectoryName(Environment.GetCommandLineArgs()[0]);
             application_directory = directory;

             // If PATH is not set, pvar is null, and C# concatenation treats null as empty, giving
             // "D;".
             string pvar = System.Environment.GetEnvironmentVariable("path");

             directory = directory + ";" + pvar;

             // SetEnvironmentVariable changes only this process's environment, not the user's or
             // system's settings.
             System.Environment.SetEnvironmentVariable("path", directory);
             
        }

        /// <summary>
        /// Allocates a fixed 624-byte native block and constructs a CSegyFileIn in place. It
        /// returns null if the allocation returned null. If the constructor call throws, the
        /// finally block frees the block so it does not leak, and the exception still propagates.
        /// </summary>
        private static CSegyFileIn* CreateSegyFileIn()
        {
            CSegyFileIn* memory = (CSegyFileIn*)NativeMethods.allocate(624u);
            if (memory == null) return null;
            bool constructed = false;
            try
            {
                // The constructor's returned pointer is used as the result; the flag is set only
                // after it returns, so a throw leaves constructed false.
                CSegyFileIn* result = NativeMethods.construct_segy_file_in(memory);
                constructed = true;
                return result;
            }
            finally
            {
                // Frees only when construction did not complete; on success the caller owns the
                // block.
                if (!constructed) NativeMethods.free(memory);
            }
        }

        /// <summary>
        /// Same allocate-then-construct pattern as CreateSegyFileIn, with a 96-byte block holding a
        /// CSegyTrace.
        /// </summary>
        private static CSegyTrace* CreateSegyTrace()
        {
            CSegyTrace* memory = (CSegyTrace*)NativeMethods.allocate(96u);
            if (memory == null) return null;
            bool constructed = false;
            try
            {
                CSegyTrace* result = NativeMethods.construct_segy_trace(memory);
                constructed = true;
                return result;
            }
            finally
            {
                if (!constructed) NativeMethods.free(memory);
            }
        }

        /// <summary>
        /// InitializeComponent must run first so listBox_input_files and comboBox1 exist before
        /// they are touched below.
        /// </summary>
        public Form1(string [] args)
        {
            
            InitializeComponent();
            
            // Must precede the help construction, which reads application_directory.
            SetCommandPath( );

             help = new ProcessingHelp.htmlhelp(application_directory, "SegyJp2.htm", "SegyJp2 Version 1.0");
             listBox_input_files.Items.Clear();
             
           // Three native objects are created here and stay owned by the form until
           // release_resources frees them.
           input_segy = CreateSegyFileIn();
           cancel_job = false;
           SP_trace_number = 0;
           SP_segy = CreateSegyFileIn();
           SP_trace = CreateSegyTrace();
           SP_file_open = false;
           SP_changed_file = false;
            
          
           // Selects the first designer-defined entry as the initial text; an empty Items list
           // would throw ArgumentOutOfRangeException here.
           comboBox1.Text =  comboBox1.Items[0].ToString();

           // Only this constructor sets batchjob explicitly; the parameterless one leaves it at
           // its default of false.
           batchjob = false;
         
        }


        /// <summary>
        /// Performs the same setup as the argument constructor. SetCommandPath runs both before and
        /// after the native allocations, so the executable folder ends up at the front of PATH
        /// twice.
        /// </summary>
        public Form1()
        {
            InitializeComponent();
            SetCommandPath();
            help = new ProcessingHelp.htmlhelp(application_directory, "SegyJp2.htm", "SegyJp2 Version 1.0");
            listBox_input_files.Items.Clear();
            
            input_segy = CreateSegyFileIn();
            cancel_job = false;
            SP_trace_number = 0;
            SP_segy = CreateSegyFileIn();
            SP_trace = CreateSegyTrace();
            SP_file_open = false;
            SP_changed_file = false;
            comboBox1.Text = comboBox1.Items[0].ToString();
            

            // The second prepend leaves the PATH order unchanged, because the same folder is
            // already at the front.
            SetCommandPath();

        }

        /// <summary>
        /// Disposes the designer components, then frees the three native blocks allocated in the
        /// constructors. Nulling the pointers afterwards means a repeated call passes null to free
        /// rather than a freed address.
        /// </summary>
        private void release_resources()
        {
            DisposeComponents();
            NativeMethods.free(input_segy);
            NativeMethods.free(SP_segy);
            NativeMethods.free(SP_trace);
            // Mono's Application.Exit after an unhandled error disposes the form twice.
            input_segy = null;
            SP_segy = null;
            SP_trace = null;
        }

        /// <summary>
        /// components can be null when the designer created no container, hence the check before
        /// Dispose.
        /// </summary>
        private void DisposeComponents()
        {
            if (components != null)
            {
                components.Dispose();
            }
        }
    }
}
