using System;
using System.ComponentModel;

namespace Custom.DataType {
	/// <summary>
	/// Wrapper för int som kan begränsas av min- och maxvärde och notifiera vyer när 
	/// data ändras
	/// </summary>
	[Serializable]
	public class Integer : INotifyPropertyChanged {

		//Event för eventuellt andra avlyssnar som inte använder databinding
		public event EventHandler ValueUpdated;
		/// <summary>
		/// A false HasWarning makes WarningMessage return null even when a message is stored.
		/// </summary>
		private bool _hasWarning;
		private int _defultvalue;
		private readonly int _min;
		private readonly int _max;
		private int _value;
		private readonly string _group;
		private string _namn;
		private string _warningMessage;

		#region konstruktorer

		/// <summary>
		/// Constructors without limits leave CheckLimit false, so _min and _max stay 0 and are
		/// never used.
		/// </summary>
		public Integer(string name) {

			CheckLimit = false;
			_namn = name;
		}

		public Integer(string name, string group) {

			CheckLimit = false;
			_namn = name;
			_group = group;
		}

		public Integer(string name, string group, EventHandler ValueUpdated) {

			CheckLimit = false;
			_namn = name;
			_group = group;

			if (ValueUpdated != null) {
				this.ValueUpdated += ValueUpdated;
			}
		}

		/// <summary>
		/// Value is assigned before the handler is attached, so this initial assignment raises no
		/// ValueUpdated event.
		/// </summary>
		public Integer(string name, string group, int value, EventHandler ValueUpdated) {

			CheckLimit = false;
			_namn = name;
			_group = group;
			Value = value;

			if (ValueUpdated != null) {
				this.ValueUpdated += ValueUpdated;
			}
		}

		/// <summary>
		/// Writes the field directly, so no ValueUpdated or PropertyChanged event is raised for the
		/// default.
		/// </summary>
		public Integer(string name, int defaultValue) {

			CheckLimit = false;
			_value = defaultValue;
			_defultvalue = defaultValue;
			_namn = name;
		}

		/// <summary>
		/// Limits are set before Value so the default is clamped; e.g. range 0 to 10 with default
		/// 15 stores 10 while DefaultValue keeps 15.
		/// </summary>
		public Integer(string name, int minValue, int maxValue, int defaultValue) {

			CheckLimit = true;
			_min = minValue;
			_max = maxValue;
			_namn = name;
			Value = defaultValue;
			_defultvalue = defaultValue;
		}

		#endregion

		#region properties

		public string Name {

			get {
				return _namn;
			}

			set {
				_namn = value;
			}
		}

		public bool CheckLimit { get; set; }

		public int Value {

			get {
				return _value;
			}

			// Out-of-range values are clamped without calling CheckValue, so listeners only see
			// in-range updates.
			set {
				if (CheckLimit) {

					// Non-short-circuit & is harmless here since both operands are plain
					// comparisons.
					if (value >= _min & value <= _max) {
						this._value = CheckValue(_namn, _group, value, this._value);
					} else if (value < _min) {
						this._value = _min;
					} else if (value > _max) {
						this._value = _max;
					}
					OnPropertyChanged("Value");
				} else {
					this._value = CheckValue(_namn, _group, value, this._value);
					OnPropertyChanged("Value");
				}
			}
		}

		/// <summary>
		/// Trailing spaces are part of the displayed text.
		/// </summary>
		public string ValueAsString => _value + "     ";

		public int DefaultValue {

			get {
				return _defultvalue;
			}

			set {
				_defultvalue = value;
				OnPropertyChanged("DefaultValue");
			}
		}

		public bool HasWarning {

			get {
				return _hasWarning;
			}

			set {
				_hasWarning = value;
				OnPropertyChanged("HasWarning");
			}
		}

		public string WarningMessage {

			get {
				return _hasWarning ? _warningMessage : null;
			}

			set {
				_warningMessage = value;
				OnPropertyChanged("WarningMessage");
			}
		}

		#endregion

		/// <summary>
		/// Mekanismen för notifiering till event subscribers
		/// </summary>
		protected int CheckValue(string name, string group, int newValue, int oldValue) {

			// Listeners may overwrite e.NewValue; the value returned, not the one passed in, is
			// what gets stored.
			NewValueEvent e = new NewValueEvent {
				Group = group,
				Name = name,
				NewValue = newValue,
				OldValue = oldValue
			};

			// With no subscribers the new value is returned unchanged.
			ValueUpdated?.Invoke(this, e);

			return e.NewValue;
		}

		/// <summary>
		/// INotifyPropertyChanged implementation. When the Integer class is used
		/// in a TwoWay XAML binding interface changes in the class will
		/// be reflected in the UI elements.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name) {

			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}

		/// <summary>
		/// Hjälpklass som behåller nuvarande värde så att en anropande klass kan ta hand om det
		/// </summary>
		public class NewValueEvent : EventArgs {
			public int NewValue;
			public int OldValue;
			public string Name;
			public string Group;
			public string WarningMessage;
		}
	}
}
