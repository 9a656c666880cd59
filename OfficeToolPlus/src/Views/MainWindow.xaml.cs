/*
 * Main window that runs its view model's WindowLoaded command once loaded, and disposes a
 * disposable view model after closing.
 */
using System;
using System.Windows;
using System.Windows.Shell;
using OfficeToolPlus.ViewModels;
namespace OfficeToolPlus.Views
{
    public partial class MainWindow:Window
    {
        public MainWindow()
        {
            InitializeComponent();
            Loaded += (_, _) => ((MainWindowViewModel)DataContext).WindowLoaded.Execute();
            Closed += (_, _) => (DataContext as IDisposable)?.Dispose();
        }
    }
}
