/*
 * Holds shared update state and constants, plus small helpers: a WPF command wrapper, UI-language
 * lookups, dotted-version comparison and a generic clamp. UpdateSettings keeps the selected
 * component and the last update result in static fields, read and written through getter/setter
 * pairs, so every caller in the process sees the same values. LocaleHelper maps Windows language
 * identifiers to strings by switching first on the primary-language bits and then, for some
 * languages, on the full identifier. CompareVersions splits both strings on dots and compares them
 * segment by segment, using IsNumeric to choose a numeric comparison or CompareStrings.
 */
using System;
using System.Text;
using System.Windows.Input;
using System.Runtime.InteropServices;
public static partial class UpdateSettings {
    private static IniEntry iniEntry;
    /// <summary>
    /// Never assigned in the shown code, so it starts at the enum default of 0, LGUpdateRecovery,
    /// until Set_Component is called.
    /// </summary>
    private static UpdateComponent updateComponent;
    /// <summary>
    /// Win32 calls that write and read key values in INI-format files, addressed by section and
    /// key.
    /// </summary>
    [DllImport("kernel32")]
    private static extern long WritePrivateProfileString(string section, string key, string value, string filePath);
    [DllImport("kernel32")]
    private static extern int GetPrivateProfileString(string section, string key, string defaultValue, System.Text.StringBuilder retVal, int size, string filePath);
    public static string UnsupportedModels = string.Empty;
    /// <summary>
    /// Starts at NULL (-1), so Get_Result can tell "no result recorded yet" apart from SUCCESS (0).
    /// </summary>
    private static UpdateResult updateResult = UpdateResult.NULL;
    public enum UpdateComponent {
        LGUpdateRecovery = 0,
        LGUpdate = 1,
        LGUpdateCenter = 2,
        LGDnACenterPlus = 3
    }
    public enum UpdateResult {
        NULL = -1,
        SUCCESS = 0,
        SUCCESS_INSTALLED = 1,
        ERROR_MANUFACTURER = 2,
        ERROR_INTERNET = 3,
        ERROR_SUPPORTMODEL = 4,
        ERROR_ALL = 5,
        ERROR_NEWVERSION = 6
    }
    /// <summary>
    /// Twelve keys, decoded once when the type is first initialised and shared through a mutable
    /// public array.
    /// </summary>
    public static string[] SettingKeys = new string[] {
        StringDecoder.dt(-1626259291), StringDecoder.dt(-1626259280), StringDecoder.dt(-1626259325), StringDecoder.dt(-1626259314),
        StringDecoder.dt(-1626259303), StringDecoder.dt(-1626259228), StringDecoder.dt(-1626259209), StringDecoder.dt(-1626259262),
        StringDecoder.dt(-1626259251), StringDecoder.dt(-1626259240), StringDecoder.dt(-1626259413), StringDecoder.dt(-1626259402)
    };
    public const string TARGET_ENTRY = "ProductUpdater";
    /// <summary>
    /// Registry path under which installed programs list their uninstall entries; DISPLAY_NAME and
    /// INSTALL_LOCATION name values read beneath it.
    /// </summary>
    public const string REG_KEY = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall";
    public const string DISPLAY_NAME = "DisplayName";
    public const string INSTALL_LOCATION = "UninstallString";
    public const string QUOTE = "\"";
    public const string LGUpdateInstaller_Exe = "\\LGUpdateInstaller.zip";
    public const string SETUP_EXE = "Setup.exe";
    public const string Install_Arg = "/S";
    public const string UpdateConfigxml = "UpdateConfig.xml";
    public const string UpdateConfigorg = "UpdateConfig.org";
    private sealed class IniEntry {
    }
    /// <summary>
    /// Getter and setter over the shared static result; there is no locking, so concurrent callers
    /// see whichever write came last.
    /// </summary>
    public static UpdateResult Get_Result() {
        return updateResult;
    }
    public static void Set_Result(UpdateResult result) {
        updateResult = result;
    }
    public static UpdateComponent Get_Component() {
        return updateComponent;
    }
    public static void Set_Component(UpdateComponent component) {
        updateComponent = component;
    }
    /// <summary>
    /// Reads the catalogue that CheckLegacyDrive requires beside the legacy exe; string.Empty when
    /// it can't be read.
    /// </summary>
    public static string Check_Path(string exePath) {
        try {
            // GetDirectoryName returns null for a root or bare path, and Combine then throws; that
            // exception, like missing-file and access errors, is caught below and turns into
            // string.Empty.
            return System.IO.File.ReadAllText(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(exePath), "LGUpdateInstaller.xml"));
        } catch (Exception) {
            return string.Empty;
        }
    }
}
/// <summary>
/// Adapts a delegate to ICommand for WPF bindings; it can always run and relies on CommandManager
/// for re-query notifications.
/// </summary>
public sealed class RelayCommand : ICommand {
    private readonly Action action;
    private readonly Action<object> parameterAction;
    public RelayCommand(Action execute) {
        this.action = execute;
    }
    public RelayCommand(Action<object> execute) {
        this.parameterAction = execute;
    }
    /// <summary>
    /// A parameterless action takes priority; the parameter is only passed on when the
    /// Action&lt;object&gt; constructor was used.
    /// </summary>
    public void Execute(object parameter) {
        if (this.action != null)
            action();
        else if (this.parameterAction != null)
            parameterAction(parameter);
    }
    public bool CanExecute(object parameter) {
        return true;
    }
    public event EventHandler CanExecuteChanged {
        // Forwarding to CommandManager.RequerySuggested lets WPF re-evaluate CanExecute on its own
        // triggers, with no event of its own to raise.
        add { CommandManager.RequerySuggested += value; }
        remove { CommandManager.RequerySuggested -= value; }
    }
}
public static class LocaleHelper {
    [DllImport("kernel32.dll")]
    private static extern UInt16 GetUserDefaultUILanguage();
    /// <summary>
    /// Picks a language string from the user's default UI language, starting from a default that
    /// stays in place whenever no branch overrides it.
    /// </summary>
    public static string GetLanguageName() {
        string languageName = StringDecoder.dt(-1626255885);
        ushort languageId = GetUserDefaultUILanguage();
        // The low byte of the identifier selects the primary language; some branches then check
        // the full identifier to tell regional variants apart.
        switch ((languageId & 0x00FF)) {
          case 0x12:
            languageName = StringDecoder.dt(-1626255873);
            break;
          case 0x16:
            // Only the two listed identifiers get a value; any other identifier in this group
            // keeps the initial default.
            if (languageId == 0x0416)
                languageName = StringDecoder.dt(-1626255925);
            else if (languageId == 0x0816)
                languageName = StringDecoder.dt(-1626255913);
            break;
          case 0x06:
            languageName = StringDecoder.dt(-1626256093);
            break;
          case 0x07:
            languageName = StringDecoder.dt(-1626256081);
            break;
          case 0x0A:
            // For example 0x0C0A & 0x00FF is 0x0A and matches here, while any other identifier
            // with low byte 0x0A falls through with the default.
            if (languageId == 0x0C0A || languageId == 0x080A)
                languageName = StringDecoder.dt(-1626256069);
            break;
          case 0x0B:
            languageName = StringDecoder.dt(-1626256121);
            break;
          case 0x0C:
            // 0x0C0C selects the second value; an identifier such as 0x080C matches neither test
            // and keeps the default.
            if (languageId == 0x040C)
                languageName = StringDecoder.dt(-1626256109);
            else if (languageId == 0x0C0C)
                languageName = StringDecoder.dt(-1626256097);
            break;
          case 0x14:
            languageName = StringDecoder.dt(-1626256021);
            break;
          case 0x1D:
            languageName = StringDecoder.dt(-1626256009);
            break;
          case 0x1F:
            languageName = StringDecoder.dt(-1626256061);
            break;
          case 0x04:
            // Four listed identifiers share one value; every other identifier with low byte 0x04
            // gets the alternative, so this group never keeps the default.
            if (languageId == 0x0004 || languageId == 0x7804 || languageId == 0x1004 || languageId == 0x0804)
                languageName = StringDecoder.dt(-1626256049);
            else
                languageName = StringDecoder.dt(-1626256037);
            break;
          case 0x11:
            languageName = StringDecoder.dt(-1626256217);
            break;
          case 0x2A:
            languageName = StringDecoder.dt(-1626256205);
            break;
          case 0x09:
            // Only 0x0809 gets its own value; every other identifier with low byte 0x09 is set
            // back to the same value as the default.
            if (languageId == 0x0809)
                languageName = StringDecoder.dt(-1626256193);
            else
                languageName = StringDecoder.dt(-1626255885);
            break;
          case 0x15:
            languageName = StringDecoder.dt(-1626256245);
            break;
          case 0x10:
            languageName = StringDecoder.dt(-1626256233);
            break;
          case 0x13:
            languageName = StringDecoder.dt(-1626256157);
            break;
          case 0x0E:
            languageName = StringDecoder.dt(-1626256145);
            break;
          case 0x18:
            languageName = StringDecoder.dt(-1626256133);
            break;
          case 0x19:
            languageName = StringDecoder.dt(-1626256185);
            break;
          case 0x1E:
            languageName = StringDecoder.dt(-1626256173);
            break;
          default:
            languageName = StringDecoder.dt(-1626255885);
            break;
        }
        return languageName;
    }
    public static LanguageInfo GetCurrentLanguageInfo() {
        return GetLanguageInfo(System.Globalization.CultureInfo.CurrentUICulture);
    }
    /// <summary>
    /// Builds a LanguageInfo whose fields begin as defaults and are overwritten per primary
    /// language; CultureLCID is never changed after initialisation.
    /// </summary>
    private static LanguageInfo GetLanguageInfo(System.Globalization.CultureInfo culture) {
        LanguageInfo result = new LanguageInfo() {
            CultureDisplayName = string.Format(StringDecoder.dt(-1626256161), culture.LCID), CultureISOLanguage = string.Format(StringDecoder.dt(-1626256161), culture.LCID & 0x03FF), CultureCode = StringDecoder.dt(-1626256342), CultureLCID = StringDecoder.dt(-1626255885)
        };
        try {
            // The low 10 bits of the LCID select the case; the full LCID is checked only inside
            // cases that split by region.
            int primaryLanguage = culture.LCID & 0x03FF;
            switch (primaryLanguage) {
              case 0x0001:
                result.CultureCode = StringDecoder.dt(-1626256336);
                break;
              case 0x000D:
                result.CultureCode = StringDecoder.dt(-1626256322);
                break;
              case 0x0019:
                result.CultureCode = StringDecoder.dt(-1626256380);
                break;
              case 0x0012:
                result.CultureCode = StringDecoder.dt(-1626256366);
                break;
              case 0x0016:
                if (culture.LCID == 0x0816)
                    result.CultureCode = StringDecoder.dt(-1626256360);
                else
                    result.CultureCode = StringDecoder.dt(-1626256282);
                // In this case the ISO field is replaced by the full-LCID string that was already
                // built for the display name.
                result.CultureISOLanguage = result.CultureDisplayName;
                break;
              case 0x000A:
                result.CultureCode = StringDecoder.dt(-1626256276);
                // This reads CurrentCulture, not the culture passed in, so the UI culture and the
                // regional culture together decide the result.
                if (System.Globalization.CultureInfo.CurrentCulture.LCID == 0x340A) {
                    result.CultureCode = StringDecoder.dt(-1626256262);
                    result.CultureISOLanguage = string.Format(StringDecoder.dt(-1626256161), System.Globalization.CultureInfo.CurrentCulture.LCID);
                }
                break;
              case 0x0004:
                // This inner switch has no default, so any LCID outside the seven listed keeps the
                // code and ISO values set at initialisation.
                switch (culture.LCID) {
                  case 0x0004:
                  case 0x0804:
                  case 0x1004:
                    result.CultureCode = StringDecoder.dt(-1626256320);
                    result.CultureISOLanguage = StringDecoder.dt(-1626256306);
                    break;
                  case 0x0404:
                  case 0x0C04:
                  case 0x1404:
                  case 0x7C04:
                    result.CultureCode = StringDecoder.dt(-1626256293);
                    result.CultureISOLanguage = StringDecoder.dt(-1626255455);
                    break;
                }
                break;
              case 0x0005:
                result.CultureCode = StringDecoder.dt(-1626255442);
                break;
              case 0x0008:
                result.CultureCode = StringDecoder.dt(-1626255436);
                break;
              case 0x000E:
                result.CultureCode = StringDecoder.dt(-1626255486);
                break;
              case 0x0015:
                result.CultureCode = StringDecoder.dt(-1626255480);
                break;
              case 0x000C:
                // Only 0x0C0C also replaces the ISO field; every other variant in this group
                // changes the code alone.
                if (culture.LCID == 0x0C0C) {
                    result.CultureCode = StringDecoder.dt(-1626255466);
                    result.CultureISOLanguage = StringDecoder.dt(-1626255460);
                } else
                    result.CultureCode = StringDecoder.dt(-1626255383);
                break;
              case 0x001F:
                result.CultureCode = StringDecoder.dt(-1626255369);
                break;
              case 0x0006:
                result.CultureCode = StringDecoder.dt(-1626255363);
                break;
              case 0x000B:
                result.CultureCode = StringDecoder.dt(-1626255413);
                break;
              case 0x0007:
                result.CultureCode = StringDecoder.dt(-1626255407);
                break;
              case 0x0010:
                result.CultureCode = StringDecoder.dt(-1626255393);
                break;
              case 0x0014:
                result.CultureCode = StringDecoder.dt(-1626255579);
                break;
              case 0x001D:
                result.CultureCode = StringDecoder.dt(-1626255565);
                break;
              case 0x0011:
                result.CultureCode = StringDecoder.dt(-1626255559);
                break;
              case 0x002A:
                result.CultureCode = StringDecoder.dt(-1626255609);
                break;
              case 0x0009:
                if (culture.LCID == 0x0809) {
                    result.CultureCode = StringDecoder.dt(-1626255603);
                    result.CultureISOLanguage = StringDecoder.dt(-1626255589);
                } else {
                    result.CultureCode = StringDecoder.dt(-1626256342);
                    result.CultureISOLanguage = StringDecoder.dt(-1626255520);
                }
                break;
              case 0x0013:
                result.CultureCode = StringDecoder.dt(-1626255507);
                break;
              case 0x0018:
                result.CultureCode = StringDecoder.dt(-1626255493);
                break;
              case 0x001E:
                result.CultureCode = StringDecoder.dt(-1626255551);
                break;
              default:
                result.CultureCode = StringDecoder.dt(-1626256342);
                result.CultureISOLanguage = StringDecoder.dt(-1626255520);
                break;
            }
        } catch {
            result.CultureDisplayName = StringDecoder.dt(-1626255537);
            result.CultureISOLanguage = StringDecoder.dt(-1626255520);
            result.CultureCode = StringDecoder.dt(-1626256342);
        }
        return result;
    }
    /// <summary>
    /// Returns the input unchanged only when it equals one of five accepted codes, compared
    /// ordinally and case-sensitively; null or anything else yields the fallback code.
    /// </summary>
    public static string ValidateLanguageCode(string languageCode) {
        if (languageCode == StringDecoder.dt(-1626255532) || languageCode == StringDecoder.dt(-1626255520) || languageCode == StringDecoder.dt(-1626255711) || languageCode == StringDecoder.dt(-1626255698) || languageCode == StringDecoder.dt(-1626255685))
            return languageCode;
        else
            return StringDecoder.dt(-1626255744);
    }
    /// <summary>
    /// Returns 1, -1 or 0 for a compared with b, segment by segment from the left; any exception
    /// inside yields 0.
    /// </summary>
    public static int CompareVersions(string a, string b) {
        int result = 0;
        string partA, partB;
        try {
            string[] arrA = a.Split('.');
            string[] arrB = b.Split('.');
            // When segment counts differ, the shorter string is run through a decoded format once
            // for each missing segment, and both strings are then split again.
            if (arrA.Length != arrB.Length) {
                if (arrA.Length > arrB.Length) {
                    for (int i = 0; i < arrA.Length - arrB.Length; i++) {
                        b = System.String.Format(StringDecoder.dt(-1626255723), b);
                    }
                } else {
                    for (int i = 0; i < arrB.Length - arrA.Length; i++) {
                        a = System.String.Format(StringDecoder.dt(-1626255723), a);
                    }
                }
            }
            string[] splitedA = a.Split('.');
            string[] splitedB = b.Split('.');
            for (int i = 0; i < splitedA.Length; i++) {
                partA = splitedA[i];
                partB = splitedB[i];
                if (partA == System.String.Empty)
                    partA = StringDecoder.dt(-1626255731);
                if (partB == System.String.Empty)
                    partB = StringDecoder.dt(-1626255731);
                // Numeric segments compare by value, so "1.10" against "1.9" gives 0 on the first
                // segment, then 10 > 9 and returns 1.
                if (IsNumeric(partA) && IsNumeric(partB)) {
                    if (System.Convert.ToDouble(partA) == System.Convert.ToDouble(partB)) {
                        result = 0;
                        continue;
                    } else if (System.Convert.ToDouble(partA) > System.Convert.ToDouble(partB))
                        return 1;
                    else
                        return -1;
                } else {
                    // A non-numeric pair that differs goes to CompareStrings, so "2a" against "2b"
                    // returns -1 from the second segment.
                    if (partA == partB) {
                        result = 0;
                    } else {
                        result = CompareStrings(partA, partB);
                        return result;
                    }
                }
            }
        } catch (Exception) {
        }
        // Reached only when every segment compared equal or an exception was caught, so the value
        // here is always 0.
        return result;
    }
    /// <summary>
    /// Returns true for an empty string, because the loop never runs; char.IsDigit also accepts
    /// Unicode digits outside 0-9.
    /// </summary>
    public static bool IsNumeric(string src) {
        for (int i = 0; i < src.Length; i++) {
            if (!char.IsDigit(src[i])) {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Compares by trimmed length first, so "10a" beats "9b" because it is longer; only equal
    /// lengths fall through to a character comparison.
    /// </summary>
    public static int CompareStrings(string a, string b) {
        int result = 0;
        if (a.Trim().Length == b.Trim().Length) {
            int i;
            int checkvalue;
            char[] arrCharA = a.ToCharArray();
            char[] arrCharB = b.ToCharArray();
            // The loop runs over the untrimmed arrays, which can differ in length when only the
            // trimmed lengths matched.
            for (i = 0; i < arrCharA.Length && i < arrCharB.Length; i++) {
                // char.CompareTo compares UTF-16 code units numerically, so the comparison is
                // case-sensitive and 'B' sorts before 'a'.
                checkvalue = arrCharA[i].CompareTo(arrCharB[i]);
                if (checkvalue == 0) {
                    result = 0;
                } else {
                    if (checkvalue > 0) {
                        result = 1;
                    }
                    // The first differing character decides: a positive difference keeps 1, a
                    // negative one sets -1, and equal inputs end with 0.
                    if (checkvalue >= 0)
                        break;
                    else {
                        result = -1;
                        break;
                    }
                }
            }
        } else if (a.Trim().Length > b.Trim().Length) {
            result = 1;
        } else {
            result = -1;
        }
        return result;
    }
}
/// <summary>
/// Plain container filled by LocaleHelper.GetLanguageInfo; all four fields are strings.
/// </summary>
public sealed class LanguageInfo {
    public string CultureDisplayName;
    public string CultureISOLanguage;
    public string CultureCode;
    public string CultureLCID;
}
public static class ComparableExtensions {
    /// <summary>
    /// Returns min when source is below it, max when above it, otherwise source, so 5.Clamp(0, 3)
    /// gives 3 and -2.Clamp(0, 3) gives 0.
    /// </summary>
    public static T Clamp<T>(this T source, T min, T max) where T : System.IComparable<T> {
        // The min test runs first and min <= max is not checked, so with min above max a value
        // below min still comes back as min.
        if (source.CompareTo(min) < 0) {
            return min;
        }

        if (source.CompareTo(max) > 0) {
            return max;
        }

        return source;
    }
}
