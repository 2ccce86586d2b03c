namespace ProcessingHelp
{
    /// <summary>
    /// The program's help: the folder it is found in, the help file and the title to show it under.
    /// </summary>
    public class htmlhelp
    {
        public string help_directory;
        public string help_file;
        public string title;

        public htmlhelp(string directory, string file, string help_title)
        {
            help_directory = directory;
            help_file = file;
            title = help_title;
        }
    }
}
