using System;
using System.Windows.Forms;

namespace RalnoBex.Controls
{
	/// <summary>
	/// NumericUpDown hosted by a DataGridView cell while it is edited (see NumericUpDownCell).
	/// </summary>
	class NumericUpDownEditingControl : NumericUpDown, IDataGridViewEditingControl
	{
		public NumericUpDownEditingControl()
		{
			DecimalPlaces = 0;
			Maximum = 99;
		}

		public DataGridView EditingControlDataGridView { get; set; }

		public int EditingControlRowIndex { get; set; }

		public bool EditingControlValueChanged { get; set; }

		public Cursor EditingPanelCursor => Cursors.Default;

		public bool RepositionEditingControlOnValueChange => false;

		/// <summary>
		/// The cell's value type is int, so the text handed back is a whole number.
		/// </summary>
		public object EditingControlFormattedValue
		{
			get => ((int)Value).ToString();
			set
			{
				if (value is string text && decimal.TryParse(text, out decimal number))
				{
					Value = Math.Max(Minimum, Math.Min(Maximum, number));
				}
			}
		}

		public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context) => EditingControlFormattedValue;

		public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
		{
			Font = dataGridViewCellStyle.Font;
			ForeColor = dataGridViewCellStyle.ForeColor;
			BackColor = dataGridViewCellStyle.BackColor;
		}

		/// <summary>
		/// Arrow keys and digits stay with the control; everything else goes to the grid.
		/// </summary>
		public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
		{
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Left:
				case Keys.Up:
				case Keys.Down:
				case Keys.Right:
				case Keys.Home:
				case Keys.End:
				case Keys.Delete:
				case Keys.Back:
					return true;
				default:
					return !dataGridViewWantsInputKey;
			}
		}

		public void PrepareEditingControlForEdit(bool selectAll)
		{
			if (selectAll)
			{
				Select(0, Text.Length);
			}
		}

		protected override void OnValueChanged(EventArgs e)
		{
			EditingControlValueChanged = true;
			EditingControlDataGridView?.NotifyCurrentCellDirty(true);
			base.OnValueChanged(e);
		}
	}
}
