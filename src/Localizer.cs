using System.Globalization;
using System.Resources;

/// <summary>
/// The window's texts, read from Strings.resx in the thread's current culture, which the view
/// model sets before it reads any.
/// </summary>
public sealed class Localizer
{
    private static readonly ResourceManager resources = new ResourceManager("Program.Strings", typeof(Localizer).Assembly);

    public string this[string key]
    {
        get { return resources.GetString(key, CultureInfo.CurrentCulture); }
    }
}
