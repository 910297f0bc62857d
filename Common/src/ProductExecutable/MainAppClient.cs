/*
 * Stops a given desktop application by first asking its main windows to close and, if it is still
 * running right after, killing its process tree with taskkill.
 */
using Common.Process;

namespace Common.ProductExecutable
{
    public class MainAppClient
    {
        public void KillProcess()
        {
            if (new ProcessExistsComputer().ExistsProcess("browserpasswordinspector.exe"))
            {
                new WindowsGuiApp_GentleCloser().TryCloseApp("browserpasswordinspector.exe");
            }
            if (new ProcessExistsComputer().ExistsProcess("browserpasswordinspector.exe"))
            {
                new ProcessKiller().KillProcessTree_UsingTaskkillexe("browserpasswordinspector.exe");
            }
        }
    }
}
