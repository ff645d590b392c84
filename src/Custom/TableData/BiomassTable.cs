/*
 * Holds a named table with four column titles and rows of one name and four numbers. The rows sit
 * in a BindingList, so bound views see rows as they are added or removed.
 */
using System.ComponentModel;

namespace Custom.TableData {

	public class BiomassTable {

		private readonly BindingList<TableRow> _data = new BindingList<TableRow>();

		public BiomassTable(string name) {

			Name = name;
		}

		public string Name { get; set; }

		public string Title1 { get; set; }

		public string Title2 { get; set; }

		public string Title3 { get; set; }

		public string Title4 { get; set; }

		/// <summary>
		/// The list instance never changes; callers edit rows through it rather than replacing it.
		/// </summary>
		public BindingList<TableRow> Data => _data;

		public class TableRow {

			public string Name { get; set; }

			public double Value1 { get; set; }

			public double Value2 { get; set; }

			public double Value3 { get; set; }

			public double Value4 { get; set; }

			public TableRow(
				string name,
				double value1,
				double value2,
				double value3,
				double value4
				) {

				Name = name;
				Value1 = value1;
				Value2 = value2;
				Value3 = value3;
				Value4 = value4;
			}
		}
	}
}
