/*
 * Writes a value into the real LocalMachine registry, reads it back raw, and checks that
 * ResolvePath expands environment variables in it.
 */
using System;
using Microsoft.Win32;
using Xunit;

public class PathResolverTests
{
    private const string TestKey = "SOFTWARE\\Program.Tests.PathResolver";

    [Fact]
    public void LocalMachineValuesWriteReadAndExpand()
    {
        Environment.SetEnvironmentVariable("PROGRAM_TESTS_ROOT", "/opt/tool");
        try
        {
            // The stored value keeps %PROGRAM_TESTS_ROOT% unexpanded.
            PathResolver.Set_LocalMachine_RegValue(TestKey, "InstallLocation", "%PROGRAM_TESTS_ROOT%\\bin");

            Assert.Equal("%PROGRAM_TESTS_ROOT%\\bin", PathResolver.Get_LocalMachine_RegValue(TestKey + "\\InstallLocation"));
            // An absent value reads as the empty string.
            Assert.Equal(string.Empty, PathResolver.Get_LocalMachine_RegValue(TestKey + "\\Missing"));
            Assert.Equal("/opt/tool\\bin", PathResolver.ResolvePath(TestKey + "\\InstallLocation"));
        }
        finally
        {
            // Passing false means cleanup does not throw when the key was never created.
            RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32).DeleteSubKeyTree(TestKey, false);
        }
    }
}
