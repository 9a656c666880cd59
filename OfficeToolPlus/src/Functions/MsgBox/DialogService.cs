/*
 * Implements the dialog service by passing every call to QMessageBox. The shorter Show overloads
 * fill in no icon, an OK button and no normal button, and the first overload takes its caption
 * from the Message resource.
 */
using System;
using System.Windows.Documents;
using OfficeToolPlus.Views;

namespace OfficeToolPlus.Functions.MsgBox
{
    public class DialogService : IDialogService
    {
        public QMResult Show(string message)
        {
            // The argument order differs: the service takes the message first, while
            // QMessageBox.ShowDialog takes the caption first.
            return QMessageBox.ShowDialog(AppData.GetResource("Message"), message, QMIcon.None, QMButton.OK, QMNormalButton.None);
        }

        public QMResult Show(string message, string caption)
        {
            return QMessageBox.ShowDialog(caption, message, QMIcon.None, QMButton.OK, QMNormalButton.None);
        }

        public QMResult Show(string message, string caption, QMIcon icon)
        {
            return QMessageBox.ShowDialog(caption, message, icon, QMButton.OK, QMNormalButton.None);
        }

        public QMResult Show(string message, string caption, QMIcon icon, QMButton button)
        {
            return QMessageBox.ShowDialog(caption, message, icon, button, QMNormalButton.None);
        }

        public QMResult Show(string message, string caption, QMIcon icon, QMButton button, QMNormalButton normalButton)
        {
            return QMessageBox.ShowDialog(caption, message, icon, button, normalButton);
        }

        public QMResult Show(string message, string caption, QMIcon icon, QMButton button, QMNormalButton normalButton, TimeSpan duration)
        {
            return QMessageBox.ShowDialog(caption, message, icon, button, normalButton, duration);
        }

        public QMResult Show(Paragraph message, string caption, QMIcon icon, QMButton button, QMNormalButton normalButton)
        {
            return QMessageBox.ShowDialog(caption, message, icon, button, normalButton);
        }

        public string? ShowInputDialog(string valueName, string caption)
        {
            // Calls the input overload of ShowDialog with the caption and the name of the value
            // being asked for, and returns its text result unchanged.
            return QMessageBox.ShowDialog(caption, valueName);
        }
    }
}
