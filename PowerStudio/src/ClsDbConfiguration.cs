using System.Data.Entity;
using System.Data.SQLite;
using System.Data.SQLite.EF6;

namespace PowerStudio
{
    /// <summary>
    /// Registers SQLite's ADO.NET provider factories, which the configuration file cannot do on
    /// .NET. Entity Framework finds this class in the assembly of the database contexts; the
    /// provider services themselves are named in App.config.
    /// </summary>
    public class ClsDbConfiguration : DbConfiguration
    {
        public ClsDbConfiguration()
        {
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
        }
    }
}
