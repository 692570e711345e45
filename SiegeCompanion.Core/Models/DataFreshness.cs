/*
 * Labels where a field's value came from, or marks it as absent.
 */
namespace SiegeCompanion.Core.Models;

public enum DataFreshness
{
    Unavailable,
    Mock,
    UserProvided,
    PostMatch,
    Live,
    LocalAppCache
}
