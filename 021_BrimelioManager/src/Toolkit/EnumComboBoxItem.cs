namespace Brimelio.Manager.Toolkit
{
	/// <summary>
	/// A helper class representing a ComboBox item for enum selection, containing a display name and an underlying enum value.
	/// </summary>
	public class EnumComboBoxItem
	{
		/// <summary>
		/// Gets or sets the underlying enum value associated with this item.
		/// </summary>
		public object Value { get; set; }

		/// <summary>
		/// Gets or sets the display name associated with the enum value for visualization purposes.
		/// </summary>
		public string Display { get; set; } = "";

		/// <summary>
		/// Initializes a new instance of the <see cref="EnumComboBoxItem"/> class using the specified value and display name.
		/// </summary>
		/// <param name="value">The underlying enum value to associate with this item.</param>
		/// <param name="display">The display name to show in the ComboBox.</param>
		public EnumComboBoxItem(object value, string display)
		{
			// Value is typed object so one item class can hold any enum type; reading it back
			// needs a cast to the concrete enum.
			Value = value;
			Display = display;
		}
	}
}
