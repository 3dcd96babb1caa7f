using System;
using System.Windows.Forms;
using RalnoBex.Properties;

namespace RalnoBex.Controls
{
	/// <summary>
	/// Grid cell holding an int that is edited through a NumericUpDown control.
	/// </summary>
	class NumericUpDownCell : DataGridViewTextBoxCell
	{
		public NumericUpDownCell()
		{
			// Userd to make sure the NumericUpDownEditingControl
			// is database bound to the correct decimal value
			this.Style.Format = "";
		}

		/// <summary>
		/// Casts to int first because the value is stored boxed as an int; a boxed int cannot be
		/// unboxed directly as a decimal.
		/// </summary>
		public override void InitializeEditingControl(int rowIndex, object
			initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
		{
			base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

			NumericUpDownEditingControl ctl =
				DataGridView.EditingControl as NumericUpDownEditingControl;
			// Mono's text box cell puts its own text box in place, so the value is then edited as text.
			if (ctl == null)
				return;
			// Use the default row value when Value property is null.
			if (this.Value == null)
			{
				ctl.Value = (decimal)(int)DefaultNewRowValue;
			}
			else
			{
				ctl.Value = (decimal)(int)this.Value;
			}
		}

		public override Type EditType
		{
			get { return typeof(NumericUpDownEditingControl); }
		}

		public override Type ValueType
		{
			get { return typeof(int); }
		}
		public override object DefaultNewRowValue
		{
			get { return 0; }
		}
	}

	class NumericUpDownColumn : DataGridViewColumn
	{
		public NumericUpDownColumn() : base(new NumericUpDownCell()) { }
		
		public override DataGridViewCell CellTemplate
		{
			get { return base.CellTemplate; }
			set
			{
				// Accepts only NumericUpDownCell as template; null is allowed through.
				if (value != null &&
					!typeof(NumericUpDownCell).IsAssignableFrom(value.GetType()))
				{
					throw new InvalidCastException("Must be a NumericUpDownCell");
				}
				base.CellTemplate = value;
			}
		}
	}
}
