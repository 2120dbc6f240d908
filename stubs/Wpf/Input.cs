// Stand-in for WPF's mouse cursor (WPF does not run here): the override cursor only holds a value.
namespace System.Windows.Input
{
    public class Cursor
    {
    }

    public static class Cursors
    {
        public static Cursor Wait { get; } = new Cursor();
    }

    public static class Mouse
    {
        public static Cursor OverrideCursor { get; set; }
    }
}
