/*
 * Checks the Forest model's stateless formulas against values computed by hand, each compared to
 * the number of decimals given. It covers biomass functions, allocation fractions, regional tree
 * volume, assortment yields and bark, forwarding, cutting and transport times, and enum
 * descriptions. TreeVolumeFunction keeps its tree and region in static fields, so that theory sets
 * both before every call.
 */
using Forest;
using Forest.Model.Operations;
using Forest.Model.Stand;
using Xunit;

namespace Solsaren.Tests {

	public class ForestTests {

		[Fact]
		public void BiomassFunctions_MarklundAndRepola() {

			// exp(11.3624·10/23 − 2.3388)
			Assert.Equal(13.482249, BiomassFunction.MarklundPine1(new Stem { DBH = 10 }), 5);
			// A default stem gives 0 rather than exp(−2.3388), so zero diameter is caught before
			// the formula.
			Assert.Equal(0, BiomassFunction.MarklundPine1(new Stem()));
			Assert.Equal(0, BiomassFunction.MarklundSpruce2(new Stem { DBH = 10 }));
			// d = 2 + 1.25·20 = 27: exp(−3.721 + 8.103·27/41 + 5.066·18/30 + 0.0055)
			Assert.Equal(105.6595, BiomassFunction.Repola2009Eq4PineStemWood(new Stem { DBH = 20, Height = 18 }), 3);
		}

		[Fact]
		public void BiomassAllocation_ByAgeAndByVolume() {

			BiomassFraction pine = BiomassAllocationFraction.BEF("Pine", 60);
			// 0.4194 − 0.0798·e^−0.6 and the two root terms added.
			Assert.Equal(0.375605, pine.Stem, 5);
			Assert.Equal(0.1457947, pine.Roots, 6);
			// Broadleaf gets no foliage fraction.
			Assert.Equal(0, BiomassAllocationFraction.BEF("Broadleaf", 60).Forliage);
			// exp(−1.1576 + 1.0444·ln 100)
			Assert.Equal(38.553225, BiomassAllocationFraction.Biomass("Pine", 100).Stem, 5);
			// Zero volume yields 0 instead of taking ln 0.
			Assert.Equal(0, BiomassAllocationFraction.Biomass("Spruce", 0).Stem);
		}

		[Theory]
		[InlineData("Pine", "South", 0.261517)]
		[InlineData("Pine", "North", 0.274468)]
		// An unknown region falls back to the southern default.
		[InlineData("Birch", "West", 0.242292)]
		public void TreeVolume_ByTreeAndRegion(string tree, string region, double volume) {

			// These are static settings shared by every caller, so each case sets both of them
			// before measuring.
			TreeVolumeFunction.Region = region;
			TreeVolumeFunction.DominantTree = tree;

			// The two arguments are the same in every case, so the expected volume varies only
			// with tree and region.
			Assert.Equal(volume, TreeVolumeFunction.DominantTreeVolume(20, 18), 5);
		}

		[Fact]
		public void Assortments_YieldsAndBark() {

			// 1 − 0.86/(20 − 6), 1 − 0.31/14, capped at 0.98 for large trees; each call its own.
			Assortment.Sortment g3m = Assortment.G3M(20, 6);
			// At 200 the formula gives 1 − 0.86/194 ≈ 0.9956, which the cap lowers to 0.98.
			Assert.Equal(0.98, Assortment.G3M(200, 6).Roundwood);
			Assert.Equal(0.938571, g3m.Roundwood, 5);
			Assert.Equal(0.977857, Assortment.GFALL(20, 6).Roundwood, 5);
			// 0.86 − 0.6·15/25 + 0.009·25 − 0.001·15
			Assert.Equal(0.71, Assortment.Timber(25, 15).Timber, 6);
			// G3M yields roundwood only, so its timber share is 0.
			Assert.Equal(0, Assortment.G3M(20, 6).Timber);
			Assert.Equal(0.15, Assortment.BarkD("Spruce", 0.2), 6);
			// At the same 0.2, birch bark comes out at 0.13 and spruce bark at 0.15.
			Assert.Equal(0.13, Assortment.BarkD("Birch", 0.2), 6);
		}

		[Fact]
		public void OperationTimes_ForwardingHarvestingTransport() {

			// ((65 + 379)·0.75/100 + 2·300/(60·16))/60
			Assert.Equal(0.0659167, Forwarding.FinalFellingForwardingTime(100, 300, 16), 6);
			// L = 13.006: (500/325 + 1.1·(53 + 2.46L)/L)/60, and D 9.5 and 2.84 for delimbed wood.
			Assert.Equal(0.1454501, Forwarding.PCThinnForwardingTime(10, 250, CuttingMethod.WholeTrees), 6);
			// Thinning has its own forwarding curve, so the same 10 and 250 give slightly less
			// time than pre-commercial thinning.
			Assert.Equal(0.1443196, Forwarding.ThinnForwardingTime(10, 250), 6);
			// 1/(6000/P·V·(1 + 0.01·Pc)) with P = 0.9·1.15·(7930/300 + 11 + 45), Pc = 0.8.
			Assert.Equal(0.2821379, Harvesting.CuttingTime(300, 0.05, CuttingMethod.WholeTrees), 6);
			// Delimbed wood takes less cutting time per unit than whole trees at the same stems
			// and size.
			Assert.Equal(0.2369958, Harvesting.CuttingTime(300, 0.05, CuttingMethod.DelimbedWood), 6);
			// 2·20/50 h a load, one load.
			Assert.Equal(0.8, Transporting.TransportingTime(36, 20, 36), 9);
		}

		[Fact]
		public void EnumDescription_OrName() {

			Assert.Equal("m³ loose", EnumHelper.GetDescription(BioUnit.m3loose));
			Assert.Equal("Thinn", EnumHelper.GetDescription(Activity.Thinn));
			// A null enum yields null rather than throwing.
			Assert.Null(EnumHelper.GetDescription(null));
		}
	}
}
