// Stand-in for WPF's SaveFileDialog (WPF does not run here): it keeps the file name it was given,
// says it on the console, answers true, and OpenFile creates that file.
using System;
using System.IO;

namespace Microsoft.Win32
{
    public class SaveFileDialog
    {
        public string FileName { get; set; }
        public string Filter { get; set; }
        public int FilterIndex { get; set; }
        public bool RestoreDirectory { get; set; }

        public bool? ShowDialog()
        {
            Console.WriteLine("Save file: " + FileName);
            return true;
        }

        public Stream OpenFile()
        {
            return File.Create(FileName);
        }
    }
}
