/*
 * Describes a data source for display and declares, for each category of match data, which
 * provenance the source can supply. Any category left unset defaults to Unavailable, the enum's
 * first member.
 */
namespace SiegeCompanion.Core.Models;

public sealed class DataSourceCapabilities
{
    public required string SourceId { get; init; }
    public required string DisplayName { get; init; }
    public required string Description { get; init; }
    public bool IsEnabled { get; init; }
    public string LimitationSummary { get; init; } = string.Empty;

    public DataFreshness Map { get; init; }
    public DataFreshness GameMode { get; init; }
    public DataFreshness RoundAndScore { get; init; }
    public DataFreshness Side { get; init; }
    public DataFreshness Roster { get; init; }
    public DataFreshness Operators { get; init; }
    public DataFreshness ScoreboardStats { get; init; }
    public DataFreshness MatchBoundaries { get; init; }
}
