// Stand-in for WPF's MessageBox (WPF does not run here): it writes its text to the console and answers OK.
using System;

namespace System.Windows
{
    public enum MessageBoxButton { OK }

    public enum MessageBoxImage { Error }

    public enum MessageBoxResult { OK }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            Console.WriteLine(messageBoxText);
            return MessageBoxResult.OK;
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            Console.WriteLine(caption + ": " + messageBoxText);
            return MessageBoxResult.OK;
        }
    }
}
