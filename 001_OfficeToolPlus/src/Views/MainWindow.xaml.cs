using System.Windows;
using System.Windows.Shell;
namespace OfficeToolPlus.Views
{
    public partial class MainWindow:Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
