/*
 * Reads process environment variables, WMI class instances and local drive details for the rest of
 * the program, and checks files, paths and installed file versions. Every lookup key, property
 * name, format and label comes from StringResources.a, so the literal values are not visible here.
 * The WMI queries open a ManagementClass and its instance collection in nested using blocks and
 * dispose both before returning. The drive helpers use either WMI or System.IO.DriveInfo, and
 * ShowDriveReport shows one modal message box for each.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

public sealed class SystemInfo
{
    /// <summary>
    /// Win32 call that writes the target path of a DOS device name into targetPath, up to maxLength
    /// characters.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "QueryDosDevice", CharSet = CharSet.Auto, SetLastError = true)]
    private static extern uint QueryDosDevice(string deviceName, StringBuilder targetPath, int maxLength);

    public static bool EnsureWorkingFolder()
    {
        bool result = false;

        // string.Equals gives false when an environment variable is unset (null), so a missing
        // variable leads to false and no folder is created.
        if (string.Equals(GetFirstEnvironmentValue(), StringResources.a(-896223351))
            && string.Equals(GetThirdEnvironmentValue(), StringResources.a(-896223360)))
        {
            result = true;
            string baseFolder = GetFourthEnvironmentValue();

            // The folder path is the fourth environment value with a suffix appended by plain
            // concatenation, so any separator must be in one of those two strings.
            if (!Directory.Exists(baseFolder + StringResources.a(-896224141)))
            {
                Directory.CreateDirectory(baseFolder + StringResources.a(-896224141));
            }
        }

        return result;
    }

    public static string GetFirstEnvironmentValue()
    {
        return Environment.GetEnvironmentVariable(StringResources.a(-896224148));
    }

    public static string GetSecondEnvironmentValue()
    {
        return Environment.GetEnvironmentVariable(StringResources.a(-896224174));
    }

    public static string GetThirdEnvironmentValue()
    {
        return Environment.GetEnvironmentVariable(StringResources.a(-896224191));
    }

    public static string GetFourthEnvironmentValue()
    {
        return Environment.GetEnvironmentVariable(StringResources.a(-896224206));
    }

    public static string QueryFirstWmiProperty()
    {
        using (ManagementClass managementClass = new ManagementClass(StringResources.a(-896224224)))
        using (ManagementObjectCollection instances = managementClass.GetInstances())
        {
            // Count enumerates the whole query, so an empty result returns an empty string before
            // any enumerator is made.
            if (instances == null || instances.Count <= 0)
                return string.Empty;

            using (ManagementObjectCollection.ManagementObjectEnumerator enumerator = instances.GetEnumerator())
            {
                // Reset followed by one MoveNext moves to the first instance, which is the only
                // one read.
                enumerator.Reset();
                enumerator.MoveNext();
                ManagementObject first = (ManagementObject)enumerator.Current;

                Console.WriteLine(StringResources.a(-896224244), first[StringResources.a(-896224024)]);

                if (first == null)
                    return string.Empty;

                // Returns the property's ToString value, or an empty string when the property is
                // null.
                return first[StringResources.a(-896224024)] == null
                    ? string.Empty
                    : first[StringResources.a(-896224024)].ToString();
            }
        }
    }

    /// <summary>
    /// Adds one formatted name and value entry for each property of each instance, so the result is
    /// empty when the class has no instances.
    /// </summary>
    public static string DumpWmiProperties()
    {
        string result = string.Empty;
        using (ManagementClass managementClass = new ManagementClass(StringResources.a(-896224033)))
        using (ManagementObjectCollection instances = managementClass.GetInstances())
        {
            foreach (ManagementObject instance in instances)
            {
                foreach (PropertyData property in instance.Properties)
                {
                    result += string.Format(StringResources.a(-896224071), property.Name, property.Value);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Follows the same steps as QueryFirstWmiProperty against the same WMI class, but reads and
    /// returns a different property.
    /// </summary>
    public static string QuerySecondWmiProperty()
    {
        using (ManagementClass managementClass = new ManagementClass(StringResources.a(-896224224)))
        using (ManagementObjectCollection instances = managementClass.GetInstances())
        {
            if (instances == null || instances.Count <= 0)
                return string.Empty;

            using (ManagementObjectCollection.ManagementObjectEnumerator enumerator = instances.GetEnumerator())
            {
                enumerator.Reset();
                enumerator.MoveNext();
                ManagementObject first = (ManagementObject)enumerator.Current;

                Console.WriteLine(StringResources.a(-896224086), first[StringResources.a(-896224108)]);

                if (first == null)
                    return string.Empty;

                return first[StringResources.a(-896224108)] == null
                    ? string.Empty
                    : first[StringResources.a(-896224108)].ToString();
            }
        }
    }

    public static void ShowDriveReport()
    {
        string report = string.Empty;

        using (ManagementClass managementClass = new ManagementClass(StringResources.a(-896223879)))
        using (ManagementObjectCollection instances = managementClass.GetInstances())
        {
            foreach (ManagementObject instance in instances)
            {
                string kind;

                // The WMI property is unboxed as uint and cast to DriveType. A value outside the
                // named members, such as 7, gets the default label.
                switch ((DriveType)(uint)instance[StringResources.a(-896223903)])
                {
                    case DriveType.Unknown:
                        kind = StringResources.a(-896223919);
                        break;
                    case DriveType.NoRootDirectory:
                        kind = StringResources.a(-896223933);
                        break;
                    case DriveType.Removable:
                        kind = StringResources.a(-896223957);
                        break;
                    case DriveType.Fixed:
                        kind = StringResources.a(-896223970);
                        break;
                    case DriveType.Network:
                        kind = StringResources.a(-896223987);
                        break;
                    case DriveType.CDRom:
                        kind = StringResources.a(-896223759);
                        break;
                    case DriveType.Ram:
                        kind = StringResources.a(-896223770);
                        break;
                    default:
                        kind = StringResources.a(-896223785);
                        break;
                }

                // Each instance adds a line made of a name property, a separator, the type label
                // and a trailing string.
                report = report + instance[StringResources.a(-896223795)].ToString()
                         + StringResources.a(-896223810) + kind + StringResources.a(-896223818);
            }
        }

        // MessageBox.Show is modal, so the second report is built only after the first box is
        // closed.
        MessageBox.Show(report, StringResources.a(-896223827));

        report = string.Empty;

        foreach (DriveInfo drive in DriveInfo.GetDrives())
        {
            // Drives that are not ready are skipped because reading VolumeLabel or DriveFormat on
            // them throws IOException.
            if (!drive.IsReady)
                continue;

            report = report + drive.Name + StringResources.a(-896223855) + drive.VolumeLabel
                     + StringResources.a(-896223863) + drive.DriveType
                     + StringResources.a(-896223810) + drive.DriveFormat + StringResources.a(-896223872);
        }

        MessageBox.Show(report, StringResources.a(-896226696));
    }

    /// <summary>
    /// Fills a 26-slot array from the start with fixed drives only. Slots after the last match stay
    /// null, so callers must stop at the first null.
    /// </summary>
    public static string[] GetFixedDriveRoots()
    {
        string[] roots = new string[26];
        int count = 0;

        foreach (DriveInfo drive in DriveInfo.GetDrives())
        {
            if (drive.DriveType == DriveType.Fixed)
            {
                // Remove(2) keeps the first two characters, turning "C:\" into "C:".
                roots[count] = drive.Name.Remove(2);
                count++;
            }
        }

        return roots;
    }

    /// <summary>
    /// Same layout as GetFixedDriveRoots, but removable drives are included alongside fixed ones.
    /// </summary>
    public static string[] GetOtherDriveRoots()
    {
        string[] roots = new string[26];
        int count = 0;

        foreach (DriveInfo drive in DriveInfo.GetDrives())
        {
            if (drive.DriveType == DriveType.Fixed || drive.DriveType == DriveType.Removable)
            {
                roots[count] = drive.Name.Remove(2);
                count++;
            }
        }

        return roots;
    }

    public static string GetTodayDateString()
    {
        // Date clears the time part, and both the format string and the culture come from
        // resources, so the output does not depend on the user's culture.
        return DateTime.Now.Date.ToString(StringResources.a(-896226712), new CultureInfo(StringResources.a(-896226728)));
    }

    /// <summary>
    /// Any exception from FileInfo, such as null, empty or malformed input, is caught and returns
    /// false. For "C:\a.txt" the directory is "C:\" and the name is "a.txt", so the result is true.
    /// </summary>
    public static bool IsValidFilePath(string path)
    {
        try
        {
            FileInfo info = new FileInfo(path);
            // DirectoryName is null for a root such as "C:\", and the IndexOfAny call then throws,
            // which the catch turns into false.
            string directoryName = info.DirectoryName;
            string fileName = info.Name;

            if (directoryName.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
                return false;

            if (fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                return false;

            if (directoryName == string.Empty || fileName == string.Empty)
                return false;

            return true;
        }
        catch
        {
            return false;
        }
    }

    public static bool IsFirstVersionInstalled(string folder)
    {
        if (!Directory.Exists(folder))
            return false;

        string fileName = StringResources.a(-896226732);

        // Folder and file name are joined by plain concatenation, so the folder must end with a
        // separator unless the resource name starts with one.
        if (!File.Exists(folder + fileName))
            return false;

        string version = FileVersionInfo.GetVersionInfo(folder + fileName).FileVersion;
        // A null FileVersion means the file has no version resource and counts as not installed.
        return version != null && version.StartsWith(StringResources.a(-896226766));
    }

    public static bool IsSecondVersionInstalled(string folder)
    {
        if (!Directory.Exists(folder))
            return false;

        string fileName = StringResources.a(-896226774);

        if (!File.Exists(folder + fileName))
            return false;

        string version = FileVersionInfo.GetVersionInfo(folder + fileName).FileVersion;
        // Passes when the version starts with any one of three accepted prefixes.
        return version != null
               && (version.StartsWith(StringResources.a(-896226791))
                   || version.StartsWith(StringResources.a(-896226793))
                   || version.StartsWith(StringResources.a(-896226803)));
    }

    public static bool EnsureParentDirectory(string path)
    {
        if (!IsValidFilePath(path))
            return false;

        try
        {
            // GetFullPath resolves a relative path against the current directory before the parent
            // folder is taken.
            string directory = Path.GetDirectoryName(Path.GetFullPath(path));

            if (!Directory.Exists(directory))
                Directory.CreateDirectory(directory);

            return true;
        }
        catch
        {
            return false;
        }
    }

    public static bool IsDriveRootPath(string path)
    {
        // Only an uppercase letter followed by a colon matches: "C:" passes, while "c:" and "C:\"
        // fail.
        return path.Length == 2 && path[0] >= 'A' && path[0] <= 'Z' && path[1] == ':';
    }

    /// <summary>
    /// Asks QueryDosDevice for the target of each letter from A to Z and returns the first letter
    /// whose target equals devicePath, or an empty string when none matches.
    /// </summary>
    public static string FindUnusedDriveLetter(StringBuilder devicePath)
    {
        if (devicePath.Length == 0)
            return string.Empty;

        // Capacity and maximum capacity are both 100, which matches the maxLength given to
        // QueryDosDevice.
        StringBuilder buffer = new StringBuilder(100, 100);

        for (char letter = 'A'; letter <= 'Z'; letter++)
        {
            QueryDosDevice(letter.ToString() + StringResources.a(-896226565), buffer, 100);

            if (buffer.ToString().Equals(devicePath.ToString()))
                return letter.ToString();
        }

        return string.Empty;
    }

    /// <summary>
    /// The single element is null.
    /// </summary>
    public static string[] CreateEmptyStringArray()
    {
        return new string[1];
    }

    public sealed class DriveRecord
    {
        public string Key;
        public string Value;
        public string Tag;
    }
}
