using System;
using Microsoft.Win32;

/// <summary>
/// Values under HKEY_LOCAL_MACHINE, in the 64-bit view on a 64-bit OS as the other registry reads
/// are; a path names the key and ends with the value's name.
/// </summary>
internal static class PathResolver
{
    public static string Get_LocalMachine_RegValue(string path)
    {
        int split = path.LastIndexOf('\\');
        using (RegistryKey key = OpenLocalMachine().OpenSubKey(path.Substring(0, split), false))
        {
            object value = key == null ? null : key.GetValue(path.Substring(split + 1));
            return value == null ? string.Empty : value.ToString();
        }
    }

    public static void Set_LocalMachine_RegValue(string keyPath, string name, string value)
    {
        using (RegistryKey key = OpenLocalMachine().CreateSubKey(keyPath))
        {
            key.SetValue(name, value);
        }
    }

    public static string ResolvePath(string path)
    {
        return Environment.ExpandEnvironmentVariables(Get_LocalMachine_RegValue(path));
    }

    private static RegistryKey OpenLocalMachine()
    {
        return RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
    }
}
