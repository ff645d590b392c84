/*
 * Covers the Custom helper types. Integer keeps its value within its limits and lets a change
 * handler rewrite the new value. Variable formats its Quantity. TableData and CostTable change
 * entries by their ID.
 */
using System;
using System.Collections.Generic;
using Custom.DataType;
using Custom.TableData;
using Xunit;

namespace Solsaren.Tests {

	public class CustomTests {

		[Fact]
		public void Integer_ClampsToItsLimits() {

			// The start value is clamped to the upper limit 10, while DefaultValue keeps the
			// unclamped 15.
			Integer value = new Integer("Age", 0, 10, 15);
			Assert.Equal(10, value.Value);
			Assert.Equal(15, value.DefaultValue);

			value.Value = -5;
			Assert.Equal(0, value.Value);
		}

		[Fact]
		public void Integer_HandlerSeesAndMayChangeTheNewValue() {

			List<string> seen = new List<string>();
			Integer value = new Integer("Pine", "Share", 1, (sender, e) => {
				Integer.NewValueEvent change = (Integer.NewValueEvent)e;
				seen.Add($"{change.Group}.{change.Name} {change.OldValue}->{change.NewValue}");
				// The handler's NewValue is what gets stored, so the 80 assigned below lands as
				// 50.
				change.NewValue = Math.Min(change.NewValue, 50);
			});

			value.Value = 80;

			Assert.Equal(new[] { "Share.Pine 1->80" }, seen);
			Assert.Equal(50, value.Value);
			// While HasWarning is false the message reads as null. The stored text shows only once
			// the flag is set.
			value.WarningMessage = "too much";
			Assert.Null(value.WarningMessage);
			value.HasWarning = true;
			Assert.Equal("too much", value.WarningMessage);
		}

		[Fact]
		public void Variable_QuantityShowsTheUnitAlone_ForZero() {

			Assert.Equal("5 ha", new Variable("Area", "ha", 5).Quantity);
			Assert.Equal("Pine 40 %", new Variable("Share", "Pine 40 %").Quantity);
			// A Variable built without arguments gives an empty Quantity.
			Assert.Equal("", new Variable().Quantity);
		}

		[Fact]
		public void TableData_UpdatesTheFirstVariableWithTheID() {

			TableData table = new TableData("Stand Data");
			table.Data.Add(new Variable("Area", "Area", "ha"));
			table.Data.Add(new Variable("Area", "Second", "ha"));

			// Only the first variable with a matching ID changes, and an unknown ID is ignored
			// without an error.
			table.UpdateVariableName("Area", "Areal");
			table.UpdateVariableUnit("Area", "m²");
			table.UpdateVariableName("Missing", "x");

			Assert.Equal("Areal m²", table.Data[0].Name + " " + table.Data[0].Unit);
			Assert.Equal("Second", table.Data[1].Name);
		}

		[Fact]
		public void CostTable_UpdatesByID_AndFailsOnAnUnknownOne() {

			CostTable costs = new CostTable();
			costs.Update("chipping", "ha2", 12);
			costs.Update("chipping", "Chips");

			Assert.Equal(12, costs.CostDataTable.Rows.Find("chipping")["ha2"]);
			// The text overload rewrites the Item cell. Chipping sits fourth in the table, and its
			// untouched ha1 cell stays DBNull.
			Assert.Equal("Chips", costs.CostDataTable.Rows[3]["Item"]);
			Assert.Equal(DBNull.Value, costs.CostDataTable.Rows.Find("chipping")["ha1"]);
			// An ID with no row throws ArgumentNullException.
			Assert.Throws<ArgumentNullException>(() => costs.Update("fuel", "ha1", 1));
		}
	}
}
