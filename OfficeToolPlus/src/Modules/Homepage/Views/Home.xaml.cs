/*
 * Code-behind for the Home view; its constructor only loads the content defined in XAML.
 */
namespace OfficeToolPlus.Modules.Homepage.Views
{
    public partial class Home
    {
        public Home()
        {
            InitializeComponent();
        }
    }
}
