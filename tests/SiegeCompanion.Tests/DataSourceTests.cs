/*
 * xUnit tests for the catalog, the log file, the mock match and the stats.cc source. Asynchronous
 * behaviour is checked by polling with Until rather than awaiting events.
 */
using SiegeCompanion.Core.DataSources;
using SiegeCompanion.Core.Logging;
using SiegeCompanion.Core.Models;
using SiegeCompanion.Core.Settings;
using SiegeCompanion.Data;
using SiegeCompanion.Data.Sources;
using SiegeCompanion.Data.StatsCc;
using Xunit;

namespace SiegeCompanion.Tests;

public sealed class DataSourceTests
{
    [Fact]
    public async Task Catalog_HoldsSixSources_AndTheDisabledOnesPublishTheirLimitation()
    {
        var sources = DataSourceCatalog.CreateAll();
        // Six distinct ids, of which only mock and stats-cc are enabled, in that order.
        Assert.Equal(6, sources.Select(s => s.SourceId).Distinct().Count());
        Assert.Equal(["mock", "stats-cc"], sources.Where(s => s.Capabilities.IsEnabled).Select(s => s.SourceId));

        // A placeholder publishes inside StartAsync, so CurrentSnapshot is readable right after
        // the await.
        var source = sources.OfType<UnavailableDataSource>().First();
        await source.StartAsync();
        Assert.Equal(MatchPhase.Idle, source.CurrentSnapshot!.Phase);
        Assert.Equal(source.Capabilities.LimitationSummary, source.CurrentSnapshot.IntegrityBanner);
    }

    [Fact]
    public void AppLog_WritesTheLogFile()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        AppLog.Initialize(folder);
        AppLog.Close();
        Assert.Contains("Logging initialized", File.ReadAllText(Directory.GetFiles(folder, "siege-companion-*.log").Single()));
    }

    [Fact]
    public async Task Mock_PlaysOneMatchToFourRounds_AndStopsWhenAsked()
    {
        await using var source = new MockMatchDataSource(TimeSpan.FromMilliseconds(2));
        List<object> events = [];
        source.SnapshotUpdated += (_, s) => events.Add(s);
        source.MatchBoundaryDetected += (_, e) => events.Add(e.Kind);
        await source.StartAsync();
        // MatchEnded is raised after the final snapshot, so once it is the last event, events[^2]
        // is that final snapshot.
        await Until(() => events.LastOrDefault() is MatchBoundaryKind.MatchEnded);

        Assert.Equal(MatchBoundaryKind.MatchStarted, events[0]);
        var last = (MatchSnapshot)events[^2];
        Assert.Equal(MatchPhase.MatchEnded, last.Phase);
        Assert.False(last.MatchActive.Value);
        Assert.Equal(4, Math.Max(last.Team0Score.Value, last.Team1Score.Value));
        Assert.All(events.OfType<MatchSnapshot>(), s =>
        {
            Assert.Equal(10, s.Players.Count);
            // Reflection picks every FieldValue<T> property of the snapshot, and dynamic reads
            // Freshness because T differs from property to property.
            Assert.All(typeof(MatchSnapshot).GetProperties().Select(p => p.GetValue(s)).Where(v => v?.GetType().Name == "FieldValue`1"),
                v => Assert.Equal(DataFreshness.Mock, ((dynamic)v!).Freshness));
        });

        // At 20 ms per tick, 70 ms covers only a few phases, far short of a four-round match. The
        // snapshot held at stop must still be the same reference 100 ms later, proving nothing is
        // published after StopAsync.
        var stopped = new MockMatchDataSource(TimeSpan.FromMilliseconds(20));
        await stopped.StartAsync();
        await Task.Delay(70);
        await stopped.StopAsync();
        var atStop = stopped.CurrentSnapshot;
        await Task.Delay(100);
        Assert.Same(atStop, stopped.CurrentSnapshot);
    }

    [Fact]
    public async Task StatsCc_DefaultSource_PublishesTheNewestMatchFile_ThenEachFileWritten_OnceItsFolderExists()
    {
        var config = Directory.CreateTempSubdirectory().FullName;
        // On Unix, .NET resolves SpecialFolder.ApplicationData from XDG_CONFIG_HOME, so the
        // detected matches folder lands under this temporary directory.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
        Assert.Contains("not installed", StatsCcLocator.Detect("/nonexistent/stats.cc.lnk").StatusMessage);
        await using var source = DataSourceCatalog.CreateAll().Single(s => s.SourceId == new AppSettings().ActiveDataSourceId);
        // The folder does not exist yet, so nothing is published.
        await source.StartAsync();
        Assert.Null(source.CurrentSnapshot);

        var folder = Directory.CreateDirectory(Path.Combine(config, "stats.cc", "matches")).FullName;
        var match = File.ReadAllText(Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "stubs", "stats.cc", "matches")).Single());
        File.WriteAllText(Path.Combine(folder, "old.json"), match);
        List<string?> events = [];
        // These handlers are attached after the second start's initial read is wanted, so the
        // catch-up read shows up only as its match id, with no boundary.
        source.SnapshotUpdated += (_, s) => events.Add(s.MatchId.Value);
        source.MatchBoundaryDetected += (_, e) => events.Add($"{e.Kind} {e.Detail}");
        await source.StartAsync();

        var snapshot = source.CurrentSnapshot!;
        Assert.Equal(FieldValue<string>.FromLocalAppCache("Oregon"), snapshot.MapName);
        Assert.Equal(TeamSide.Defense, snapshot.LocalPlayerSide.Value);
        Assert.Equal(FieldValue<string>.PostMatch("Platinum II"), snapshot.Players[0].CurrentRank);
        // The second player's file entry has no currentRank, so the field is Unavailable.
        Assert.False(snapshot.Players[1].CurrentRank.IsPresent);

        // The rewrite of old.json repeats the same id without boundaries. bad.json fails on the
        // unknown phase "Lunch" and is skipped. m2.json brings a new id, so it raises MatchStarted
        // m2.
        File.WriteAllText(Path.Combine(folder, "old.json"), match);
        match = match.Replace("5f1c2a9e-sample", "m2");
        File.WriteAllText(Path.Combine(folder, "bad.json"), """{ "matchId": "bad", "phase": "Lunch" }""");
        File.WriteAllText(Path.Combine(folder, "m2.json"), match);
        await Until(() => events.Contains("MatchStarted m2"));
        // Switching the phase from InRound to MatchEnded for the same id raises MatchEnded m2
        // after its snapshot.
        File.WriteAllText(Path.Combine(folder, "m2.json"), match.Replace("InRound", "MatchEnded"));
        await Until(() => events.Contains("MatchEnded m2"));

        // Distinct collapses repeated reads caused by multiple watcher events, keeping first
        // occurrences: start before its snapshot, end after.
        Assert.Equal(["5f1c2a9e-sample", "MatchStarted m2", "m2", "MatchEnded m2"], events.Distinct());
    }

    private static async Task Until(Func<bool> condition)
    {
        // Polls every 25 ms for up to 200 tries, about 5 seconds. A timeout returns silently, so
        // the following assertions report the failure.
        for (var i = 0; i < 200 && !condition(); i++) await Task.Delay(25);
    }
}
