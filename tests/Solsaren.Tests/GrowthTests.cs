using Xunit;

namespace Solsaren.Tests {

	public class GrowthTests {

		private static StandThinn Stand(string siteIndex, int[] mix, string region = "South") {

			return new StandThinn { SiteIndex = siteIndex, Age = 60, Mix = mix, StemTotal = 1000, Region = region };
		}

		[Theory]
		[InlineData("T20", 20, "Pine")]
		[InlineData("G24", 24, "Spruce")]
		// B is read on the spruce scale: (int)(1.15 · 18) = 20.
		[InlineData("B18", 20, "Spruce")]
		public void SiteIndex_GivesSIAndTree(string siteIndex, int si, string tree) {

			StandThinn stand = new StandThinn { SiteIndex = siteIndex };

			Assert.Equal(si, stand.SI);
			Assert.Equal(tree, stand.DominantTree);
		}

		[Theory]
		[InlineData(70, 20, 10, "Pine")]
		[InlineData(10, 70, 20, "Spruce")]
		[InlineData(10, 20, 70, "Broadleaf")]
		[InlineData(40, 30, 30, "Pine")]
		[InlineData(30, 30, 40, "Spruce")]
		public void Mix_DecidesTheDominantTree(int pine, int spruce, int broadleaf, string tree) {

			Assert.Equal(tree, new StandThinn { Mix = new[] { pine, spruce, broadleaf } }.DominantTree);
		}

		[Theory]
		// Pine, SI 20, south: k = (0.26·20 − 0.9)·1.0 = 4.3, less 0.4, · 0.88 and the mix factor;
		// dgv = 4.452 + 0.9926k + (15.703 + 0.9186k)·60 / VT(115.03).
		[InlineData("T20", 70, 20, 10, "South", 18.572833, 14.427878)]
		// North: k = (0.235·20 − 0.3)·(0.035·20 + 0.3) = 4.4.
		[InlineData("T20", 70, 20, 10, "North", 18.724882, 14.513634)]
		// Broadleaf takes the spruce production with the broadleaf curve and VB = 0.55·VT + 12.
		[InlineData("T20", 10, 20, 70, "South", 17.621226, 13.891171)]
		public void Diameter_And_Height_FollowTheGrowthModel(string siteIndex, int pine, int spruce, int broadleaf, string region, double dgv, double hgv) {

			StandThinn stand = Stand(siteIndex, new[] { pine, spruce, broadleaf }, region);

			Assert.Equal(dgv, stand.DgvPB, 5);
			Assert.Equal(hgv, stand.Hgv, 5);
			// Pine and broadleaf bark is a fixed 0.13.
			Assert.Equal(dgv - 0.13, stand.DgvUB, 5);
		}

		[Fact]
		public void MeanDiameter_OverridesTheModel_AndSmallTreesAreCounted() {

			StandThinn stand = Stand("T20", new[] { 70, 20, 10 });
			// Weibull shares between 17.6 and 44 cm of 700 pine and 200 spruce stems at dgv 18.57.
			Assert.Equal(6, stand.SmallDimensionTreeNumber());

			stand.MeanDiameter = 12;
			Assert.Equal(12, stand.DgvPB);
		}

		[Theory]
		// 1.3 + (10 / (a + b·10))³ with each species' a and b.
		[InlineData(70, 20, 10, 6.986623)]
		[InlineData(10, 70, 20, 8.174889)]
		[InlineData(10, 20, 70, 7.725329)]
		public void DiameterToHeight_UsesTheDominantTree(int pine, int spruce, int broadleaf, double height) {

			Assert.Equal(height, new StandThinn { Mix = new[] { pine, spruce, broadleaf } }.DiameterToHeight(10), 5);
		}
	}
}
