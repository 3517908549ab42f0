using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.SQLite;
using System.Data.SQLite.EF6;

namespace RiskPredictionModel.Common.Data
{
    /// <summary>
    /// Registers the SQLite provider with Entity Framework in code, so no config file needs a
    /// provider section. Entity Framework finds this class in the context's assembly by itself.
    /// </summary>
    public class RiskPredictionModelConfiguration : DbConfiguration
    {
        public RiskPredictionModelConfiguration()
        {
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            SetProviderServices("System.Data.SQLite", (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices)));
        }
    }
}
