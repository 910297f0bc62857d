using System.Runtime.InteropServices;
using System.Text;
using Logging.Api;
using Pinvoke;

namespace Common.ActiveDirectory
{
    public class ComputerDomainNameGetter
    {
        const int ComputerNameDnsDomain = 2;

        /// <summary>
        /// The DNS domain of this computer, e.g. "somewhat.net"; empty when it has none or cannot be read.
        /// </summary>
        public string GetComputerDomainName()
        {
            StringBuilder buffer = new StringBuilder(256);
            uint size = (uint)buffer.Capacity;
            if (!Kernel32Dll.NativeMethods.GetComputerNameEx(ComputerNameDnsDomain, buffer, ref size))
            {
                Logger.Error($"GetComputerNameEx failed. Error {Marshal.GetLastWin32Error()}.");
                return string.Empty;
            }

            return buffer.ToString();
        }

        static readonly ILogger Logger = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
