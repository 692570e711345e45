/*
 * Holds one process-wide Serilog logger. Until Initialize runs, it writes only to debug output;
 * Initialize then swaps in a logger that also writes daily rolling files. Close disposes whichever
 * logger is current at that moment.
 */
namespace SiegeCompanion.Core.Logging;

using Serilog;
using Serilog.Events;

public static class AppLog
{
    public static ILogger Logger { get; private set; } = new LoggerConfiguration()
        .MinimumLevel.Debug()
        .WriteTo.Debug()
        .CreateLogger();

    public static void Initialize(string logDirectory)
    {
        System.IO.Directory.CreateDirectory(logDirectory);
        // Daily rolling inserts the date before the extension, so the trailing dash separates
        // prefix and date, giving one file per day with the newest fourteen kept.
        var logPath = System.IO.Path.Combine(logDirectory, "siege-companion-.log");

        Logger = new LoggerConfiguration()
            .MinimumLevel.Debug()
            .MinimumLevel.Override("Microsoft", LogEventLevel.Information)
            .Enrich.FromLogContext()
            .WriteTo.Debug(outputTemplate: "[{Timestamp:HH:mm:ss} {Level:u3}] {Message:lj}{NewLine}{Exception}")
            .WriteTo.File(logPath,
                rollingInterval: RollingInterval.Day,
                retainedFileCountLimit: 14,
                shared: true,
                outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}")
            .CreateLogger();

        Logger.Information("Logging initialized at {LogDirectory}", logDirectory);
    }

    public static void Close() => (Logger as IDisposable)?.Dispose();
}
