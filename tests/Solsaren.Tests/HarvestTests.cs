/*
 * Exercises SolsaRenHarvest's session handling on the shipped country files through the Sessions
 * helper. It checks the Swedish defaults, that a country switch reloads only when asked, that XML
 * with the wrong root or empty sections changes nothing, and that only the active stand is
 * calculated. It also checks the culture-independent settings export and which conversion factor a
 * unit and cutting method select.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Forest;
using Xunit;

namespace Solsaren.Tests {

	public class HarvestTests {

		[Fact]
		public void DefaultSession_ReadsTheCountryIndexAndSwedensDefaults() {

			SolsaRenHarvest harvest = Sessions.New();

			// The country index keeps its file order, Sweden first.
			Assert.Equal(new[] { "Sweden", "Finland" }, harvest.Countrys.Select(c => c.Name));
			Assert.Equal(new[] { "South", "North" }, harvest.Countrys[1].Regions);
			Assert.Equal("Sweden", harvest.Country);
			Assert.Equal("SEK/ha", harvest.RevenueUnit);
			Assert.Equal(Activity.FinalFelling, harvest.Activity);
			// "SEK/MWh" keeps the part after the slash; ForwarderLoad comes from the tag Large16.
			Assert.Equal("MWh", harvest.FinalFellingStand.BioPriceUnit);
			Assert.Equal(16, harvest.FinalFellingStand.ForwarderLoad);
			Assert.Equal(8, harvest.PCThinnStand.MeanDiameter);
			Assert.Equal(HarvesterSize.Standard, harvest.PCThinnStand.HarvesterSize);
			Assert.Equal(15, harvest.Settings.MinimumSawtimberTopDiameter);
			// One Setting object is shared with all three stands.
			Assert.Same(harvest.Settings, harvest.ThinnStand.Settings);
		}

		[Fact]
		public void CountrySwitch_ReloadsOnlyWhenAsked() {

			SolsaRenHarvest harvest = Sessions.New();
			harvest.Country = "Finland";
			// Without true the Swedish defaults stay, so the currency is still SEK.
			harvest.SetDefaultSession();
			Assert.Equal("SEK", harvest.Currency);

			harvest.Country = "Finland";
			// With true the Finnish defaults replace currency, settings country, price unit and
			// stem numbers.
			harvest.SetDefaultSession(true);
			Assert.Equal("EUR", harvest.Currency);
			Assert.Equal("Finland", harvest.Settings.Country);
			Assert.Equal("m³ solid", harvest.ThinnStand.BioPriceUnit);
			Assert.Equal(3500, harvest.PCThinnStand.StemTotal);
		}

		[Fact]
		public void SessionWithoutItsRootOrStandData_ChangesNothing() {

			SolsaRenHarvest harvest = Sessions.New();
			harvest.Activity = Activity.Thinn;

			// The root is not the expected one, so the EUR inside is never read.
			harvest.SetSession(XDocument.Parse("<Other><Default><Currency>EUR</Currency></Default></Other>"));
			harvest.SetStandData(new XElement("StandsData"));
			harvest.SetSettings(new XElement("Settings"));

			Assert.Equal("SEK", harvest.Currency);
			Assert.Equal(Activity.Thinn, harvest.Activity);
			// Area 10 and CFGrotMWh 4.9 are the Swedish defaults, proving the empty sections
			// overwrote nothing.
			Assert.Equal(10, harvest.FinalFellingStand.Area);
			Assert.Equal(4.9, harvest.Settings.CFGrotMWh);
		}

		[Fact]
		public void Calculations_RunOnlyForTheActiveStand() {

			SolsaRenHarvest harvest = Sessions.Calculated(Activity.Thinn);

			Assert.Equal(3.6, harvest.ThinnStand.ExtractableBiomass);
			// The inactive stands keep 0 because CalculateBiomass and CalculateRevenue skip them.
			Assert.Equal(0, harvest.FinalFellingStand.ExtractableBiomass);
			Assert.Equal(0, harvest.PCThinnStand.Revenue);
		}

		[Fact]
		public void Settings_ExportTheSixConversionFactors() {

			// Read the same under a culture with a decimal comma.
			CultureInfo culture = CultureInfo.CurrentCulture;
			// sv-SE writes decimals with a comma, so the point-formatted values below prove the
			// export ignores the current culture.
			CultureInfo.CurrentCulture = new CultureInfo("sv-SE");
			try {
				XElement settings = Sessions.New().GetSettings();

				Assert.Equal("BasicSettings", settings.Name);
				// Three Grot factors come first, then three TreeParts factors; element 4 is the
				// tree-parts m³ loose factor.
				Assert.Equal(new[] { "4.9", "6.7", "2.4", "4.8", "6.3", "2.3" }, settings.Elements().Select(e => e.Value));
				Assert.Equal("CFTreePartsm3s", settings.Elements().ElementAt(4).Name);
			} finally {
				// The culture is restored in finally, so a failed assertion cannot leak sv-SE into
				// other tests.
				CultureInfo.CurrentCulture = culture;
			}
		}

		[Theory]
		[InlineData(BioUnit.MWh, CuttingMethod.WholeTrees, 5)]
		[InlineData(BioUnit.MWh, CuttingMethod.DelimbedWood, 2)]
		[InlineData(BioUnit.m3loose, CuttingMethod.WholeTrees, 6)]
		[InlineData(BioUnit.m3loose, CuttingMethod.DelimbedWood, 3)]
		[InlineData(BioUnit.m3solid, CuttingMethod.WholeTrees, 7)]
		[InlineData(BioUnit.m3solid, CuttingMethod.DelimbedWood, 4)]
		[InlineData(BioUnit.tonDM, CuttingMethod.WholeTrees, 1)]
		[InlineData((BioUnit)9, CuttingMethod.DelimbedWood, 1)]
		public void ConversionFactor_TakesTreePartsForWholeTreesAndGrotOtherwise(BioUnit unit, CuttingMethod method, double factor) {

			// Each factor has a distinct value, so the result shows which property was chosen.
			Setting setting = new Setting {
				CFGrotMWh = 2, CFGrotm3s = 3, CFGrotm3f = 4,
				CFTreePartsMWh = 5, CFTreePartsm3s = 6, CFTreePartsm3f = 7
			};

			// tonDM and an undefined unit both return 1.
			Assert.Equal(factor, setting.ConversionFactor(unit, method));
		}
	}
}
