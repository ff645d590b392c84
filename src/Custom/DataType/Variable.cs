/*
 * Holds one named value with an identifier, unit and label; each constructor sets a different
 * subset of these, and Quantity formats the value together with its unit.
 */
namespace Custom.DataType {
	public class Variable {

		public string ID { get; set; }
		public string Name { get; set; }
		public double Value { get; set; }
		public string Unit { get; set; }
		public string Label { get; set; }

		public Variable() { }

		public Variable(string id, string name, string unit, double value) {

			ID = id;
			Name = name;
			Unit = unit;
			Value = value;
		}

		public Variable(string name, string unit, double value) {

			Name = name;
			Unit = unit;
			Value = value;
		}

		public Variable(string id, string name, string unit) {

			ID = id;
			Name = name;
			Unit = unit;
		}

		public Variable(string name, string unit) {

			Name = name;
			Unit = unit;
		}

		/// <summary>
		/// A zero Value shows only the unit, or an empty string if Unit is null; Value 2.5 with
		/// unit "m" gives "2.5 m".
		/// </summary>
		public string Quantity => Value != 0 ? string.Format("{0} {1}", Value, Unit) : Unit ?? "";
	}
}
