/*
 * Runs xUnit tests that drive SystemInfo through process-wide inputs it reads: environment
 * variables, fresh temp folders, and a WMI repository text file that the Management stub parses on
 * every GetInstances call. Other inputs are dynamically built assemblies carrying a file version
 * resource, and libc symbolic links that stand for device names. The tests assert only results and
 * visible side effects, such as created folders and the titles of shown forms. Because they share
 * the environment, the tests must run one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Xunit;

// The tests set process-wide environment variables, so none of them may run beside another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class SystemInfoTests
{
    /// <summary>
    /// POSIX symlink stores the target only as text, and the target need not exist, so device names
    /// such as \Device\CdRom0 can be link targets.
    /// </summary>
    [DllImport("libc")]
    private static extern int symlink(string target, string linkPath);

    /// <summary>
    /// The "N" format gives 32 hex digits without hyphens, so each call yields a new empty folder
    /// under the temp path.
    /// </summary>
    private static string NewFolder()
    {
        return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
    }

    /// <summary>
    /// Each call writes to a new folder and repoints WMI_REPOSITORY, so a second call in one test
    /// replaces the whole repository. The stub rereads the file at every query, so the change
    /// applies to the next query.
    /// </summary>
    private static void UseWmiRepository(string text)
    {
        string path = Path.Combine(NewFolder(), "wmi.txt");
        File.WriteAllText(path, text);
        Environment.SetEnvironmentVariable("WMI_REPOSITORY", path);
    }

    /// <summary>
    /// Builds an empty assembly whose AssemblyFileVersion carries the given text.
    /// DefineVersionInfoResource turns that attribute into an unmanaged version resource. Saving
    /// into a fresh folder keeps the reused name "Versioned" from colliding, and the copy
    /// overwrites path, so a later call replaces an earlier file.
    /// </summary>
    private static void MakeVersionedFile(string path, string version)
    {
        string folder = NewFolder();
        AssemblyBuilder builder = AppDomain.CurrentDomain.DefineDynamicAssembly(
            new AssemblyName("Versioned"), AssemblyBuilderAccess.Save, folder);
        builder.SetCustomAttribute(new CustomAttributeBuilder(
            typeof(AssemblyFileVersionAttribute).GetConstructor(new[] { typeof(string) }), new object[] { version }));
        builder.DefineDynamicModule("Versioned.dll", "Versioned.dll");
        builder.DefineVersionInfoResource();
        builder.Save("Versioned.dll");
        File.Copy(Path.Combine(folder, "Versioned.dll"), path, true);
    }

    [Fact]
    public void EnsureWorkingFolderCreatesTheSubfolderOnlyWhenBothValuesMatch()
    {
        string baseFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("-896224148", "-896223351");
        Environment.SetEnvironmentVariable("-896224191", "-896223360");
        Environment.SetEnvironmentVariable("-896224206", baseFolder);

        // With the two variable pairs set as above, the call must return true and create the
        // subfolder named by appending -896224141 to the base path.
        Assert.True(SystemInfo.EnsureWorkingFolder());
        Assert.True(Directory.Exists(baseFolder + "-896224141"));

        // A new base path means the folder made by the first call cannot satisfy the final
        // Directory.Exists check.
        baseFolder += "other";
        Environment.SetEnvironmentVariable("-896224206", baseFolder);
        // Changing one value breaks the pair, so the call must return false and must create
        // nothing.
        Environment.SetEnvironmentVariable("-896224191", "other");

        Assert.False(SystemInfo.EnsureWorkingFolder());
        Assert.False(Directory.Exists(baseFolder + "-896224141"));
    }

    [Fact]
    public void EnsureParentDirectoryMakesTheFolderOfAValidFilePath()
    {
        string file = Path.Combine(NewFolder(), "a", "b", "c.txt");

        Assert.True(SystemInfo.IsValidFilePath(file));
        // The intermediate folders a and b do not exist yet, so this checks that the whole chain
        // is created.
        Assert.True(SystemInfo.EnsureParentDirectory(file));
        Assert.True(Directory.Exists(Path.GetDirectoryName(file)));
        // A bare file name has no folder part to create and is still expected to succeed.
        Assert.True(SystemInfo.EnsureParentDirectory("c.txt"));
    }

    [Theory]
    [InlineData("folder/")]
    [InlineData("")]
    [InlineData(null)]
    public void PathsWithoutAFileNameAreInvalid(string path)
    {
        Assert.False(SystemInfo.IsValidFilePath(path));
        Assert.False(SystemInfo.EnsureParentDirectory(path));
    }

    [Fact]
    public void IsDriveRootPathTakesOnlyAnUppercaseLetterAndAColon()
    {
        Assert.True(SystemInfo.IsDriveRootPath("C:"));
        Assert.False(SystemInfo.IsDriveRootPath("c:"));
        Assert.False(SystemInfo.IsDriveRootPath("C:\\"));
    }

    [Fact]
    public void InstalledVersionsNeedTheFolderTheFileAndAMatchingVersion()
    {
        // The trailing separator lets file names be appended directly to the folder path.
        string folder = NewFolder() + Path.DirectorySeparatorChar;

        // A missing folder, then an existing but empty folder, must both give false before any
        // file is made.
        Assert.False(SystemInfo.IsFirstVersionInstalled(folder + "missing/"));
        Assert.False(SystemInfo.IsSecondVersionInstalled(folder + "missing/"));
        Assert.False(SystemInfo.IsFirstVersionInstalled(folder));
        Assert.False(SystemInfo.IsSecondVersionInstalled(folder));

        MakeVersionedFile(folder + "-896226732", "-896226766.1");
        MakeVersionedFile(folder + "-896226774", "-896226793.1");
        Assert.True(SystemInfo.IsFirstVersionInstalled(folder));
        Assert.True(SystemInfo.IsSecondVersionInstalled(folder));

        // Overwriting the same files with version 1.0 must turn both results back to false, so the
        // version text is checked and not just whether the file exists.
        MakeVersionedFile(folder + "-896226732", "1.0");
        MakeVersionedFile(folder + "-896226774", "1.0");
        Assert.False(SystemInfo.IsFirstVersionInstalled(folder));
        Assert.False(SystemInfo.IsSecondVersionInstalled(folder));
    }

    [Fact]
    public void WmiPropertiesComeFromTheFirstInstance()
    {
        // Two instances of one class: the queries must return the first instance's values, one and
        // two, and not three and four.
        UseWmiRepository("[-896224224]\n-896224024=one\n-896224108=two\n[-896224224]\n-896224024=three\n-896224108=four\n");

        Assert.Equal("one", SystemInfo.QueryFirstWmiProperty());
        Assert.Equal("two", SystemInfo.QuerySecondWmiProperty());

        // With only an instance of another class present, both queries are expected to give an
        // empty string, not null.
        UseWmiRepository("[-896224033]\n-896224024=one\n");

        Assert.Equal("", SystemInfo.QueryFirstWmiProperty());
        Assert.Equal("", SystemInfo.QuerySecondWmiProperty());
    }

    [Fact]
    public void DumpWmiPropertiesFormatsEveryPropertyOfEveryInstance()
    {
        // The expected text repeats -896224071 three times, once per property of the two
        // -896224033 instances (A, B and D). C belongs to the other class and adds nothing. Both
        // the uint values and the string value B count.
        UseWmiRepository("[-896224033]\nA=1\nB=text\n[-896224224]\nC=2\n[-896224033]\nD=3\n");

        Assert.Equal("-896224071-896224071-896224071", SystemInfo.DumpWmiProperties());
    }

    [Fact]
    public void ShowDriveReportShowsTheWmiBoxThenTheDriveInfoBox()
    {
        UseWmiRepository("[-896223879]\n-896223795=C:\n-896223903=3\n[-896223879]\n-896223795=Z:\n-896223903=9\n");
        List<string> titles = new List<string>();

        // Tick is delivered by whatever message loop runs on this thread while ShowDriveReport is
        // showing a form. Each tick records the first open form's title and closes it, so titles
        // holds the boxes in the order they appeared.
        using (Timer timer = new Timer { Interval = 300 })
        {
            timer.Tick += delegate
            {
                if (Application.OpenForms.Count > 0)
                {
                    titles.Add(Application.OpenForms[0].Text);
                    Application.OpenForms[0].Close();
                }
            };
            timer.Start();
            SystemInfo.ShowDriveReport();
        }

        // Exactly two forms must appear, the WMI box first and the drive info box second.
        Assert.Equal(new[] { "-896223827", "-896226696" }, titles);
    }

    [Fact]
    public void FindUnusedDriveLetterGivesTheLetterWhoseDeviceMatches()
    {
        string folder = NewFolder();
        // Each link is named by a drive letter followed by -896226565 and points at a device text,
        // and DOSDEVICES tells SystemInfo which folder to read.
        symlink("\\Device\\HarddiskVolume2", Path.Combine(folder, "C-896226565"));
        symlink("\\Device\\CdRom0", Path.Combine(folder, "E-896226565"));
        Environment.SetEnvironmentVariable("DOSDEVICES", folder);

        // CdRom0 matches the E link and gives "E". Floppy0 matches no link, and an empty builder
        // matches nothing, so both give an empty string.
        Assert.Equal("E", SystemInfo.FindUnusedDriveLetter(new StringBuilder("\\Device\\CdRom0")));
        Assert.Equal("", SystemInfo.FindUnusedDriveLetter(new StringBuilder("\\Device\\Floppy0")));
        Assert.Equal("", SystemInfo.FindUnusedDriveLetter(new StringBuilder()));
    }
}
