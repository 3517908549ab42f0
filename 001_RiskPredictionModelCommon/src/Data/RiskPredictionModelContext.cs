/*
 * Gives Entity Framework access to five risk model tables stored in a SQLite database.
 */
using System.Data.Entity;
using System.Data.SQLite;
using RiskPredictionModel.Common.Models;


namespace RiskPredictionModel.Common.Data
{
    public class RiskPredictionModelContext : DbContext
    {
        public RiskPredictionModelContext(string connectionString)
            : base(new SQLiteConnection() { ConnectionString = connectionString }, true)
        {
            // A null initializer stops Entity Framework from creating or checking the schema, so
            // the database must already hold matching tables.
            Database.SetInitializer<RiskPredictionModelContext>(null);
        }
        
        public DbSet<MissingData> MissingData { get; set; }
        public DbSet<MissingDataLookup> MissingDataLookup { get; set; }
        public DbSet<BetaVariables> Betas{ get; set; }
        public DbSet<DataSetItem> DataSetItems { get; set; }
        public DbSet<RiskRate> RiskRates { get; set; }
    }
}
