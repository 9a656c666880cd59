/*
 * Turns the parameters the dialog service passes to OnDialogOpened into bindable values: the
 * title, a FlowDocument built from the Markdown message, an optional icon with its brush, whether
 * Cancel is shown and which button is the default. None of the properties raise change
 * notification, so a binding sees only what they hold when it first reads them. The two commands
 * close the dialog by raising RequestClose with a ButtonResult.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using OfficeToolPlus.Core.Notification;
using OfficeToolPlus.Functions;
using Prism.Commands;
using Prism.Services.Dialogs;

namespace OfficeToolPlus.Modules.Notification
{
    /// <summary>
    /// One message, rendered from its Markdown; OK answers Yes, Cancel answers Cancel.
    /// </summary>
    public class NotificationDialogViewModel : IDialogAware
    {
        private DelegateCommand? _okCommand;
        private DelegateCommand? _cancelCommand;

        public string Title { get; private set; } = string.Empty;

        public event Action<IDialogResult>? RequestClose;

        public FlowDocument Message { get; private set; } = new();

        public Geometry? Icon { get; private set; }

        public Brush? IconBrush { get; private set; }

        public Visibility CancelVisibility { get; private set; } = Visibility.Collapsed;

        public bool IsOKDefault { get; private set; }

        public bool IsCancelDefault { get; private set; }

        /// <summary>
        /// Created on first read and reused after that; if nothing has subscribed to RequestClose,
        /// executing it does nothing.
        /// </summary>
        public DelegateCommand OKCommand =>
            _okCommand ??= new DelegateCommand(() => RequestClose?.Invoke(new DialogResult(ButtonResult.Yes)));

        public DelegateCommand CancelCommand =>
            _cancelCommand ??= new DelegateCommand(() => RequestClose?.Invoke(new DialogResult(ButtonResult.Cancel)));

        public void OnDialogOpened(DialogParameters parameters)
        {
            Title = (string)parameters["caption"];
            // The block that GetParagraph returns becomes the only block of a new document.
            Message = new FlowDocument(new MarkdownReader((string)parameters["message"]).GetParagraph());
            var icon = (NMessageIcon)parameters["icon"];
            if (icon != NMessageIcon.None)
            {
                // The key is the enum member's name plus "Icon", so Error looks up "ErrorIcon". A
                // missing resource, or one that is not a Geometry, leaves Icon null, and so does
                // None, since None skips this block.
                Icon = Application.Current.TryFindResource(icon + "Icon") as Geometry;
                IconBrush = Application.Current.TryFindResource(icon == NMessageIcon.Error ? "Error.Color" : "Accent.Color") as Brush;
            }

            if ((NButtons)parameters["buttons"] == NButtons.OkCancel) CancelVisibility = Visibility.Visible;
            // Exactly one of the two defaults is true: Cancel when it is asked for, otherwise OK,
            // even when the Cancel button is hidden.
            IsCancelDefault = (NNormalButton)parameters["normalButton"] == NNormalButton.Cancel;
            IsOKDefault = !IsCancelDefault;
        }
    }
}
