/*
 * Placeholder sources for inputs that cannot be read. Each passes only its id, name, description
 * and limitation into the capabilities, leaving IsEnabled and every freshness field unset.
 * StartAsync logs the limitation and publishes one Idle snapshot carrying it as the integrity
 * banner. The source then publishes nothing more, and stopping uses the base no-op.
 */
using SiegeCompanion.Core.Logging;
using SiegeCompanion.Core.Models;

namespace SiegeCompanion.Data.Sources;

public abstract class UnavailableDataSource(string sourceId, string displayName, string description, string limitation)
    : MatchDataSource(new() { SourceId = sourceId, DisplayName = displayName, Description = description, LimitationSummary = limitation })
{
    public override Task StartAsync(CancellationToken cancellationToken = default)
    {
        AppLog.Logger.Warning("{SourceId}: {Limitation}", SourceId, Capabilities.LimitationSummary);
        // Published synchronously, so CurrentSnapshot is set as soon as StartAsync returns; every
        // data field keeps its default.
        Publish(new MatchSnapshot
        {
            SourceId = SourceId,
            Timestamp = DateTimeOffset.Now,
            Phase = MatchPhase.Idle,
            IntegrityBanner = Capabilities.LimitationSummary
        });
        return Task.CompletedTask;
    }
}

/// <summary>
/// The four concrete placeholders differ only in the id, name, description and limitation text they
/// pass to the base.
/// </summary>
public sealed class StatsCcUiCaptureDataSource() : UnavailableDataSource(
    "stats-cc-ui",
    "stats.cc window capture",
    "Reads the live match from the stats.cc window.",
    "Reading the stats.cc window needs Windows UI capture, not in this build.");

public sealed class UbisoftOfficialLiveDataSource() : UnavailableDataSource(
    "ubisoft-live",
    "Ubisoft live match data",
    "Reads the live match from Ubisoft's own services.",
    "Ubisoft publishes no live match API for Siege.");

public sealed class OcrHudDataSource() : UnavailableDataSource(
    "ocr-hud",
    "Game HUD (OCR)",
    "Reads map, round, score and operators from the game's HUD.",
    "Reading the game's HUD needs screen capture and OCR, not in this build.");

public sealed class ReplayFolderDataSource() : UnavailableDataSource(
    "replay-folder",
    "Replay folder",
    "Reads finished matches from Siege's .rec replay files.",
    "Siege's .rec replay files are a binary format this build cannot read.");
