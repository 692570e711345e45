/*
 * Reports where stats.cc is expected and whether it is present. The executable path is fixed under
 * local application data and the matches folder under roaming application data. The app counts as
 * installed if either the shortcut or the executable exists, and as running if any process named
 * stats.cc exists. Both facts feed the status message.
 */
using System.Diagnostics;

namespace SiegeCompanion.Data.StatsCc;

public static class StatsCcLocator
{
    public static StatsCcInstallInfo Detect(string shortcutPath)
    {
        var executablePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Programs", "stats.cc", "stats.cc.exe");
        var matchesDirectory = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "stats.cc", "matches");
        var isInstalled = File.Exists(shortcutPath) || File.Exists(executablePath);
        var isProcessRunning = Process.GetProcessesByName("stats.cc").Length > 0;
        // Running wins over installed, so a running process reports "running" even when neither
        // file exists.
        var state = isProcessRunning ? "running" : isInstalled ? "installed but not running" : "not installed";

        return new StatsCcInstallInfo(isInstalled, shortcutPath, executablePath, Path.GetDirectoryName(executablePath)!,
            matchesDirectory, isProcessRunning, $"stats.cc is {state}; its match files are read from {matchesDirectory}.");
    }
}
