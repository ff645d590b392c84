/*
 * Checks each stand type on the Swedish defaults. Final felling biomass, revenue, cost rows and
 * sale-location logistics come first, then pre-commercial thinning and thinning, share warnings
 * and the report tables, with hand-traced figures beside the assertions. Cost rows are compared as
 * (ha1, ha2) pairs through Sessions.Cost, and ha2 is the whole area.
 */
using System.Linq;
using Forest;
using Xunit;

namespace Solsaren.Tests {

	public class StandTests {

		[Fact]
		public void FinalFelling_BiomassRevenueAndCosts() {

			StandFinalFelling stand = Sessions.Calculated(Activity.FinalFelling).FinalFellingStand;

			// Biomass of 100 m³ pine, 125 spruce and 25 broadleaf: 0.05·stem + branches + bark sums
			// to 43.352 t DM/ha; times 4.9, 6.7 and 2.4, and times 10 ha.
			Assert.Equal(new[] { 43.4, 212.4, 290.5, 104.0 }, Sessions.Row(stand, 0));
			// The second row is the first times the area, 10 ha: 43.352 · 10 = 433.5 t DM.
			Assert.Equal(new[] { 433.5, 2124.2, 2904.6, 1040.4 }, Sessions.Row(stand, 1));
			Assert.Equal("10 ha", stand.ExtractableBiomassTable.Data[1].Name);
			Assert.Equal("m³ loose", stand.ExtractableBiomassTable.Title3);
			// 70 % of 43.4 = 30.38 t; 190 SEK/MWh · 30.38 · 4.9 = 28283.78.
			Assert.Equal(28283.78, stand.Revenue, 6);
			// 72.9 m³ solid over 300 m with a 16 m³ load: ((65 + 3.79·72.9)·0.75/72.9 + 600/960)/60
			// h/m³ gives 5.026 h, · 950 SEK/h.
			Assert.Equal((4774, 47748), Sessions.Cost(stand, "forwarding"));
			// The default Roadside sale has no transport, so both cells are 0.
			Assert.Equal((0, 0), Sessions.Cost(stand, "transport"));
			// The cells are truncated: 28283.78 becomes 28283, and 282837.8 becomes 282837.
			Assert.Equal((28283, 282837), Sessions.Cost(stand, "Revenue"));
			// Net revenue is revenue less costs: 28283 − 4774 = 23509, and 282837 − 47748 =
			// 235089.
			Assert.Equal((23509, 235089), Sessions.Cost(stand, "Net revenue"));
		}

		[Theory]
		// Chips: 30.38 t · 120 SEK; 72.9 m³ solid in 36 m³ loads, 2·60/50 h a load, · 1100 SEK/h.
		[InlineData(SaleLocation.PlantGateChip, 3645, 5346, true, true)]
		// Loose: 203.5 m³ loose in 96 m³ loads, no chipping.
		[InlineData(SaleLocation.PlantGateLoose, 0, 5597, true, false)]
		[InlineData(SaleLocation.Roadside, 0, 0, false, true)]
		public void SaleLocation_DecidesChippingAndTransport(SaleLocation location, int chipping, int transport, bool hasTransporting, bool isChipped) {

			SolsaRenHarvest harvest = Sessions.New();
			StandFinalFelling stand = harvest.FinalFellingStand;
			// Switching to another location first makes every case, Roadside included, go through
			// a change of SaleLocation.
			stand.SaleLocation = SaleLocation.PlantGateLoose;
			stand.SaleLocation = location;
			harvest.CalculateBiomass();
			harvest.CalculateRevenue();
			harvest.CalculateCost();

			// Both cells scale with the 10 ha area.
			Assert.Equal((chipping, chipping * 10), Sessions.Cost(stand, "chipping"));
			Assert.Equal((transport, transport * 10), Sessions.Cost(stand, "transport"));
			// The subtotal adds forwarding, 4774, to chipping and transport.
			Assert.Equal(4774 + chipping + transport, Sessions.Cost(stand, "subtotal").Item1);
			Assert.Equal(hasTransporting, stand.HasTransporting);
			Assert.Equal(isChipped, stand.IsChipped);
			// A sale with transport adds three logistic entries, giving 7 instead of 4.
			Assert.Equal(hasTransporting ? 7 : 4, stand.GatherLogisticData().Data.Count);
		}

		[Fact]
		public void Transport_UnderTwentyFiveKilometres_IsNotFree() {

			SolsaRenHarvest harvest = Sessions.New();
			harvest.FinalFellingStand.SaleLocation = SaleLocation.PlantGateChip;
			harvest.FinalFellingStand.DistanceToPlantGate = 20;
			harvest.CalculateBiomass();
			harvest.CalculateCost();

			// 2·20/50 = 0.8 h a load, 72.912 / 36 loads.
			Assert.Equal(1.62027, harvest.FinalFellingStand.TransportingTime, 5);
			// 1.62027 h · 1100 SEK/h = 1782.3, truncated to 1782.
			Assert.Equal(1782, Sessions.Cost(harvest.FinalFellingStand, "transport").Item1);
		}

		[Theory]
		[InlineData(40, 50, 0, false)]
		[InlineData(40, 50, 11, false)]
		[InlineData(40, 50, 5, true)]
		public void FinalFelling_ShareOutside95To100_Warns(int pine, int spruce, int broadleaf, bool valid) {

			StandFinalFelling stand = Sessions.New().FinalFellingStand;
			stand.VolPine = pine;
			stand.VolSpruce = spruce;
			stand.VolBroadleaf = broadleaf;

			Assert.Equal(valid, stand.IsValid);
			Assert.Equal(valid ? null : "Unreasonably share. Valid value 95-100", stand.WarningMessage);
			// TotalVolShare holds the raw sum even when it is out of range.
			Assert.Equal(pine + spruce + broadleaf, stand.TotalVolShare.Value);
		}

		[Fact]
		public void PCThinning_BiomassHarvestingAndCosts() {

			StandPCThinn stand = Sessions.Calculated(Activity.PCThinn).PCThinnStand;

			// Removed trees: sqrt((8² − 0.5·9²)/0.5) = 6.86 cm, weighing 6, 8 and 10 kg (pine,
			// spruce, broadleaf); 3000·60 % − 1500·70 % = 750 pine, 525 spruce, 225 broadleaf
			// stems give 10.95 t DM/ha.
			Assert.Equal(6.8557, stand.MeanDiameterRemoved, 4);
			// 10.95 is shown as 11.0. The second row covers the 5 ha area, so 10.95 · 5 = 54.75,
			// shown as 54.8.
			Assert.Equal(new[] { 11.0, 53.7, 73.4, 26.3 }, Sessions.Row(stand, 0));
			Assert.Equal(new[] { 54.8, 268.3, 366.8, 131.4 }, Sessions.Row(stand, 1));
			// Whole trees are priced with the tree-parts factor: 190 · 11 · 4.8.
			Assert.Equal(10032, stand.Revenue, 6);
			// Harvester head: 1500 stems of 0.0117 m³ (pine, 4.7 m high) give 0.5956 h/m³ for
			// 25.3 m³ solid, · 1000 SEK/h.
			Assert.Equal((15068, 75340), Sessions.Cost(stand, "harvesting"));
			Assert.Equal((2156, 10780), Sessions.Cost(stand, "forwarding"));
			// 10032 − 15068 − 2156 = −7192. Over the area, 50160 − 75340 − 10780 = −35960.
			Assert.Equal((-7192, -35960), Sessions.Cost(stand, "Net revenue"));
			// The method's display text is carried in the Unit of the HarvestingMethod entry.
			Assert.Equal("Whole trees", stand.GatherLogisticData().Data.Single(v => v.ID == "HarvestingMethod").Unit);
		}

		[Fact]
		public void PCThinning_SmallMachine_UsesItsProductivity() {

			SolsaRenHarvest harvest = Sessions.New();
			harvest.Activity = Activity.PCThinn;
			StandPCThinn stand = harvest.PCThinnStand;
			stand.HarvesterSize = HarvesterSize.Small;
			harvest.CalculateBiomass();
			harvest.CalculateCost();

			// A small machine swaps the harvester-head formula for a flat productivity: 25.3 / 2.5
			// = 10.12 h.
			Assert.True(stand.IsSmallMachine);
			// 25.3 m³ solid at 2.5 m³/h, · 1000 SEK/h.
			Assert.Equal(10.12, stand.CuttingTime, 6);
			Assert.Equal((10120, 50600), Sessions.Cost(stand, "harvesting"));
			Assert.Equal(2.5, stand.GatherLogisticData().Data.Single(v => v.ID == "SmallHarvesterProductivity").Value);
		}

		[Fact]
		public void PCThinning_ShareAfterForASpeciesWithNoneBefore_Warns() {

			StandPCThinn stand = Sessions.New().PCThinnStand;
			stand.StemNumBroadleaf = 0;
			// Zeroing the broadleaf share before thinning alone makes the stand invalid.
			Assert.False(stand.IsValid);

			stand.StemNumBroadleafAfter = 6;
			// A share after thinning for a species that had none before flags that field.
			Assert.True(stand.StemNumBroadleafAfterIC.HasWarning);
			Assert.Equal("specify stem number before thinning or set stem number after thinning equal to zero.", stand.StemNumBroadleafAfterIC.WarningMessage);
			Assert.Equal("Unreasonably share. Valid value 95-100", stand.WarningMessage);

			stand.StemNumBroadleafAfter = 0;
			Assert.False(stand.StemNumBroadleafAfterIC.HasWarning);
			// Clearing it removes the field warning, and the after-thinning total lands on 95, the
			// lowest valid sum.
			Assert.Equal(95, stand.TotalStemNumAfter.Value);
		}

		[Fact]
		public void Thinning_BiomassRevenueAndCosts() {

			StandThinn stand = Sessions.Calculated(Activity.Thinn).ThinnStand;

			// Removed trees of 11.7 cm, 6, 10 and 11 kg of residues; 1200·50 % − 780·55 % = 171
			// pine, 168 spruce, 81 broadleaf stems give 3.597 t DM/ha.
			Assert.Equal(new[] { 3.6, 17.6, 24.1, 8.6 }, Sessions.Row(stand, 0));
			Assert.Equal(new[] { 28.8, 141.0, 192.8, 69.1 }, Sessions.Row(stand, 1));
			// 190 · 3.6 · 4.9 = 3351.6; forwarding 8.64 m³ solid: 1.379 h · 900 SEK/h.
			Assert.Equal((1240, 9920), Sessions.Cost(stand, "forwarding"));
			// 3351.6 is truncated to 3351. Net revenue is 3351 − 1240 = 2111.
			Assert.Equal((3351, 26812), Sessions.Cost(stand, "Revenue"));
			Assert.Equal((2111, 16892), Sessions.Cost(stand, "Net revenue"));
			Assert.Equal(780, stand.StemTotalAfter);
		}

		[Fact]
		public void Thinnings_ASpeciesRemovedWhole_CountsItsBiomass() {

			SolsaRenHarvest harvest = Sessions.New();
			harvest.ThinnStand.StemNumPineAfter = 60;
			harvest.ThinnStand.StemNumBroadleafAfter = 0;
			harvest.ThinnStand.CalculateBiomass();
			harvest.PCThinnStand.StemNumSpruceAfter = 30;
			harvest.PCThinnStand.StemNumBroadleafAfter = 0;
			harvest.PCThinnStand.CalculateBiomass();

			// Thinning: 132 pine, 168 spruce and all 120 broadleaf stems of 6, 10 and 11 kg.
			Assert.Equal(3.8, harvest.ThinnStand.ExtractableBiomass);
			// Pre-commercial thinning: 750 pine, 450 spruce and all 300 broadleaf of 6, 8 and 10 kg.
			Assert.Equal(11.1, harvest.PCThinnStand.ExtractableBiomass);
			// No tree is removed at intensity 0.
			harvest.ThinnStand.ThinnIntensity = 0;
			// At intensity 0 no tree is removed, so the removed mean diameter is 0 rather than a
			// formula result.
			Assert.Equal(0, harvest.ThinnStand.MeanDiameterRemoved);
		}

		[Fact]
		public void Thinning_ShareAfterOutside95To100_MakesTheStandInvalid() {

			StandThinn stand = Sessions.New().ThinnStand;
			stand.StemNumPineAfter = 0;

			// Pine after thinning at 0 drops the after-thinning share sum below 95.
			Assert.True(stand.TotalStemNumAfter.HasWarning);
			Assert.False(stand.IsValid);
			stand.StemNumPine = 0;
			stand.StemNumPineAfter = 50;
			// With no pine before thinning, a pine share afterwards flags that field.
			Assert.True(stand.StemNumPineAfterIC.HasWarning);
		}

		[Fact]
		public void Reports_ListStandAndLogisticData() {

			SolsaRenHarvest harvest = Sessions.New();

			Custom.TableData.TableData standData = harvest.FinalFellingStand.GatherStandData();
			Assert.Equal("Stand Data", standData.Namn);
			// The Quantity strings join value and unit, or give the preformatted text for the
			// species mix.
			Assert.Equal(new[] { "10 ha", "90 year", "250 m³ sk/ha", "Pine  40 %, Spruce  50 %, Broadleaf  10 %", "70 %" }, standData.Data.Select(v => v.Quantity));
			Assert.Equal("Species share after thinning", harvest.ThinnStand.GatherStandData().Data[6].Name);
			// At Roadside thinning lists 3 logistic entries. A plant-gate sale adds more, with the
			// distance at index 3.
			Assert.Equal(3, harvest.ThinnStand.GatherLogisticData().Data.Count);
			harvest.ThinnStand.SaleLocation = SaleLocation.PlantGateLoose;
			Assert.Equal("50 km", harvest.ThinnStand.GatherLogisticData().Data[3].Quantity);
			Assert.Equal(8, harvest.PCThinnStand.GatherStandData().Data.Count);
		}
	}
}
