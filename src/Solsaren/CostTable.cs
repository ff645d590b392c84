/*
 * Builds a DataTable of eight cost and revenue rows keyed by a fixed ID. Each row has an editable
 * Item label and two integer columns, ha1 and ha2, that start empty. Update writes one cell, or
 * the label, of the row found by its ID.
 */
using System.Data;

namespace Solsaren {

	public class CostTable {

		/// <summary>
		/// ids and labels are paired by position, so both arrays must keep the same length and
		/// order.
		/// </summary>
		private static readonly string[]
		ids = { "Costs",
				"harvesting",
				"forwarding",
				"chipping",
				"transport",
				"subtotal",
				"Revenue",
				"Net revenue" };

		private static readonly string[]
		labels = { "Costs",
					"    Harvesting",
					"    Forwarding",
					"    Chipping  ",
					"    Transporting ",
					"    Subtotal  ",
					"Revenue",
					"Net revenue" };

		private readonly DataTable _costTable = new DataTable("CostTable");

		public CostTable() {

			DataColumn _column = new DataColumn {
				ReadOnly = true,
				DataType = typeof(string),
				ColumnName = "ID"
			};
			_costTable.Columns.Add(_column);

			DataColumn[] pk = new DataColumn[1];
			pk[0] = _costTable.Columns["ID"];
			_costTable.PrimaryKey = pk;

			_costTable.Columns.Add("Item", typeof(string));

			_costTable.Columns.Add("ha1", typeof(int));
			_costTable.Columns.Add("ha2", typeof(int));

			_costTable.PrimaryKey = new DataColumn[] {
				_costTable.Columns[0]
			};

			// i is incremented before use, so ids[i - 1] is the ID at the same index as the
			// current label.
			int i = 0;
			foreach (string text in labels) {
				i++;
				DataRow row = _costTable.NewRow();
				row["ID"] = ids[i - 1];           //rad ID
				row["Item"] = text;               //Rad text (man kan redigera denna)
				// DBNull leaves the amount cells empty until Update fills them, so readers must
				// expect a null value.
				row["ha1"] = System.DBNull.Value;
				row["ha2"] = System.DBNull.Value;
				_costTable.Rows.Add(row);
			}
		}

		public void Update(string rowID, string col, int value) {

			// Find searches the ID primary key and returns null for an unknown rowID, and SetField
			// on that null row then throws.
			DataRow row = _costTable.Rows.Find(rowID);
			row.SetField(col, value);
		}

		public void Update(string rowID, string text) {

			DataRow row = _costTable.Rows.Find(rowID);
			row.SetField("Item", text);
		}

		public DataTable CostDataTable => _costTable;
	}
}
