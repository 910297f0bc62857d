using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Pinvoke
{
    public static class Kernel32Dll
    {
        public static class NativeMethods
        {
            [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            [return: MarshalAs(UnmanagedType.Bool)]
            public static extern bool SetDllDirectory(string lpPathName);

            [DllImport("kernel32.dll")]
            public static extern IntPtr GetConsoleWindow();

            /// <summary>
            /// nameType 2 is ComputerNameDnsDomain. nSize is the buffer's size in chars on entry, and the
            /// length of the name without its ending NUL on success.
            /// </summary>
            [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            [return: MarshalAs(UnmanagedType.Bool)]
            public static extern bool GetComputerNameEx(int nameType, StringBuilder lpBuffer, ref uint nSize);
        }
    }

    public static class User32Dll
    {
        public static class NativeMethods
        {
            [DllImport("user32.dll")]
            [return: MarshalAs(UnmanagedType.Bool)]
            public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
        }
    }
}
