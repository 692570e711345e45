/*
 * Console demo of the data sources. It sets up logging and loads settings from the JSON file named
 * in the first argument, or uses defaults. It lists every catalog source with its capabilities and
 * prints the stats.cc status. It then starts the source whose id matches the settings and prints
 * each boundary event and snapshot until Enter is pressed. Finally it stops that source and
 * disposes all of them.
 */
using System.Text.Json;
using SiegeCompanion.Core.Logging;
using SiegeCompanion.Core.Models;
using SiegeCompanion.Core.Settings;
using SiegeCompanion.Data;
using SiegeCompanion.Data.StatsCc;

AppLog.Initialize(Path.Combine(
    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SiegeCompanion", "logs"));
var settings = args.Length > 0
    ? JsonSerializer.Deserialize<AppSettings>(File.ReadAllText(args[0]))!
    : new AppSettings();

var sources = DataSourceCatalog.CreateAll();
foreach (var s in sources)
    Console.WriteLine($"{s.SourceId,-14} {(s.Capabilities.IsEnabled ? "enabled " : "disabled")} {s.Capabilities.DisplayName}: {s.Capabilities.LimitationSummary}");
Console.WriteLine(StatsCcLocator.Detect(settings.StatsCcShortcutPath).StatusMessage);

var source = sources.FirstOrDefault(s => s.SourceId == settings.ActiveDataSourceId);
// An unknown id ends with exit code 1, after closing the log.
if (source is null)
{
    Console.Error.WriteLine($"No data source has the id \"{settings.ActiveDataSourceId}\".");
    AppLog.Close();
    return 1;
}

// Handlers are attached before StartAsync because the sources can publish or raise a boundary
// during StartAsync itself, and those would otherwise be missed.
source.MatchBoundaryDetected += (_, e) => Console.WriteLine($"== {e.Kind} ({e.Freshness}) {e.Detail}");
source.SnapshotUpdated += (_, s) =>
{
    Console.WriteLine($"{s.Phase}: {Show(s.MapName)}, {Show(s.GameMode)}, round {Show(s.RoundNumber)}, " +
        $"score {Show(s.Team0Score)}-{Show(s.Team1Score)}, sides {Show(s.Team0Side)}/{Show(s.Team1Side)} {s.IntegrityBanner}");
    foreach (var p in s.Players)
        Console.WriteLine($"  {p.DisplayName}{(p.IsLocalPlayer ? " (you)" : "")}, team {p.TeamIndex}, {Show(p.OperatorName)}, " +
            $"{Show(p.Kills)}/{Show(p.Deaths)}/{Show(p.Assists)}, {Show(p.CurrentRank)}");
};

await source.StartAsync();
Console.ReadLine();
await source.StopAsync();
foreach (var s in sources)
    await s.DisposeAsync();
AppLog.Close();
return 0;

// Unavailable fields print as empty text, so missing values leave gaps rather than defaults.
static string Show<T>(FieldValue<T> field) => field.IsPresent ? $"{field.Value}" : "";
