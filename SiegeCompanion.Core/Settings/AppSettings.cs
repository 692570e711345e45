/*
 * Holds user preferences as mutable properties with defaults. They cover the active data source,
 * stats.cc launching, window placement, overlay visuals, hotkey strings, background image tuning
 * and tray behaviour. Values are plain strings and numbers, and nothing here checks ranges or
 * hotkey syntax.
 */
namespace SiegeCompanion.Core.Settings;

public sealed class AppSettings
{
    // ── Data source ─────────────────────────────────────────────────────────
    public string ActiveDataSourceId { get; set; } = "stats-cc";

    // ── External integrations ────────────────────────────────────────────────
    public string StatsCcShortcutPath { get; set; } =
        System.IO.Path.Combine(
            System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData),
            @"Microsoft\Windows\Start Menu\Programs\stats.cc.lnk");

    /// <summary>
    /// These two flags are independent: by default stats.cc launching is on while the overlay
    /// starts hidden.
    /// </summary>
    public bool LaunchStatsCcOnStart { get; set; } = true;

    public bool OverlayVisibleOnStart { get; set; } = false;

    // ── Window position ──────────────────────────────────────────────────────
    // Persisted overlay position; -1 means use DPI-aware default.
    public double OverlayLeft { get; set; } = -1;
    public double OverlayTop { get; set; } = -1;

    // Persisted dashboard position; -1 means center on screen.
    public double DashboardLeft { get; set; } = -1;
    /// <summary>
    /// Both position pairs use -1 as a sentinel, so a saved coordinate of exactly -1 cannot be told
    /// apart from having no saved position.
    /// </summary>
    public double DashboardTop { get; set; } = -1;

    // ── Visual ───────────────────────────────────────────────────────────────
    public double OverlayOpacity { get; set; } = 0.92;
    public int OverlayFpsCap { get; set; } = 60;
    public bool ShowMatchHeaderWidget { get; set; } = true;
    public bool ShowScoreboardWidget { get; set; } = true;
    public bool ShowIntegrityBanner { get; set; } = true;

    // ── Hotkeys ──────────────────────────────────────────────────────────────
    public string HotkeyToggleOverlay { get; set; } = "`";
    /// <summary>
    /// Hotkeys are stored as text. Combinations join modifier and key names with plus signs, while
    /// the toggle default is a single backtick character.
    /// </summary>
    public string HotkeyRepositionOverlay { get; set; } = "Ctrl+Shift+R";
    public string HotkeyHideOverlay { get; set; } = "Ctrl+Shift+H";
    public string HotkeyShowOverlay { get; set; } = "Ctrl+Shift+S";
    public string HotkeyLaunchStatsCc { get; set; } = "Ctrl+Shift+L";

    // ── Analysis tab & visual skin ───────────────────────────────────────────
    public bool HotkeyUseHoldMode { get; set; } = false;
    public string CustomBackgroundPath { get; set; } = "";
    public double BackgroundBlur { get; set; } = 0.0;

    // ── stats.cc profile click ───────────────────────────────────────────────
    public string PlayerClickAction { get; set; } = "StatsCc";

    // ── Analysis background image settings ─────────────────────────────────
    public double BackgroundZoom { get; set; } = 100.0;
    public double BackgroundPosX { get; set; } = 50.0;   // 0-100, % of background width
    public double BackgroundPosY { get; set; } = 50.0;   // 0-100, % of background height
    public bool IsRepositionMode { get; set; } = false;
    /// <summary>
    /// OverlayVisible is a separate property from OverlayVisibleOnStart, and both default to false.
    /// </summary>
    public bool OverlayVisible { get; set; } = false;
    public string PreviewMode { get; set; } = "Embedded";  // "Embedded" | "External"
    public string LicenseKey { get; set; } = "";
    public string Theme { get; set; } = "Dark";
    public double OverlayScale { get; set; } = 1.0;
    /// <summary>
    /// CloseToTray and MinimizeToTray below are separate settings that both default to true, and
    /// nothing here keeps them in step.
    /// </summary>
    public bool CloseToTray { get; set; } = true;

    // ── Tray / close-button ───────────────────────────────────────────────────
    // MinimizeToTray: true = closing hides to tray, false = exit the app.
    public bool MinimizeToTray { get; set; } = true;

    // ── AutoUpdate ──────────────────────────────────────────────────────────
    public string SkippedVersion { get; set; } = "";
}
