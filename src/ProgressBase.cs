using System.ComponentModel;

/// <summary>
/// Base of the view model: raises PropertyChanged for the bindings of the window.
/// </summary>
public abstract class ProgressBase : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged(string propertyName)
    {
        PropertyChangedEventHandler handler = PropertyChanged;
        if (handler != null)
        {
            handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
