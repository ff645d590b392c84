/*
 * Runs Program.Main in process with both console streams swapped for StringWriters, then checks
 * the exit code and the captured text. One case is a full Finnish thinning run traced down to its
 * net revenue; the others reject unknown names. Run restores the original writers in finally, even
 * when Main throws.
 */
using System;
using System.IO;
using Xunit;

namespace Solsaren.Tests {

	public class ProgramTests {

		internal static (int, string, string) Run(params string[] args) {

			TextWriter stdout = Console.Out, stderr = Console.Error;
			StringWriter output = new StringWriter(), error = new StringWriter();
			// Main writes its errors through Console.Error, so both streams must be redirected to
			// capture them.
			Console.SetOut(output);
			Console.SetError(error);
			try {
				// The tuple is built, reading both writers, before finally puts the real console
				// back.
				return (Program.Main(args), output.ToString(), error.ToString());
			} finally {
				Console.SetOut(stdout);
				Console.SetError(stderr);
			}
		}

		[Fact]
		public void Start_ThinningInFinland_PrintsItsTables() {

			(int code, string output, _) = Run("Thinn", "Finland");

			Assert.Equal(0, code);
			Assert.Contains("Country: Finland, currency: EUR, activity: Thinn", output);
			Assert.Matches(@"Extractable biomass\s+ton DM\s+Mwh\s+m³ loose\s+m³ solid", output);
			// 1400 stems, 35 % removed at 11.7 cm: 199 pine, 196 spruce, 94 broadleaf stems of 6,
			// 10 and 11 kg give 4.188 t DM/ha, times 4.9, 6.7 and 2.4 for the other units.
			Assert.Matches(@"1 ha\s+4\.2\s+20\.5\s+28\.1\s+10\.1", output);
			// 40 EUR/m³ solid · 4.2 · 2.4 = 403; forwarding 1.484 h · 85 EUR/h = 126; 8 ha.
			Assert.Matches(@"Item \(EUR/ha\)\s+1 ha\s+8 ha", output);
			// Net revenue is 403 − 126 = 277 per hectare; the 8 ha column is computed from
			// unrounded values, so it is not exactly 8 × 277.
			Assert.Matches(@"Net revenue\s+277\s+2217", output);
			Assert.Contains("Species share after thinning    Pine  55 %, Spruce  40 %, Broadleaf   5 %", output);
			Assert.Contains("<CFGrotm3f>2.4</CFGrotm3f>", output);
			// No stand or field warning should fire on these defaults.
			Assert.DoesNotContain("Warning", output);
		}

		[Theory]
		[InlineData("Harvest", "Known: FinalFelling, PCThinn, Thinn")]
		[InlineData("Thinn", "Known: Sweden, Finland", "Norway")]
		public void Start_UnknownName_ListsTheKnownOnes(string activity, string known, string country = "Sweden") {

			(int code, string output, string error) = Run(activity, country);

			Assert.Equal(1, code);
			Assert.Contains(known, error);
			// Rejection happens before any line is printed, so standard output stays empty.
			Assert.Equal("", output);
		}
	}
}
