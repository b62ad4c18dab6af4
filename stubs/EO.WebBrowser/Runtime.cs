// Stand-in for EO.Base: the runtime's exception event, raised by the engine (never here).
using System;

namespace EO.Base
{
    public delegate void ExceptionEventHandler(object sender, ExceptionEventArgs e);

    public class ExceptionEventArgs : EventArgs
    {
        public Exception ErrorException { get; }
    }

    public static class Runtime
    {
        public static event ExceptionEventHandler Exception;
    }
}
