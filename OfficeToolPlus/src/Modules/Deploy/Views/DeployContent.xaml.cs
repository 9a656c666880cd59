namespace OfficeToolPlus.Modules.Deploy.Views
{
    public partial class DeployContent
    {
        public DeployContent()
        {
            // This loads the controls declared in the XAML before anything uses them.
            InitializeComponent();
        }
    }
}
