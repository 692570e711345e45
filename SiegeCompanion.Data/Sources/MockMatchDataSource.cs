/*
 * Simulates a whole match on a timer. StartAsync launches PlayMatchAsync in the background and
 * returns at once, and StopAsync cancels that task and waits for it. Each round steps one tick per
 * phase, from OperatorSelect through BetweenRounds, and publishes a snapshot on every tick. At
 * BetweenRounds a random team scores and player stats grow. The match ends when a team reaches 4.
 * It raises MatchStarted before the first tick and MatchEnded after the last snapshot.
 */
using SiegeCompanion.Core.DataSources;
using SiegeCompanion.Core.Models;

namespace SiegeCompanion.Data.Sources;

public sealed class MockMatchDataSource(TimeSpan? tickInterval = null) : MatchDataSource(new()
{
    SourceId = "mock",
    DisplayName = "Mock match",
    Description = "Plays a simulated match, to try the overlay without the game.",
    IsEnabled = true,
    LimitationSummary = "Simulated data, not from the game.",
    Map = DataFreshness.Mock,
    GameMode = DataFreshness.Mock,
    RoundAndScore = DataFreshness.Mock,
    Side = DataFreshness.Mock,
    Roster = DataFreshness.Mock,
    Operators = DataFreshness.Mock,
    ScoreboardStats = DataFreshness.Mock,
    MatchBoundaries = DataFreshness.Mock
})
{
    private static readonly string[] AttackOperators = ["Ash", "Thermite", "Sledge", "Thatcher", "Twitch"];
    private static readonly string[] DefenseOperators = ["Jäger", "Bandit", "Mute", "Smoke", "Valkyrie"];

    private CancellationTokenSource? _cancellation;
    private Task? _match;

    public override Task StartAsync(CancellationToken cancellationToken = default)
    {
        // The linked source lets either the caller's token or StopAsync cancel the running match.
        _cancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        _match = PlayMatchAsync(_cancellation.Token);
        return Task.CompletedTask;
    }

    public override async Task StopAsync(CancellationToken cancellationToken = default)
    {
        // If the source was never started there is nothing to cancel; _cancellation is assigned
        // together with _match, which is why the null-forgiving operator holds.
        if (_match is null) return;
        _cancellation!.Cancel();
        // Cancelling makes Task.Delay throw OperationCanceledException, which is swallowed so a
        // requested stop completes normally; any other exception still surfaces here.
        try { await _match; } catch (OperationCanceledException) { }
    }

    private async Task PlayMatchAsync(CancellationToken cancellationToken)
    {
        var matchId = Guid.NewGuid().ToString("N");
        var random = new Random();
        int[] score = [0, 0];
        // One row per player (10) and three columns: kills, deaths, assists.
        var stats = new int[10, 3];
        // This runs synchronously inside StartAsync, before the first await, so handlers must be
        // attached before starting to see it.
        RaiseBoundary(MatchBoundaryKind.MatchStarted, matchId);

        for (var round = 1; ; round++)
        {
            // Teams swap after round 3: team 0 attacks in rounds 1–3 and defends from round 4 on.
            // Player 1 is the local player on team 0, so the local side always follows sides[0].
            TeamSide[] sides = round <= 3 ? [TeamSide.Attack, TeamSide.Defense] : [TeamSide.Defense, TeamSide.Attack];
            for (var phase = MatchPhase.OperatorSelect; phase <= MatchPhase.BetweenRounds; phase++)
            {
                await Task.Delay(tickInterval ?? TimeSpan.FromSeconds(2), cancellationToken);
                if (phase == MatchPhase.BetweenRounds)
                {
                    // One random team wins the round; with first-to-4, a match lasts between 4
                    // rounds (4–0) and 7 rounds (4–3).
                    score[random.Next(2)]++;
                    // stats.Length is 30, and i / 3 and i % 3 map the flat index to player and
                    // column. For example, i = 7 lands on player 2, column 1 (deaths). Each entry
                    // gains 0 or 1.
                    for (var i = 0; i < stats.Length; i++) stats[i / 3, i % 3] += random.Next(2);
                    // Overwriting the phase makes this tick's snapshot report MatchEnded instead
                    // of BetweenRounds, which also marks MatchActive false.
                    if (score.Max() == 4) phase = MatchPhase.MatchEnded;
                }

                Publish(new MatchSnapshot
                {
                    SourceId = SourceId,
                    Timestamp = DateTimeOffset.Now,
                    Phase = phase,
                    MapName = FieldValue<string>.Mock("Clubhouse"),
                    GameMode = FieldValue<string>.Mock("Ranked"),
                    RoundNumber = FieldValue<int>.Mock(round),
                    Team0Score = FieldValue<int>.Mock(score[0]),
                    Team1Score = FieldValue<int>.Mock(score[1]),
                    LocalPlayerSide = FieldValue<TeamSide>.Mock(sides[0]),
                    Team0Side = FieldValue<TeamSide>.Mock(sides[0]),
                    Team1Side = FieldValue<TeamSide>.Mock(sides[1]),
                    MatchActive = FieldValue<bool>.Mock(phase != MatchPhase.MatchEnded),
                    MatchId = FieldValue<string>.Mock(matchId),
                    Players = [.. Enumerable.Range(0, 10).Select(i => new PlayerSnapshot
                    {
                        DisplayName = $"Player{i + 1}",
                        TeamIndex = i / 5,
                        IsLocalPlayer = i == 0,
                        OperatorName = FieldValue<string>.Mock((sides[i / 5] == TeamSide.Attack ? AttackOperators : DefenseOperators)[i % 5]),
                        Kills = FieldValue<int>.Mock(stats[i, 0]),
                        Deaths = FieldValue<int>.Mock(stats[i, 1]),
                        Assists = FieldValue<int>.Mock(stats[i, 2])
                    })]
                });
                // Returning completes the task, so a later StopAsync awaits an already finished
                // match.
                if (phase == MatchPhase.MatchEnded)
                {
                    RaiseBoundary(MatchBoundaryKind.MatchEnded, matchId);
                    return;
                }
            }
        }
    }
}
