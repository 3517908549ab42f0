/*
 * Wraps one Entity Framework context over the model's tables, with lookups and inserts for each
 * table. Query methods return queries that run lazily, so their results must be enumerated before
 * the repository is disposed. Most inserts save at once, but InsertMissingData and
 * InsertListOfMissingData only add, and the caller must call SaveChanges. Name filters compare
 * lower-cased values, so matching ignores case.
 */
using RiskPredictionModel.Common.Models;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Entity;
using System.Linq;

namespace RiskPredictionModel.Common.Data
{
	public class Repository : IDisposable
	{
		/// <summary>
		/// Each Repository owns its context, and disposing one leaves the others untouched.
		/// </summary>
		private RiskPredictionModelContext _riskContext;

		public Repository()
		{
			_riskContext = new RiskPredictionModelContext(ConfigurationManager.ConnectionStrings["RiskPredictionModel"].ConnectionString);
		}

		public Repository(string connectionString)
		{
			_riskContext = new RiskPredictionModelContext(connectionString);
		}

		#region Betas

		public IEnumerable<string> GetBetaSetNames()
		{
			return _riskContext.Betas.Select(x => x.BetaSetName);
		}

		public BetaVariables GetBetaBySet(string betaSetName)
		{
			// Returns null when no set matches, which InsertOrUpdateBeta uses to choose between
			// insert and update.
			return _riskContext.Betas.FirstOrDefault(x => x.BetaSetName.ToLower() == betaSetName.ToLower());
		}

		public void InsertOrUpdateBeta(BetaVariables beta)
		{
			var existing = GetBetaBySet(beta.BetaSetName);
			if (existing == null)
			{
				_riskContext.Betas.Add(beta);
			}
			else
			{
				// The key is copied first so that SetValues keeps the tracked row's key and
				// overwrites only its other values.
				beta.Key = existing.Key;
				_riskContext.Entry(existing).CurrentValues.SetValues(beta);
			}
			_riskContext.SaveChanges();
		}
		#endregion

		#region MissingDataLookup

		public IEnumerable<MissingDataLookup> GetMissingDataLookupByType(int type)
		{
			// Only rows with value 2 are returned, so for a combination type this gives just the
			// variables set to 2 in it.
			return _riskContext.MissingDataLookup.Where(x => x.Type == type && x.Value == 2);
		}

		public void InsertMissingDataLookup(MissingDataLookup missingDataLookup)
		{
			_riskContext.MissingDataLookup.Add(missingDataLookup);
			_riskContext.SaveChanges();
		}

		#endregion


		#region MissingData

		public IEnumerable<MissingData> GetMissingDataByType(int type)
		{
			return _riskContext.MissingData.Where(x => x.Type == type);
		}

		public void InsertMissingData(MissingData missingData)
		{
			_riskContext.MissingData.Add(missingData);
		}

		public void InsertListOfMissingData(List<MissingData> missingData)
		{
			_riskContext.MissingData.AddRange(missingData);
		}

		public void RemoveMissingData()
		{
			// All rows are loaded for removal and are deleted by the save that follows.
			_riskContext.MissingData.RemoveRange(_riskContext.MissingData);
			_riskContext.SaveChanges();
		}
		#endregion

		#region DataSet

		public IEnumerable<DataSetItem> GetDataSetItemsBySetName(string dataSetName)
		{
			return _riskContext.DataSetItems.Where(x => x.DataSetName.ToLower() == dataSetName.ToLower());
		}

		public void InsertDataSetItem(DataSetItem dataSetItem)
		{
			_riskContext.DataSetItems.Add(dataSetItem);
			_riskContext.SaveChanges();
		}
		#endregion

		#region RiskRate

		public IEnumerable<RiskRate> GetRiskRatesByType(string riskRateType)
		{
			return _riskContext.RiskRates.Where(x => x.RiskRateType.ToLower() == riskRateType.ToLower());
		}

		public void InsertRiskRate(RiskRate riskRate)
		{
			_riskContext.RiskRates.Add(riskRate);
			_riskContext.SaveChanges();
		}

		#endregion


		public void SaveChanges()
		{
			_riskContext.SaveChanges();
		}
	
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				_riskContext.Dispose();
				// Setting the context to null makes any later call on this Repository fail.
				_riskContext = null;
			}
		}
	}
}
