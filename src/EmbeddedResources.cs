using System.IO;

/// <summary>
/// The two uninstallers embedded in the program, written out as UnInstallerNew.exe before an old
/// product is removed. The files under Resources/ are blank placeholders for the maker's binaries.
/// </summary>
internal static class EmbeddedResources
{
    public static byte[] GetPrimaryBytes()
    {
        return Read("UnInstallerPrimary.bin");
    }

    public static byte[] GetSecondaryBytes()
    {
        return Read("UnInstallerSecondary.bin");
    }

    private static byte[] Read(string name)
    {
        using (Stream stream = typeof(EmbeddedResources).Assembly.GetManifestResourceStream(name))
        using (MemoryStream bytes = new MemoryStream())
        {
            stream.CopyTo(bytes);
            return bytes.ToArray();
        }
    }
}
