using System.Windows;
using System.Windows.Controls;

/// <summary>
/// What the view model reaches in the window besides its bindings.
/// </summary>
public interface IInstallView
{
    WindowState WindowState { get; set; }
    CheckBox chkRundefault { get; }
    TextBlock mSuccesTextBlock { get; }
    TextBlock mMainManufacturerError { get; }
}
