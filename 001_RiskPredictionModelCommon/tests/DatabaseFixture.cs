using System.Configuration;
using System.Data.SQLite;
using System.IO;
using RiskPredictionModel.Common.Data;
using Xunit;

namespace RiskPredictionModel.Common.Tests
{
    /// <summary>
    /// Builds a new database through the library's own method once for every test that needs it.
    /// </summary>
    public class DatabaseFixture
    {
        public DatabaseFixture()
        {
            File.Delete(new SQLiteConnectionStringBuilder(ConnectionString).DataSource);

            using (var dataService = new DataService())
            {
                dataService.CreateDatabaseIfMissing();
            }
        }

        public static string ConnectionString => ConfigurationManager.ConnectionStrings["RiskPredictionModel"].ConnectionString;
    }

    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture>
    {
    }
}
