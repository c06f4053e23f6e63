/*
 * Exposes the window's check box and two text blocks through IInstallView, and hands the window to
 * the InstallerViewModel it uses as its DataContext.
 */
using System.Windows;
using System.Windows.Controls;

public partial class MainWindow : Window, IInstallView
{
    public MainWindow()
    {
        InitializeComponent();
        // FrameTimer is started before the view model is built.
        FrameTimer.Start();
        DataContext = new InstallerViewModel(this);
    }

    CheckBox IInstallView.chkRundefault
    {
        get { return chkRundefault; }
    }

    TextBlock IInstallView.mSuccesTextBlock
    {
        get { return mSuccesTextBlock; }
    }

    TextBlock IInstallView.mMainManufacturerError
    {
        get { return mMainManufacturerError; }
    }
}
