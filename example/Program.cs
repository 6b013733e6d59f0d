/*
 * Runs each SystemInfo query once, printing every result after its method's name, and then shows
 * the drive report. The first command-line argument is the folder given to both installed-version
 * checks. The second is wrapped in a StringBuilder and is the device path for
 * FindUnusedDriveLetter.
 */
using System;
using System.Text;

// Example.exe <folder> <device path>: prints what SystemInfo finds, then shows its drive report.
public sealed class Program
{
    public static void Main(string[] args)
    {
        Console.WriteLine("EnsureWorkingFolder: " + SystemInfo.EnsureWorkingFolder());
        Console.WriteLine("QueryFirstWmiProperty: " + SystemInfo.QueryFirstWmiProperty());
        Console.WriteLine("QuerySecondWmiProperty: " + SystemInfo.QuerySecondWmiProperty());
        Console.WriteLine("DumpWmiProperties: " + SystemInfo.DumpWmiProperties());
        Console.WriteLine("IsFirstVersionInstalled: " + SystemInfo.IsFirstVersionInstalled(args[0]));
        Console.WriteLine("IsSecondVersionInstalled: " + SystemInfo.IsSecondVersionInstalled(args[0]));
        Console.WriteLine("FindUnusedDriveLetter: " + SystemInfo.FindUnusedDriveLetter(new StringBuilder(args[1])));
        SystemInfo.ShowDriveReport();
    }
}
