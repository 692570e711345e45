/*
 * Returns a read-only list holding one instance of each of the six match data source classes.
 */
using SiegeCompanion.Core.DataSources;
using SiegeCompanion.Data.Sources;

namespace SiegeCompanion.Data;

public static class DataSourceCatalog
{
    /// <summary>
    /// Each call constructs new instances, kept in the order written here.
    /// </summary>
    public static IReadOnlyList<IMatchDataSource> CreateAll() =>
    [
        new MockMatchDataSource(),
        new StatsCcUiCaptureDataSource(),
        new StatsCcDataSource(),
        new UbisoftOfficialLiveDataSource(),
        new OcrHudDataSource(),
        new ReplayFolderDataSource()
    ];
}
