/*
 * Removes the current directory from this process's DLL search order by passing an empty string to
 * SetDllDirectory.
 */
using Pinvoke;

namespace Common.Security
{
    public class SecurityMitigation_DoNotLoadDllFromPwd
    {
        public void Enable()
        {
            Kernel32Dll.NativeMethods.SetDllDirectory(string.Empty);
        }
    }
}
