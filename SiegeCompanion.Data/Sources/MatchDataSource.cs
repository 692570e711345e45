/*
 * Defines the base that every match data source builds on. Subclasses implement StartAsync and
 * call Publish, which stores the newest snapshot and raises SnapshotUpdated. They also call
 * RaiseBoundary to report a match start or end, stamped with the boundary freshness declared in
 * Capabilities. DisposeAsync only runs StopAsync, and the default StopAsync does nothing.
 */
using SiegeCompanion.Core.DataSources;
using SiegeCompanion.Core.Models;

namespace SiegeCompanion.Data.Sources;

public abstract class MatchDataSource(DataSourceCapabilities capabilities) : IMatchDataSource
{
    public string SourceId => Capabilities.SourceId;
    public DataSourceCapabilities Capabilities { get; } = capabilities;
    public MatchSnapshot? CurrentSnapshot { get; private set; }

    public event EventHandler<MatchSnapshot>? SnapshotUpdated;
    public event EventHandler<MatchBoundaryEventArgs>? MatchBoundaryDetected;

    public abstract Task StartAsync(CancellationToken cancellationToken = default);

    public virtual Task StopAsync(CancellationToken cancellationToken = default) => Task.CompletedTask;

    public ValueTask DisposeAsync() => new(StopAsync());

    protected void Publish(MatchSnapshot snapshot)
    {
        // CurrentSnapshot is set before the event fires, so a handler that reads it sees the
        // snapshot it was just given.
        CurrentSnapshot = snapshot;
        SnapshotUpdated?.Invoke(this, snapshot);
    }

    protected void RaiseBoundary(MatchBoundaryKind kind, string? matchId) =>
        MatchBoundaryDetected?.Invoke(this, new MatchBoundaryEventArgs
        {
            Kind = kind,
            Timestamp = DateTimeOffset.Now,
            Freshness = Capabilities.MatchBoundaries,
            Detail = matchId
        });
}
