/*
 * Keeps a named, titled observable collection of Variable objects and renames or changes the unit
 * of an entry found by its ID.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Custom.DataType;

namespace Custom.TableData {

	public class TableData {

		private readonly ObservableCollection<Variable> _data = new ObservableCollection<Variable>();

		public TableData() { }

		public TableData(string name) {

			Namn = name;
		}

		public void UpdateVariableName(string id, string name) {

			// Only the first Variable whose ID matches is changed; an id with no match leaves the
			// collection untouched.
			Variable v = _data.FirstOrDefault(x => x.ID == id);
			if (v != null) {
				v.Name = name;
			}
		}

		public void UpdateVariableUnit(string id, string unit) {

			Variable v = _data.FirstOrDefault(x => x.ID == id);
			if (v != null) {
				v.Unit = unit;
			}
		}

		public string Namn { get; set; }
		public string Title { get; set; }
		public ObservableCollection<Variable> Data => _data;
	}
}
