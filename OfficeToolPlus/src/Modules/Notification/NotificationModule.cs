/*
 * Registers the notification dialog's view and view model under NotificationExtensions.DialogName.
 * Once the modules are initialised, it subscribes to PopMessageSentEvent and shows each message
 * through that dialog.
 */
using System.Windows;
using OfficeToolPlus.Core.Events.PopMessage;
using OfficeToolPlus.Core.Notification;
using OfficeToolPlus.Views;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Services.Dialogs;

namespace OfficeToolPlus.Modules.Notification
{
    public class NotificationModule : IModule
    {
        /// <summary>
        /// Each pop message is shown in the notification dialog on the UI thread, without waiting
        /// for the user.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
            var dialogService = containerProvider.Resolve<IDialogService>();
            // Dispatcher.Invoke blocks the publishing thread until ShowNotification returns on the
            // UI thread. An Error kind gets the error icon and any other kind gets the information
            // icon, each with a single OK button as the default.
            containerProvider.Resolve<IEventAggregator>().GetEvent<PopMessageSentEvent>().Subscribe(message =>
                Application.Current.Dispatcher.Invoke(() => dialogService.ShowNotification(message.Caption,
                    message.Message, false,
                    message.MessageKind == PopMessageIcon.Error ? NMessageIcon.Error : NMessageIcon.Information,
                    NButtons.OK, NNormalButton.OK, null)));
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterDialog<NotificationDialog, NotificationDialogViewModel>(NotificationExtensions.DialogName);
        }
    }
}
