/*
 * Notification view whose GoToPage command opens the string parameter through the shell's default
 * handler. The empty catch silently swallows any failure to launch, such as an empty or invalid
 * target, so the view stays open without an error.
 */
using OfficeToolPlus.Modules.Notification;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
namespace OfficeToolPlus.Views
{
    public partial class NotificationDialog
    {
        public NotificationDialog()
        {
            InitializeComponent();
            CommandBindings.Add(new CommandBinding(NavigationCommands.GoToPage, delegate (object sender, ExecutedRoutedEventArgs e)
            {
                try
                {
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = (string)e.Parameter,
                        UseShellExecute = true
                    });
                }
                catch
                {
                }
            }));
        }
    }
}
