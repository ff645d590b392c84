/*
 * Saves sessions through ConfigManager into a per-test temporary XML file, then edits the saved
 * text with regular expressions to simulate moved, old, incomplete or broken files. It checks what
 * Load accepts or refuses and how edited values change a full Program run. Dispose deletes the
 * file after each test.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Solsaren.Tests {

	public class SessionTests : IDisposable {

		/// <summary>
		/// A Guid name per instance keeps tests from sharing a file. xUnit builds a new instance
		/// for each test.
		/// </summary>
		private readonly string _file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");

		public void Dispose() {

			File.Delete(_file);
		}

		private ConfigManager Manager(SolsaRenHarvest harvest) {

			return new ConfigManager { Config = harvest, ConfigFile = _file };
		}

		private void Edit(string pattern, string replacement) {

			// Singleline lets the dot cross line breaks, so a pattern can remove the whole
			// Settings block.
			File.WriteAllText(_file, Regex.Replace(File.ReadAllText(_file), pattern, replacement, RegexOptions.Singleline));
		}

		[Fact]
		public void SaveAndLoad_KeepABroadleafDominatedStand() {

			SolsaRenHarvest harvest = Sessions.New("Finland");
			harvest.FinalFellingStand.VolPine = 10;
			harvest.FinalFellingStand.VolSpruce = 20;
			harvest.FinalFellingStand.VolBroadleaf = 70;
			harvest.FinalFellingStand.Vol = 250;
			Manager(harvest).Save();
			// The saved path is moved away, to show that Load keeps the running base directory
			// instead.
			Edit("<ExecutablePath>[^<]*", "<ExecutablePath>/elsewhere/");

			ConfigManager manager = Manager(new SolsaRenHarvest(AppContext.BaseDirectory));
			Assert.True(manager.Load());
			SolsaRenHarvest loaded = manager.Config;
			loaded.CalculateBiomass();

			Assert.Equal(AppContext.BaseDirectory, loaded.ExecutablePath);
			Assert.Equal("EUR", loaded.Currency);
			Assert.Equal("Broadleaf", loaded.FinalFellingStand.DominantTree);
			Assert.True(loaded.FinalFellingStand.IsValid);
			// Load must rewire the stand to the harvest's single Settings object.
			Assert.Same(loaded.Settings, loaded.FinalFellingStand.Settings);
			// 25, 50 and 175 m³ of pine, spruce and broadleaf: 0.05·stem + branches + bark = 47.08.
			Assert.Equal(47.1, loaded.FinalFellingStand.ExtractableBiomass);
		}

		[Theory]
		[InlineData("<Version>[^<]*", "<Version>0.9.0.0")]
		[InlineData("<Version>[^<]*", "<Version>1.x")]
		[InlineData("<Settings>.*</Settings>", "")]
		[InlineData("</SolsaRenHarvest>", "")]
		public void Load_RefusesAnOldIncompleteOrBrokenSession(string pattern, string replacement) {

			Manager(Sessions.New()).Save();
			Edit(pattern, replacement);

			// Each edit, whether a different or unreadable version, a missing Settings section or
			// a cut-off root, must make Load return false.
			Assert.False(Manager(new SolsaRenHarvest(AppContext.BaseDirectory)).Load());
		}

		[Fact]
		public void Load_MissingFile_ReturnsFalse() {

			// The temporary file was never written here, so there is nothing to load.
			Assert.False(Manager(new SolsaRenHarvest(AppContext.BaseDirectory)).Load());
		}

		[Fact]
		public void Start_WithASessionFile_SavesItAndRunsItsEdits() {

			(int code, _, _) = ProgramTests.Run("FinalFelling", "Sweden", _file);
			Assert.Equal(0, code);
			// Roadside becomes plant-gate chips, which adds chipping and transport rows to the
			// next run.
			Edit("<SaleLocation>Roadside</SaleLocation>", "<SaleLocation>PlantGateChip</SaleLocation>");
			// Pine drops from 40 to 30, so the shares sum to 90, below 95, while the run still
			// returns 0.
			Edit("<VolPine>40</VolPine>", "<VolPine>30</VolPine>");

			(code, string output, _) = ProgramTests.Run("FinalFelling", "Sweden", _file);

			Assert.Equal(0, code);
			// 75 m³ of pine now: 39.87 t DM/ha, 70 % of 39.9 = 27.93 t chipped at 120 SEK/t.
			Assert.Matches(@"Chipping\s+3351\s+33510", output);
			Assert.Contains("Warning: Unreasonably share. Valid value 95-100", output);
			Assert.Contains("Warning, TotalVolShare: Unreasonably share. Valid value 95-100", output);
		}
	}
}
