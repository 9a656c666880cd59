/*
 * Backs a dialog that shows a message or asks for one line of input. The view binds to its
 * properties and commands. Each constructor stores the window, sets the title and body, then picks
 * the icon, which buttons show and which one gets focus. SwitchButton runs before
 * SwitchNormalButton, so the normal button's focus flag is added on top of whatever the layout
 * already set. Every Yes, No, OK, Cancel and close command records a QMResult and then closes the
 * stored window. The caller reads Result once the window has closed.
 */
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.ObjectModel;
using System.Media;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using OfficeToolPlus.Functions.MsgBox;
using OfficeToolPlus.Views;

namespace OfficeToolPlus.ViewModels
{
    public class QMessageBoxViewModel : BindableBase
    {
        /// <summary>
        /// Starts at zero and becomes 1 in ExecuteWindowLoaded when system drop shadows are off.
        /// </summary>
        private Thickness _windowThickness = new(0);

        /// <summary>
        /// FlowDirection is an enum, so this copies the value AppData holds when the view model is
        /// created.
        /// </summary>
        private FlowDirection _appFlowDirection =
            AppData.AppFlowDirection;

        private DelegateCommand _windowLoaded;
        /// <summary>
        /// All four buttons start collapsed, and SwitchButton reveals only the ones for the chosen
        /// layout.
        /// </summary>
        private Visibility _yesButtonVisibility = Visibility.Collapsed;
        private Visibility _noButtonVisibility = Visibility.Collapsed;
        private Visibility _okButtonVisibility = Visibility.Collapsed;
        private Visibility _cancelButtonVisibility = Visibility.Collapsed;
        /// <summary>
        /// All focus flags start false. Only SwitchButton and SwitchNormalButton set them, and
        /// neither ever clears one.
        /// </summary>
        private bool _yesButtonFocused;
        private bool _noButtonFocused;
        private bool _okButtonFocused;
        private bool _cancelButtonFocused;

        /// <summary>
        /// The window that every command closes.
        /// </summary>
        private readonly QMessageBox _view;
        private Visibility _titleIconVisibility = Visibility.Collapsed;
        private Geometry _titleIcon;
        private SolidColorBrush _titleIconBrush;
        private string _titleText = string.Empty;
        private string _messageContent = string.Empty;
        /// <summary>
        /// Only the Paragraph constructor fills this. The string constructors leave it empty and
        /// use MessageContent instead.
        /// </summary>
        private ObservableCollection<RichTextBox> _messagePanel = new();
        /// <summary>
        /// Visibility.Visible is the enum's default value, so the message area shows unless the
        /// input constructor collapses it.
        /// </summary>
        private Visibility _messageBoxVisibility;
        private Visibility _inputBoxVisibility = Visibility.Collapsed;
        private bool _inputBoxFocused;
        private string _inputValueName = string.Empty;
        private string _inputValue = string.Empty;
        private DelegateCommand<KeyEventArgs> _inputKeyDown;
        private DelegateCommand _yesCommand;
        private DelegateCommand _noCommand;
        private DelegateCommand _okCommand;
        private DelegateCommand _cancelCommand;
        private DelegateCommand _closeWindow;

        public QMessageBoxViewModel(QMessageBox view, string caption, string content, QMIcon icon, QMButton button,
            QMNormalButton normalButton)
        {
            _view = view;

            TitleText = caption;
            MessageContent = content;
            SwitchIcons(icon);
            SwitchButton(button);
            SwitchNormalButton(normalButton);
        }

        /// <summary>
        /// A duration of zero or less behaves exactly like the constructor above, with no timer.
        /// </summary>
        public QMessageBoxViewModel(QMessageBox view, string caption, string content, QMIcon icon, QMButton button,
            QMNormalButton normalButton, TimeSpan duration)
        {
            _view = view;

            TitleText = caption;
            MessageContent = content;
            SwitchIcons(icon);
            SwitchButton(button);
            SwitchNormalButton(normalButton);

            if (duration.TotalMilliseconds > 0)
            {
                // Sleeps on a pool thread and then marshals to the UI thread, because the commands
                // close a window. For example, with a duration of 5 seconds and normalButton OK,
                // OKCommand runs after 5 seconds and Result becomes OK. Any normalButton outside
                // the four cases below leaves the dialog open.
                Task.Run(() =>
                {
                    Thread.Sleep(duration);
                    // Invoke blocks the pool thread until the command has finished on the UI
                    // thread.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        switch (normalButton)
                        {
                            case QMNormalButton.Yes:
                                YesCommand.Execute();
                                break;

                            case QMNormalButton.No:
                                NoCommand.Execute();
                                break;

                            case QMNormalButton.OK:
                                OKCommand.Execute();
                                break;

                            case QMNormalButton.Cancel:
                                CancelCommand.Execute();
                                break;
                        }
                    });
                });
            }
        }

        public QMessageBoxViewModel(QMessageBox view, string caption, Paragraph content, QMIcon icon, QMButton button,
            QMNormalButton normalButton)
        {
            _view = view;

            // MessageContent stays empty on this path, and the body lives only in MessagePanel.
            TitleText = caption;
            RichTextBox messageContent = new()
            {
                Padding = new Thickness(0)
            };

            // Clearing first makes the supplied paragraph the only block in the document. A WPF
            // Paragraph can belong to only one document, so passing one already placed elsewhere
            // throws.
            messageContent.Document.Blocks.Clear();
            messageContent.Document.Blocks.Add(content);
            MessagePanel.Add(messageContent);

            SwitchIcons(icon);
            SwitchButton(button);
            SwitchNormalButton(normalButton);
        }

        /// <summary>
        /// Shows no icon, uses the Yes/No layout and calls no SwitchNormalButton, so neither button
        /// is marked for focus. Setting InputBoxVisibility to Visible instead marks the input box
        /// focused through its setter.
        /// </summary>
        public QMessageBoxViewModel(QMessageBox view, string caption, string valueName)
        {
            _view = view;

            TitleText = caption;
            InputValueName = valueName;
            SwitchButton(QMButton.YesNo);

            MessageBoxVisibility = Visibility.Collapsed;
            InputBoxVisibility = Visibility.Visible;
        }

        /// <summary>
        /// Question plays no sound, while Info, Warning and Error each play a system sound. Warning
        /// reuses the InfoIcon geometry with the Warning colour. Any other icon value leaves the
        /// title icon collapsed. The as casts give null when a resource key is missing or holds
        /// another type.
        /// </summary>
        private void SwitchIcons(QMIcon icon)
        {
            switch (icon)
            {
                case QMIcon.Question:
                    TitleIcon = Application.Current.Resources["QuestionIcon"] as Geometry;
                    TitleIconBrush = Application.Current.Resources["QuestionIcon.Color"] as SolidColorBrush;
                    TitleIconVisibility = Visibility.Visible;
                    break;

                case QMIcon.Info:
                    TitleIcon = Application.Current.Resources["InfoIcon"] as Geometry;
                    TitleIconBrush = Application.Current.Resources["InfoIcon.Color"] as SolidColorBrush;
                    TitleIconVisibility = Visibility.Visible;
                    SystemSounds.Asterisk.Play();
                    break;

                case QMIcon.Warning:
                    TitleIcon = Application.Current.Resources["InfoIcon"] as Geometry;
                    TitleIconBrush = Application.Current.Resources["Warning.Color"] as SolidColorBrush;
                    TitleIconVisibility = Visibility.Visible;
                    SystemSounds.Exclamation.Play();
                    break;

                case QMIcon.Error:
                    TitleIcon = Application.Current.Resources["ErrorIcon"] as Geometry;
                    TitleIconBrush = Application.Current.Resources["ErrorIcon.Color"] as SolidColorBrush;
                    TitleIconVisibility = Visibility.Visible;
                    SystemSounds.Hand.Play();
                    break;
            }
        }

        /// <summary>
        /// OK and any unlisted value both show OK and focus it. OKCancel and YesNo set no focus
        /// here, so their focus comes only from SwitchNormalButton.
        /// </summary>
        private void SwitchButton(QMButton button)
        {
            switch (button)
            {
                case QMButton.OK:
                    OKButtonVisibility = Visibility.Visible;
                    OKButtonFocused = true;
                    break;

                case QMButton.OKCancel:
                    OKButtonVisibility = Visibility.Visible;
                    CancelButtonVisibility = Visibility.Visible;
                    break;

                case QMButton.YesNo:
                    YesButtonVisibility = Visibility.Visible;
                    NoButtonVisibility = Visibility.Visible;
                    break;

                default:
                    OKButtonVisibility = Visibility.Visible;
                    OKButtonFocused = true;
                    break;
            }
        }

        /// <summary>
        /// This only ever sets a flag to true. With the OK layout, OKButtonFocused therefore stays
        /// true whatever normalButton is.
        /// </summary>
        private void SwitchNormalButton(QMNormalButton normalButton)
        {
            switch (normalButton)
            {
                case QMNormalButton.Yes:
                    YesButtonFocused = true;
                    break;

                case QMNormalButton.No:
                    NoButtonFocused = true;
                    break;

                case QMNormalButton.OK:
                    OKButtonFocused = true;
                    break;

                case QMNormalButton.Cancel:
                    CancelButtonFocused = true;
                    break;
            }
        }

        public Thickness WindowThickness
        {
            get => _windowThickness;
            set => SetProperty(ref _windowThickness, value);
        }

        public FlowDirection AppFlowDirection
        {
            get => _appFlowDirection;
            set => SetProperty(ref _appFlowDirection, value);
        }

        public DelegateCommand WindowLoaded => _windowLoaded ??= new DelegateCommand(ExecuteWindowLoaded);

        private void ExecuteWindowLoaded()
        {
            // When the system has drop shadows turned off, the border thickness becomes 1;
            // otherwise it stays 0.
            if (!SystemParameters.DropShadow)
            {
                WindowThickness = new Thickness(1);
            }
        }

        public Visibility YesButtonVisibility
        {
            get => _yesButtonVisibility;
            set => SetProperty(ref _yesButtonVisibility, value);
        }

        public Visibility NoButtonVisibility
        {
            get => _noButtonVisibility;
            set => SetProperty(ref _noButtonVisibility, value);
        }

        public Visibility OKButtonVisibility
        {
            get => _okButtonVisibility;
            set => SetProperty(ref _okButtonVisibility, value);
        }

        public Visibility CancelButtonVisibility
        {
            get => _cancelButtonVisibility;
            set => SetProperty(ref _cancelButtonVisibility, value);
        }

        public bool YesButtonFocused
        {
            get => _yesButtonFocused;
            set => SetProperty(ref _yesButtonFocused, value);
        }

        public bool NoButtonFocused
        {
            get => _noButtonFocused;
            set => SetProperty(ref _noButtonFocused, value);
        }

        public bool OKButtonFocused
        {
            get => _okButtonFocused;
            set => SetProperty(ref _okButtonFocused, value);
        }

        public bool CancelButtonFocused
        {
            get => _cancelButtonFocused;
            set => SetProperty(ref _cancelButtonFocused, value);
        }

        /// <summary>
        /// Each command sets this just before closing the window, and the caller reads it
        /// afterwards.
        /// </summary>
        public QMResult Result { get; private set; }

        public Visibility TitleIconVisibility
        {
            get => _titleIconVisibility;
            set => SetProperty(ref _titleIconVisibility, value);
        }

        public Geometry TitleIcon
        {
            get => _titleIcon;
            set => SetProperty(ref _titleIcon, value);
        }

        public SolidColorBrush TitleIconBrush
        {
            get => _titleIconBrush;
            set => SetProperty(ref _titleIconBrush, value);
        }

        public string TitleText
        {
            get => _titleText;
            set => SetProperty(ref _titleText, value);
        }

        public string MessageContent
        {
            get => _messageContent;
            set => SetProperty(ref _messageContent, value);
        }

        public ObservableCollection<RichTextBox> MessagePanel
        {
            get => _messagePanel;
            set => SetProperty(ref _messagePanel, value);
        }

        public Visibility MessageBoxVisibility
        {
            get => _messageBoxVisibility;
            set => SetProperty(ref _messageBoxVisibility, value);
        }

        public Visibility InputBoxVisibility
        {
            get => _inputBoxVisibility;
            set
            {
                // SetProperty raises PropertyChanged only when the value actually changes.
                SetProperty(ref _inputBoxVisibility, value);

                // The focus flag is raised only on Visible and is never reset when the box
                // collapses. Because SetProperty skips equal values, setting Visible a second time
                // does not notify focus again.
                if (value == Visibility.Visible)
                {
                    InputBoxFocused = true;
                }
            }
        }

        public bool InputBoxFocused
        {
            get => _inputBoxFocused;
            set => SetProperty(ref _inputBoxFocused, value);
        }

        public string InputValueName
        {
            get => _inputValueName;
            set => SetProperty(ref _inputValueName, value);
        }

        public string InputValue
        {
            get => _inputValue;
            set => SetProperty(ref _inputValue, value);
        }

        public DelegateCommand<KeyEventArgs> InputKeyDown =>
            _inputKeyDown ??= new DelegateCommand<KeyEventArgs>(ExecuteInputKeyDown);

        private void ExecuteInputKeyDown(KeyEventArgs parameter)
        {
            // Marking the Enter key handled stops other handlers from also processing it, then the
            // dialog confirms as Yes. Every other key passes through untouched.
            if (parameter.Key == Key.Enter)
            {
                parameter.Handled = true;
                YesCommand.Execute();
            }
        }

        public DelegateCommand YesCommand => _yesCommand ??= new DelegateCommand(ExecuteYesCommand);

        private void ExecuteYesCommand()
        {
            // Result is set before Close, which raises the window's Closing and Closed events.
            // Handlers of those events therefore already see the new value.
            Result = QMResult.Yes;
            _view.Close();
        }

        public DelegateCommand NoCommand => _noCommand ??= new DelegateCommand(ExecuteNoCommand);

        private void ExecuteNoCommand()
        {
            Result = QMResult.No;
            _view.Close();
        }

        public DelegateCommand OKCommand => _okCommand ??= new DelegateCommand(ExecuteOKCommand);

        private void ExecuteOKCommand()
        {
            Result = QMResult.OK;
            _view.Close();
        }

        public DelegateCommand CancelCommand => _cancelCommand ??= new DelegateCommand(ExecuteCancelCommand);

        private void ExecuteCancelCommand()
        {
            Result = QMResult.Cancel;
            _view.Close();
        }

        public DelegateCommand CloseWindowCommand => _closeWindow ??= new DelegateCommand(ExecuteCloseWindowCommand);

        private void ExecuteCloseWindowCommand()
        {
            // Records None so that dismissing the window can be told apart from choosing any
            // button.
            Result = QMResult.None;
            _view.Close();
        }
    }
}
