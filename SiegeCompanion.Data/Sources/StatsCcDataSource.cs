/*
 * Turns the JSON match files in a folder into snapshots. StartAsync resolves the folder, either
 * given or detected from default settings. It publishes the most recently written file without
 * boundary events, then watches the folder so each created or changed JSON file is read again with
 * boundaries. Read compares each parsed snapshot with the previous CurrentSnapshot to decide
 * whether to raise MatchStarted before publishing or MatchEnded after. Live fields are tagged
 * LocalAppCache, rank and lifetime fields PostMatch, and absent properties Unavailable.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using SiegeCompanion.Core.DataSources;
using SiegeCompanion.Core.Logging;
using SiegeCompanion.Core.Models;
using SiegeCompanion.Core.Settings;
using SiegeCompanion.Data.StatsCc;

namespace SiegeCompanion.Data.Sources;

public sealed class StatsCcDataSource(string? matchesDirectory = null) : MatchDataSource(new()
{
    SourceId = "stats-cc",
    DisplayName = "stats.cc match files",
    Description = "Reads the match files that the stats.cc app keeps.",
    IsEnabled = true,
    LimitationSummary = "Only what stats.cc has written to its match files.",
    Map = DataFreshness.LocalAppCache,
    GameMode = DataFreshness.LocalAppCache,
    RoundAndScore = DataFreshness.LocalAppCache,
    Side = DataFreshness.LocalAppCache,
    Roster = DataFreshness.LocalAppCache,
    Operators = DataFreshness.LocalAppCache,
    ScoreboardStats = DataFreshness.LocalAppCache,
    MatchBoundaries = DataFreshness.LocalAppCache
})
{
    // Enum fields such as phase and sides are written by name, e.g. "Defense" becomes
    // TeamSide.Defense; a name with no matching member makes deserialization throw.
    private static readonly JsonSerializerOptions JsonOptions = new() { Converters = { new JsonStringEnumConverter() } };

    private FileSystemWatcher? _watcher;

    public override Task StartAsync(CancellationToken cancellationToken = default)
    {
        // Only the detected MatchesDirectory is used; the shortcut path comes from a fresh default
        // AppSettings, not from any loaded settings.
        var directory = matchesDirectory ?? StatsCcLocator.Detect(new AppSettings().StatsCcShortcutPath).MatchesDirectory;
        // With no folder, the source publishes nothing and creates no watcher. Calling StartAsync
        // again once the folder exists does start it.
        if (!Directory.Exists(directory))
        {
            AppLog.Logger.Warning("stats.cc match folder {Directory} not found", directory);
            return Task.CompletedTask;
        }

        // MaxBy gives null for a folder with no JSON files, in which case nothing is published
        // until a file appears.
        var newest = new DirectoryInfo(directory).GetFiles("*.json").MaxBy(file => file.LastWriteTimeUtc);
        // The newest existing file is a catch-up read, so it raises no MatchStarted or MatchEnded.
        if (newest is not null) Read(newest.FullName, raiseBoundaries: false);

        _watcher = new FileSystemWatcher(directory, "*.json");
        // FileSystemWatcher raises these on thread-pool threads, and one write can raise Changed
        // more than once. Read's comparison with the previous snapshot keeps a repeated read of
        // the same state from raising its boundaries again.
        _watcher.Created += (_, e) => Read(e.FullPath, raiseBoundaries: true);
        _watcher.Changed += (_, e) => Read(e.FullPath, raiseBoundaries: true);
        _watcher.EnableRaisingEvents = true;
        return Task.CompletedTask;
    }

    public override Task StopAsync(CancellationToken cancellationToken = default)
    {
        // CurrentSnapshot keeps the last published snapshot after stopping.
        _watcher?.Dispose();
        _watcher = null;
        return Task.CompletedTask;
    }

    private void Read(string path, bool raiseBoundaries)
    {
        MatchSnapshot snapshot;
        // Any failure here is logged and the file is skipped, leaving CurrentSnapshot untouched.
        // That includes an unreadable file, malformed JSON, an unknown enum name, or a player
        // missing name or team.
        try
        {
            snapshot = Parse(JsonNode.Parse(File.ReadAllText(path))!);
        }
        catch (Exception ex)
        {
            AppLog.Logger.Warning(ex, "Skipped stats.cc match file {Path}", path);
            return;
        }

        var previous = CurrentSnapshot;
        var matchId = snapshot.MatchId.Value;
        var ended = snapshot.Phase == MatchPhase.MatchEnded;
        // MatchStarted is raised before publishing, so handlers see it ahead of the snapshot. It
        // needs a present match id that differs from the previous one, in a file not already
        // ended. For example, previous "a" and new "b" in InRound raise MatchStarted b.
        if (raiseBoundaries && !ended && snapshot.MatchId.IsPresent && matchId != previous?.MatchId.Value)
            RaiseBoundary(MatchBoundaryKind.MatchStarted, matchId);
        Publish(snapshot);
        // MatchEnded is raised after publishing, once per match. For example, m2 InRound followed
        // by m2 MatchEnded raises it; re-reading the ended m2 file does not. A null previous makes
        // the first test true, so previous.MatchId is never reached when null.
        if (raiseBoundaries && ended && (previous?.Phase != MatchPhase.MatchEnded || previous.MatchId.Value != matchId))
            RaiseBoundary(MatchBoundaryKind.MatchEnded, matchId);
    }

    private MatchSnapshot Parse(JsonNode match)
    {
        var phase = Field<MatchPhase>(match["phase"]).Value;
        // A missing players array yields an empty roster.
        List<PlayerSnapshot> players = [.. (match["players"]?.AsArray() ?? []).Select(player => new PlayerSnapshot
        {
            DisplayName = player!["name"]!.GetValue<string>(),
            TeamIndex = player["team"]!.GetValue<int>(),
            ProfileId = player["profileId"]?.GetValue<string>(),
            SquadId = player["squad"]?.GetValue<int>(),
            IsLocalPlayer = player["local"]?.GetValue<bool>() == true,
            OperatorName = Field<string>(player["operator"]),
            Kills = Field<int>(player["kills"]),
            Deaths = Field<int>(player["deaths"]),
            Assists = Field<int>(player["assists"]),
            Score = Field<int>(player["score"]),
            Level = Field<int>(player["level"]),
            PeakRank = Field<string>(player["peakRank"], postMatch: true),
            CurrentRank = Field<string>(player["currentRank"], postMatch: true),
            LifetimeMatches = Field<int>(player["matches"], postMatch: true),
            LifetimeKd = Field<double>(player["kd"], postMatch: true),
            LifetimeWinRate = Field<double>(player["winRate"], postMatch: true),
            LifetimeKpm = Field<double>(player["kpm"], postMatch: true),
            LifetimeHs = Field<double>(player["hs"], postMatch: true)
        })];

        // LocalPlayerSide indexes the sides array by the local player's team; e.g. team 1 with
        // sides ["Attack","Defense"] gives Defense. With no local player it is Unavailable.
        // MatchActive is true for every phase except Idle and MatchEnded.
        return new MatchSnapshot
        {
            SourceId = SourceId,
            Timestamp = DateTimeOffset.Now,
            Phase = phase,
            MapName = Field<string>(match["map"]),
            GameMode = Field<string>(match["gameMode"]),
            RoundNumber = Field<int>(match["round"]),
            Team0Score = Field<int>(match["score"]?[0]),
            Team1Score = Field<int>(match["score"]?[1]),
            Team0Side = Field<TeamSide>(match["sides"]?[0]),
            Team1Side = Field<TeamSide>(match["sides"]?[1]),
            LocalPlayerSide = players.Find(player => player.IsLocalPlayer) is { } local
                ? Field<TeamSide>(match["sides"]?[local.TeamIndex])
                : FieldValue<TeamSide>.Unavailable(),
            MatchActive = FieldValue<bool>.FromLocalAppCache(phase is not (MatchPhase.Idle or MatchPhase.MatchEnded)),
            MatchId = Field<string>(match["matchId"]),
            Players = players
        };
    }

    // The JsonNode indexer returns null for both a missing property and an explicit JSON null, so
    // either becomes Unavailable. A value of the wrong type throws here and is caught in Read.
    private static FieldValue<T> Field<T>(JsonNode? node, bool postMatch = false) =>
        node is null ? FieldValue<T>.Unavailable()
        : postMatch ? FieldValue<T>.PostMatch(node.Deserialize<T>(JsonOptions)!)
        : FieldValue<T>.FromLocalAppCache(node.Deserialize<T>(JsonOptions)!);
}
