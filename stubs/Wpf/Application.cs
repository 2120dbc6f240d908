// Stand-in for WPF's Application and Dispatcher (WPF does not run here): only the members
// this code calls. There is no UI thread, so Invoke runs the delegate at once.
using System;

namespace System.Windows
{
    public class Application
    {
        /// <summary>
        /// Always set here. In WPF it is null until an Application is created.
        /// </summary>
        public static Application Current { get; } = new Application();

        public Threading.Dispatcher Dispatcher { get; } = new Threading.Dispatcher();
    }
}

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        public void Invoke(Action callback)
        {
            callback();
        }

        public object Invoke(Delegate method, params object[] args)
        {
            return method.DynamicInvoke(args);
        }
    }
}

// Named only by `using` lines of the models.
namespace System.Windows.Controls { }
namespace System.Windows.Media.Animation { }
namespace System.Media { }
