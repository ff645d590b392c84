using System;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Solsaren.Tests {

	/// <summary>
	/// Creates the model on the shipped Config files the way Program does.
	/// </summary>
	internal static class Sessions {

		public static SolsaRenHarvest New(string country = null) {

			SolsaRenHarvest harvest = new SolsaRenHarvest(AppContext.BaseDirectory);
			harvest.SetDefaultSession();
			if (country != null) {
				harvest.Country = country;
				harvest.SetDefaultSession(true);
			}
			return harvest;
		}

		public static SolsaRenHarvest Calculated(Forest.Activity activity, string country = null) {

			SolsaRenHarvest harvest = New(country);
			harvest.Activity = activity;
			harvest.CalculateBiomass();
			harvest.CalculateRevenue();
			harvest.CalculateCost();
			return harvest;
		}

		/// <summary>The ha1 (1 ha) and ha2 (whole area) cells of one cost table row.</summary>
		public static (int, int) Cost(Stand stand, string id) {

			System.Data.DataRow row = stand.CostTable.CostDataTable.Rows.Find(id);
			return ((int)row["ha1"], (int)row["ha2"]);
		}

		public static double[] Row(Stand stand, int i) {

			Custom.TableData.BiomassTable.TableRow row = stand.ExtractableBiomassTable.Data[i];
			return new[] { row.Value1, row.Value2, row.Value3, row.Value4 };
		}
	}
}
