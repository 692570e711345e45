/*
 * Positional record bundling install detection, shortcut, executable, working and matches paths, a
 * process-running flag, and a status message.
 */
namespace SiegeCompanion.Data.StatsCc;

public sealed record StatsCcInstallInfo(
    bool IsInstalled,
    string ShortcutPath,
    string ExecutablePath,
    string WorkingDirectory,
    string MatchesDirectory,
    bool IsProcessRunning,
    string StatusMessage);
