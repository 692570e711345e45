/*
 * Defines the contract for a match data provider: it is started and stopped asynchronously, raises
 * SnapshotUpdated with each new MatchSnapshot and MatchBoundaryDetected when a match starts or
 * ends, and exposes its latest snapshot and its per-field capabilities.
 */
using SiegeCompanion.Core.Models;

namespace SiegeCompanion.Core.DataSources;

public sealed class MatchBoundaryEventArgs : EventArgs
{
    public required MatchBoundaryKind Kind { get; init; }
    public required DateTimeOffset Timestamp { get; init; }
    public required DataFreshness Freshness { get; init; }
    public string? Detail { get; init; }
}

public enum MatchBoundaryKind
{
    MatchStarted,
    MatchEnded
}

public interface IMatchDataSource : IAsyncDisposable
{
    string SourceId { get; }
    DataSourceCapabilities Capabilities { get; }

    event EventHandler<MatchSnapshot>? SnapshotUpdated;
    event EventHandler<MatchBoundaryEventArgs>? MatchBoundaryDetected;

    Task StartAsync(CancellationToken cancellationToken = default);
    Task StopAsync(CancellationToken cancellationToken = default);

    MatchSnapshot? CurrentSnapshot { get; }
}
