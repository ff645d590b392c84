/*
 * Main turns up to three arguments (activity, country, session file) into a configured
 * SolsaRenHarvest, runs its calculations and prints the active stand's tables and warnings. The
 * order matters. The activity is checked before anything is built. A session file is loaded, or
 * the defaults are set. The country is checked and, if it changed, its defaults are reloaded. Only
 * then are the activity, the three calculations and the printing applied. Every rejected input
 * writes to standard error and returns 1. A named session file is saved at the end, whether or not
 * it existed.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Custom.DataType;
using Custom.TableData;

namespace Solsaren {

	/// <summary>
	/// Starts the model on the shipped country data, runs the chosen calculation and prints its
	/// tables. Usage: Solsaren [ACTIVITY [COUNTRY [SESSION_FILE]]]
	/// </summary>
	public static class Program {

		public static int Main(string[] args) {

			// Enum.IsDefined with a string matches member names exactly, so a wrong case or a
			// number is rejected here, before any file is read.
			if (args.Length > 0 && !Enum.IsDefined(typeof(Forest.Activity), args[0])) {
				Console.Error.WriteLine("Unknown activity " + args[0] + ". Known: " + string.Join(", ", Enum.GetNames(typeof(Forest.Activity))));
				return 1;
			}

			SolsaRenHarvest harvest = new SolsaRenHarvest(AppContext.BaseDirectory);
			// With fewer than three arguments ConfigFile stays null. File.Exists then returns
			// false, so the defaults are used and nothing is saved at the end.
			ConfigManager manager = new ConfigManager { Config = harvest, ConfigFile = args.Length > 2 ? args[2] : null };

			if (File.Exists(manager.ConfigFile)) {
				if (!manager.Load()) {
					Console.Error.WriteLine("The session file " + manager.ConfigFile + " could not be loaded.");
					return 1;
				}
				// The harvest is read back from the manager, so later steps use whatever Load left
				// in Config.
				harvest = manager.Config;
			} else {
				harvest.SetDefaultSession();
			}

			// Without a country argument the session's own country is checked against the country
			// index.
			string country = args.Length > 1 ? args[1] : harvest.Country;
			if (!harvest.Countrys.Any(c => c.Name == country)) {
				Console.Error.WriteLine("Unknown country " + country + ". Known: " + string.Join(", ", harvest.Countrys.Select(c => c.Name)));
				return 1;
			}
			// Passing true reloads that country's defaults. HarvestTests shows that a call without
			// it keeps the old currency.
			if (country != harvest.Country) {
				harvest.Country = country;
				harvest.SetDefaultSession(true);
			}
			// This is applied after any reload, so the argument is what the calculations see.
			// Without an argument the session's activity stays.
			if (args.Length > 0) {
				harvest.Activity = Enum.Parse<Forest.Activity>(args[0]);
			}

			// Revenue is priced from the extractable biomass, and the cost table ends in Revenue
			// and Net revenue rows, so this order is kept. Only the active stand is calculated.
			harvest.CalculateBiomass();
			harvest.CalculateRevenue();
			harvest.CalculateCost();

			// The three stands share these member names but no type, as the window bound them by name.
			dynamic stand = harvest.Activity switch {
				Forest.Activity.PCThinn => harvest.PCThinnStand,
				Forest.Activity.Thinn => harvest.ThinnStand,
				_ => (Stand)harvest.FinalFellingStand
			};

			Console.WriteLine("Country: {0}, currency: {1}, activity: {2}", harvest.Country, harvest.Currency, harvest.Activity);
			// Member access on the dynamic stand is bound at run time, so a stand type without one
			// of these members fails only when this line runs.
			BiomassTable biomass = stand.ExtractableBiomassTable;
			Console.WriteLine();
			Console.WriteLine("{0,-24}{1,12}{2,12}{3,12}{4,12}", "Extractable biomass", biomass.Title1, biomass.Title2, biomass.Title3, biomass.Title4);
			foreach (BiomassTable.TableRow row in biomass.Data) {
				Console.WriteLine("{0,-24}{1,12}{2,12}{3,12}{4,12}", row.Name, row.Value1, row.Value2, row.Value3, row.Value4);
			}

			Console.WriteLine();
			// The second header borrows the name of biomass row 1, which carries the whole-area
			// figures, such as "10 ha".
			Console.WriteLine("{0,-24}{1,12}{2,12}", "Item (" + harvest.RevenueUnit + ")", "1 ha", biomass.Data[1].Name);
			foreach (DataRow row in ((CostTable)stand.CostTable).CostDataTable.Rows) {
				Console.WriteLine("{0,-24}{1,12}{2,12}", row["Item"], row["ha1"], row["ha2"]);
			}

			Print(stand.GatherStandData());
			Print(stand.GatherLogisticData());
			Console.WriteLine();
			Console.WriteLine(harvest.GetSettings());

			// A share outside 95-100 is reported twice: once here and once through the property
			// scan below.
			if (!stand.IsValid) {
				Console.WriteLine("Warning: " + stand.WarningMessage);
			}
			object model = stand;
			// Every public Integer property of the runtime stand type is scanned, and each one
			// whose HasWarning is set prints its own message, for example TotalVolShare.
			foreach (System.Reflection.PropertyInfo property in model.GetType().GetProperties()) {
				if (property.PropertyType == typeof(Integer) && property.GetValue(model) is Integer field && field.HasWarning) {
					Console.WriteLine("Warning, " + property.Name + ": " + field.WarningMessage);
				}
			}

			// The save runs even when the file did not exist before, so the first run with a path
			// creates it.
			if (manager.ConfigFile != null) {
				manager.Save();
			}

			return 0;
		}

		private static void Print(TableData table) {

			Console.WriteLine();
			Console.WriteLine(table.Namn);
			foreach (Variable v in table.Data) {
				Console.WriteLine("  {0,-32}{1}", v.Name, v.Quantity);
			}
		}
	}
}
