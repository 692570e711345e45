namespace SiegeCompanion.Core.Models;

/// <summary>
/// Wraps a single data field with its provenance.
/// Use helper factories per source; never construct directly in source code.
/// </summary>
public sealed record FieldValue<T>(
    T? Value,
    DataFreshness Freshness,
    string? Note = null)
{
    /// <summary>
    /// For value types T? is plain T, so Unavailable still carries 0 or false; only the freshness
    /// check marks it absent.
    /// </summary>
    public bool IsPresent => Freshness != DataFreshness.Unavailable && Value is not null;

    public static FieldValue<T> Unavailable(string? note = null) =>
        new(default, DataFreshness.Unavailable, note);

    /// <summary>
    /// A null note falls back to the attribution text; PostMatch keeps a null note.
    /// </summary>
    public static FieldValue<T> Mock(T value, string? note = null) =>
        new(value, DataFreshness.Mock, note ?? "Simulated by MockMatchDataSource");

    public static FieldValue<T> FromLocalAppCache(T value, string? note = null) =>
        new(value, DataFreshness.LocalAppCache, note ?? "From stats.cc local match file");

    public static FieldValue<T> PostMatch(T value, string? note = null) =>
        new(value, DataFreshness.PostMatch, note);
}
