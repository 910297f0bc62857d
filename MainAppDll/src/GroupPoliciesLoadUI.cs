using System.Runtime.InteropServices;

namespace MainAppDll
{
    /// <summary>
    /// Mirrors the Win32 MINMAXINFO layout, so fields must keep this exact order and type for
    /// marshalling to read it correctly.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MINMAXINFO
    {
        /// <summary>
        /// Position Reserved.
        /// </summary>
        public POINT ptReserved;

        /// <summary>
        /// Maximized size of the window.
        /// </summary>
        public POINT ptMaxSize;

        /// <summary>
        /// Position of the left corner of the maximized window.
        /// </summary>
        public POINT ptMaxPosition;

        /// <summary>
        /// Minimum size of the window.
        /// </summary>
        public POINT ptMinTrackSize;

        /// <summary>
        /// Maximum size of the window.
        /// </summary>
        public POINT ptMaxTrackSize;
    }

    /// <summary>
    /// Values are passed unchanged to the Win32 monitor lookup, so each number must stay as
    /// defined.
    /// </summary>
    internal enum MonitorOptions : uint
    {
        /// <summary>
        /// Return NULL.
        /// </summary>
        MONITOR_DEFAULTTONULL = 0x0,

        /// <summary>
        /// Return the primary display monitor.
        /// </summary>
        MONITOR_DEFAULTTOPRIMARY = 0x00000001,

        /// <summary>
        /// Return the monitor that is closest to the given rectangle.
        /// </summary>
        MONITOR_DEFAULTTONEAREST = 0x00000002
    }

    /// <summary>
    /// Undocked is the first member, so it is the default value of an uninitialized field.
    /// </summary>
    public enum WindowDockPosition
    {
        /// <summary>
        /// The window is not docked.
        /// </summary>
        Undocked,

        /// <summary>
        /// The window is currently docked on the left.
        /// </summary>
        Left,

        /// <summary>
        /// The window is currently docked on the right.
        /// </summary>
        Right
    }
}
