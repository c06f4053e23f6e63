/*
 * Keeps one XML log file per process. WriteSessionLog fixes the file path on its first call and
 * creates any missing folders. It then prunes older files in that folder, deletes the file at the
 * path and saves a new document holding one session element. AppendLogEntry loads that file, adds
 * one element and saves it again, and does nothing until WriteSessionLog has created the file.
 * Both methods lock the same static object, so calls are serialized, and both swallow every
 * exception so logging never throws into callers.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;

internal sealed class FileLogger
{
    /// <summary>
    /// Private constructor; the class is used only through its static members.
    /// </summary>
    private FileLogger()
    {
    }

    /// <summary>
    /// Empty until the first WriteSessionLog call. After that the timestamped path stays fixed for
    /// the process, so later session calls overwrite the same file.
    /// </summary>
    private static string logFilePath = string.Empty;
    private static object syncRoot = new object();

    public static void WriteSessionLog(string tag, string message, string appName)
    {
        lock (syncRoot)
        try
        {
            if (logFilePath == string.Empty)
            {
                // The path is LocalApplicationData plus decoded pieces around appName and the
                // current time, formatted with the invariant culture so it does not vary by
                // locale.
                logFilePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + StringDecoder.Decode(-1626252356) + appName + StringDecoder.Decode(-1626252390) + DateTime.Now.ToString(StringDecoder.Decode(-1626252318), CultureInfo.InvariantCulture) + StringDecoder.Decode(-1626252297);
            }
            XmlDocument document = new XmlDocument() { XmlResolver = null };
            XmlDeclaration declaration = document.CreateXmlDeclaration(StringDecoder.Decode(-1626252292), StringDecoder.Decode(-1626252342), StringDecoder.Decode(-1626252330));
            string directory = Path.GetDirectoryName(logFilePath);
            if (!Directory.Exists(directory))
            {
                string currentPath = string.Empty;
                // Builds the folder one backslash-separated segment at a time with the decoded
                // format string. The first segment (the drive for a rooted path) is never created.
                string[] parts = directory.Split('\\');
                int index = 0;
                foreach (string part in parts)
                {
                    currentPath = string.Format(StringDecoder.Decode(-1626252323), currentPath, part);
                    if (index != 0 && !Directory.Exists(currentPath))
                    {
                        Directory.CreateDirectory(currentPath);
                    }
                    index++;
                }
            }

            try
            {
                // Keeps at most nine entries. If there are more, names are sorted ascending and
                // the loop walks from the end, so the nine highest-sorting entries survive. For
                // example, with 12 entries, indexes 11 to 3 are kept and 2, 1 and 0 are deleted.
                // Attributes are reset first so read-only files can be removed, and any failure
                // here is ignored so logging still proceeds.
                string[] entries = Directory.GetFileSystemEntries(Path.GetDirectoryName(logFilePath));
                if (entries.Length > 9)
                {
                    Array.Sort<string>(entries);
                    int kept = 0;
                    for (int i = entries.Length - 1; i >= 0; i--)
                    {
                        kept++;
                        if (kept > 9)
                        {
                            File.SetAttributes(entries[i], FileAttributes.Normal);
                            File.Delete(entries[i]);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // Removing an earlier file at this exact path makes each session call start a new
            // document rather than append to an old one.
            if (File.Exists(logFilePath))
            {
                File.SetAttributes(logFilePath, FileAttributes.Normal);
                File.Delete(logFilePath);
            }

            document.AppendChild(declaration);

            // Document shape: a root element holding one session element, whose three attributes
            // carry tag, message and the invariant-formatted time.
            XmlElement root = document.CreateElement(StringDecoder.Decode(-1626252497));
            XmlElement session = document.CreateElement(StringDecoder.Decode(-1626252492));
            XmlAttribute attribute = document.CreateAttribute(StringDecoder.Decode(-1626252537));
            attribute.Value = tag;
            session.Attributes.Append(attribute);
            attribute = document.CreateAttribute(StringDecoder.Decode(-1626252530));
            attribute.Value = message;
            session.Attributes.Append(attribute);
            attribute = document.CreateAttribute(StringDecoder.Decode(-1626252513));
            attribute.Value = DateTime.Now.ToString(StringDecoder.Decode(-1626252444), CultureInfo.InvariantCulture);
            session.Attributes.Append(attribute);
            root.AppendChild(session);
            document.AppendChild(root);
            document.Save(logFilePath);
        }
        catch (Exception)
        {
        }
    }

    public static void AppendLogEntry(string tag, string message)
    {
        lock (syncRoot)
        {
            try
            {
                // Entries written before a session file exists are dropped silently.
                if (!File.Exists(logFilePath))
                {
                    return;
                }
                XmlDocument document = new XmlDocument() { XmlResolver = null };
                document.Load(logFilePath);
                // The parent is found by a decoded XPath under the root. If nothing matches,
                // parent is null, AppendChild throws, the catch swallows it and the entry is lost.
                XmlNode parent = document.DocumentElement.SelectSingleNode(StringDecoder.Decode(-1626252479));
                XmlElement entry = document.CreateElement(StringDecoder.Decode(-1626252462));
                XmlAttribute attribute = document.CreateAttribute(StringDecoder.Decode(-1626252452));
                attribute.Value = DateTime.Now.ToString(StringDecoder.Decode(-1626252631), CultureInfo.InvariantCulture);
                entry.Attributes.Append(attribute);
                attribute = document.CreateAttribute(StringDecoder.Decode(-1626252609));
                attribute.Value = tag;
                entry.Attributes.Append(attribute);
                entry.InnerText = message;
                entry.Attributes.Append(attribute);
                parent.AppendChild(entry);
                // The whole file is reloaded and rewritten for every entry, so each append costs
                // more as the log grows.
                document.Save(logFilePath);
            }
            catch (Exception)
            {
            }
        }
    }
}
