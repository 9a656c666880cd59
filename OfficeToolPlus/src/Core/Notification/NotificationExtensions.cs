using System;
using Prism.Services.Dialogs;

namespace OfficeToolPlus.Core.Notification
{
    public enum NMessageIcon
    {
        None,

        Information,

        Question,

        Error
    }

    public enum NButtons
    {
        OK,

        OkCancel
    }

    /// <summary>
    /// The button that answers Enter.
    /// </summary>
    public enum NNormalButton
    {
        OK,

        Cancel
    }

    /// <summary>
    /// Shows a message in the notification dialog. The OK button closes it with ButtonResult.Yes,
    /// Cancel with ButtonResult.Cancel, and closing the window otherwise gives ButtonResult.None.
    /// </summary>
    public static class NotificationExtensions
    {
        public const string DialogName = "NotificationDialog";

        /// <summary>
        /// Waits until the user closes the message, so a caller that exits next still shows it.
        /// </summary>
        public static void ShowNotification(this IDialogService dialogService, string caption, string message,
            NMessageIcon icon = NMessageIcon.None)
        {
            dialogService.ShowNotification(caption, message, true, icon, NButtons.OK, NNormalButton.OK, null);
        }

        /// <summary>
        /// A modal message returns after the callback has run; otherwise it returns at once.
        /// </summary>
        public static void ShowNotification(this IDialogService dialogService, string caption, string message,
            bool isModal, NMessageIcon icon, NButtons buttons, NNormalButton normalButton,
            Action<IDialogResult>? callback)
        {
            var parameters = new DialogParameters
            {
                { "caption", caption },
                { "message", message },
                { "icon", icon },
                { "buttons", buttons },
                { "normalButton", normalButton }
            };
            if (isModal) dialogService.ShowDialog(DialogName, parameters, callback);
            else dialogService.Show(DialogName, parameters, callback);
        }
    }
}
