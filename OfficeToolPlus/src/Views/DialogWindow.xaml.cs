/*
 * Window in which Prism's dialog service hosts dialogs, holding the Result it reports back.
 */
using Prism.Services.Dialogs;
using System.Windows;
namespace OfficeToolPlus.Views
{
    public partial class DialogWindow: IDialogWindow
    {
        public DialogWindow()
        {
            InitializeComponent();
        }
        public IDialogResult Result { get; set; }
    }
}
