/*
 * Models the state of a match at one moment as init-only objects: a MatchSnapshot with match-level
 * fields and a list of PlayerSnapshot entries. Each optional field is a FieldValue that starts as
 * Unavailable, so a source sets only what it knows. Readers check IsPresent before using a value.
 */
namespace SiegeCompanion.Core.Models;

public sealed class PlayerSnapshot
{
    /// <summary>
    /// DisplayName and TeamIndex are the only required members; a source may leave every other
    /// field at its default.
    /// </summary>
    public required string DisplayName { get; init; }
    public required int TeamIndex { get; init; }
    public string? ProfileId { get; init; }
    public int? SquadId { get; init; }
    public bool IsLocalPlayer { get; init; }

    /// <summary>
    /// Unlike the other defaults, the operator field carries a note explaining why it is absent.
    /// </summary>
    public FieldValue<string> OperatorName { get; init; } = FieldValue<string>.Unavailable("Operator not available from current source");
    public FieldValue<int> Kills { get; init; } = FieldValue<int>.Unavailable();
    public FieldValue<int> Deaths { get; init; } = FieldValue<int>.Unavailable();
    public FieldValue<int> Assists { get; init; } = FieldValue<int>.Unavailable();
    public FieldValue<int> Score { get; init; } = FieldValue<int>.Unavailable();
    public FieldValue<int> Level { get; init; } = FieldValue<int>.Unavailable();

    // Profile / rank fields — populated from stats.cc post-match data
    public FieldValue<string> PeakRank { get; init; } = FieldValue<string>.Unavailable();
    public FieldValue<string> CurrentRank { get; init; } = FieldValue<string>.Unavailable();
    public FieldValue<int> LifetimeMatches { get; init; } = FieldValue<int>.Unavailable();
    public FieldValue<double> LifetimeKd { get; init; } = FieldValue<double>.Unavailable();
    public FieldValue<double> LifetimeWinRate { get; init; } = FieldValue<double>.Unavailable();
    public FieldValue<double> LifetimeKpm { get; init; } = FieldValue<double>.Unavailable();
    public FieldValue<double> LifetimeHs { get; init; } = FieldValue<double>.Unavailable();
}

/// <summary>
/// Because this is a record, a with-expression can derive a new snapshot that changes only some
/// fields. Equality compares each property, but Players is compared by list reference, not element
/// by element.
/// </summary>
public sealed record MatchSnapshot
{
    public required string SourceId { get; init; }
    public required DateTimeOffset Timestamp { get; init; }
    public required MatchPhase Phase { get; init; }

    public FieldValue<string> MapName { get; init; } = FieldValue<string>.Unavailable();
    public FieldValue<string> GameMode { get; init; } = FieldValue<string>.Unavailable();
    public FieldValue<int> RoundNumber { get; init; } = FieldValue<int>.Unavailable();
    public FieldValue<int> Team0Score { get; init; } = FieldValue<int>.Unavailable();
    public FieldValue<int> Team1Score { get; init; } = FieldValue<int>.Unavailable();

    public FieldValue<TeamSide> LocalPlayerSide { get; init; } = FieldValue<TeamSide>.Unavailable();
    public FieldValue<TeamSide> Team0Side { get; init; } = FieldValue<TeamSide>.Unavailable();
    public FieldValue<TeamSide> Team1Side { get; init; } = FieldValue<TeamSide>.Unavailable();

    /// <summary>
    /// Wrapped in a FieldValue, so an unknown match state stays distinct from false.
    /// </summary>
    public FieldValue<bool> MatchActive { get; init; } = FieldValue<bool>.Unavailable();

    /// <summary>Stable match identifier (stats.cc matchId). Absent while in lobby.</summary>
    public FieldValue<string> MatchId { get; init; } = FieldValue<string>.Unavailable();

    /// <summary>
    /// Defaults to an empty list rather than null, so consumers can enumerate it without a null
    /// check.
    /// </summary>
    public IReadOnlyList<PlayerSnapshot> Players { get; init; } = [];

    /// <summary>Reserved for future "pre-match data not available" message.</summary>
    public string IntegrityBanner { get; init; } = string.Empty;
}
