/*
 * Contract for a toggleable overlay widget that receives each MatchSnapshot through ApplySnapshot.
 */
using SiegeCompanion.Core.Models;

namespace SiegeCompanion.Core.Widgets;

public interface IOverlayWidget
{
    string WidgetId { get; }
    string DisplayName { get; }
    bool IsEnabled { get; set; }
    void ApplySnapshot(MatchSnapshot snapshot);
}
