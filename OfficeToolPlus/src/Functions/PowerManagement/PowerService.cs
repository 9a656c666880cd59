/*
 * Logs off, reboots or shuts down Windows through the WMI Win32Shutdown method, with each public
 * method passing its own flag to one shared helper.
 */
using System.Management;

namespace OfficeToolPlus.Functions.PowerManagement
{
    public class PowerService : IPowerService
    {
        private static void PowerControlSet(int flag)
        {
            ManagementClass managementClass = new ManagementClass("Win32_OperatingSystem");
            managementClass.Get();
            // Privileges must be enabled on the scope, because shutting down requires the shutdown
            // privilege.
            managementClass.Scope.Options.EnablePrivileges = true;
            ManagementBaseObject methodParameters = managementClass.GetMethodParameters("Win32Shutdown");
            methodParameters["Flags"] = flag;
            methodParameters["Reserved"] = 0;
            // The same parameters are sent to each instance the class returns.
            foreach (ManagementObject instance in managementClass.GetInstances())
            {
                instance.InvokeMethod("Win32Shutdown", methodParameters, null);
            }
        }

        public void LogOff()
        {
            PowerControlSet(0);
        }

        public void Reboot()
        {
            PowerControlSet(2);
        }

        public void Shutdown()
        {
            PowerControlSet(1);
        }
    }
}
