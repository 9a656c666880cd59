using System.Windows;
using System.Windows.Shell;

namespace OfficeToolPlus.Core
{
    public static class TaskbarInfoApplicator
    {
        public static void SetTaskbarItemInfo(Window? window, TaskbarItemInfo info)
        {
            if (window != null) window.TaskbarItemInfo = info;
        }
    }
}
