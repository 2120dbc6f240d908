// Stand-in for WPF's SaveFileDialog (WPF does not run here): it takes the file name it was given,
// as a full path the way the real dialog answers it, says it on the console, answers true,
// and OpenFile creates that file.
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
            FileName = Path.GetFullPath(FileName);
            Console.WriteLine("Save file: " + FileName);
            return true;
        }

        public Stream OpenFile()
        {
            return File.Create(FileName);
        }
    }
}
