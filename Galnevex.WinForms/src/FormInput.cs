/*
 * Builds a fixed-size dialog that asks for one value, picks its editor from the runtime type of
 * the starting value and gives the entry back as that same type. The constructor stacks the label,
 * the editor and the OK and Cancel buttons from top to bottom with a running top offset, then
 * sizes the client area from where that offset ends. The type field, set once in the constructor,
 * is read again by the key filter and by Value, so both follow the same choice of editor.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Galnevex.Library;

namespace Galnevex.WinForms
{
    /// <summary>
    /// Asks for one value. The editor follows the type of the starting value: a date picker for
    /// DateTime, a numeric text box for numbers, a text box otherwise; Value has the same type.
    /// </summary>
    public class FormInput : Form
    {
        private readonly Type type;
        private readonly Control input;

        public FormInput(string text, object value)
        {
            // A null or DBNull start is edited as text, so Value then returns a string.
            type = value == null || value is DBNull ? typeof(string) : value.GetType();

            Text = (Main.Title + " " + Main.Subtitle).Trim();
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;

            int margin = Schemas.Scale(10);
            int width = Schemas.Scale(360);

            Label label = new Label();
            label.Text = text;
            label.AutoSize = true;
            label.MaximumSize = new Size(width, 0);
            label.Location = new Point(margin, margin);
            Controls.Add(label);
            // The editor goes half a margin below the label; with margin 10 and a label 15 high,
            // top = 10 + 15 + 5 = 30.
            int top = margin + label.PreferredHeight + margin / 2;

            if (type == typeof(DateTime))
            {
                DateTimePicker picker = new DateTimePicker();
                picker.Format = DateTimePickerFormat.Short;
                // The cast holds because the type came from this value's own GetType.
                picker.Value = (DateTime)value;
                input = picker;
            }
            else
            {
                TextBox textBox = new TextBox();
                if (IsNumber(type))
                {
                    textBox.TextAlign = HorizontalAlignment.Right;
                    textBox.Text = Convert.ToString(value, CultureInfo.CurrentCulture);
                    textBox.KeyPress += NumberKeyPress;
                }
                else
                {
                    textBox.Text = value == null ? "" : value.ToString();
                }
                input = textBox;
            }
            input.Name = "Value";
            input.Location = new Point(margin, top);
            input.Width = width;
            Controls.Add(input);
            // Top now marks the row of the buttons, one margin below the editor.
            top += input.Height + margin;

            Button buttonOk = new Button();
            buttonOk.Text = "OK";
            buttonOk.DialogResult = DialogResult.OK;
            Button buttonCancel = new Button();
            buttonCancel.Text = "Anuluj";
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonOk.Size = buttonCancel.Size = new Size(Schemas.Scale(90), Schemas.Scale(28));
            // Cancel ends at the right edge of the editor column and OK sits one margin to its
            // left; unscaled, Cancel starts at 10 + 360 - 90 = 280 and OK at 280 - 10 - 90 = 180.
            buttonCancel.Location = new Point(margin + width - buttonCancel.Width, top);
            buttonOk.Location = new Point(buttonCancel.Left - margin - buttonOk.Width, top);
            Controls.Add(buttonOk);
            Controls.Add(buttonCancel);
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;

            // The client width is the column plus a margin on each side, and the height ends one
            // margin below the buttons.
            ClientSize = new Size(width + 2 * margin, top + buttonOk.Height + margin);
        }

        /// <summary>
        /// The entered value, of the type of the starting value.
        /// </summary>
        public object Value
        {
            get
            {
                if (input is DateTimePicker picker)
                    return picker.Value;
                if (!IsNumber(type))
                    return input.Text;
                // The text is read as a decimal and then converted to the stored numeric type; for
                // an Int32 start, "12" gives 12m and then 12, and a value out of the type's range,
                // such as 300 for Byte, throws OverflowException.
                return Convert.ChangeType(Utils.ToDecimal(input.Text), type, CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Only these eleven numeric type codes count as numbers; Char and Boolean fall back to a
        /// plain text box.
        /// </summary>
        private static bool IsNumber(Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Lets through digits, a minus sign and, for fractional types, a decimal separator.
        /// </summary>
        private void NumberKeyPress(object sender, KeyPressEventArgs e)
        {
            bool fraction = type == typeof(float) || type == typeof(double) || type == typeof(decimal);
            // Setting Handled drops the key; control keys such as Backspace still pass, and both
            // ',' and '.' are let through for fractional types.
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) && e.KeyChar != '-' && !(fraction && (e.KeyChar == ',' || e.KeyChar == '.')))
                e.Handled = true;
        }
    }
}
