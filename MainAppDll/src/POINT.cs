using System.Runtime.InteropServices;

namespace MainAppDll
{
    /// <summary>
    /// Mirrors the Win32 POINT layout, used inside MINMAXINFO.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int x;

        public int y;
    }
}
