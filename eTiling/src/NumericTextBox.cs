using System.Globalization;
using System.Windows.Forms;

namespace eTiling
{
    /// <summary>
    /// A text box that takes only digits, and a decimal point and a leading minus sign when allowed.
    /// </summary>
    public class NumericTextBox : TextBox
    {
        public bool AllowDecimal { get; set; }

        public bool AllowNegativeSign { get; set; }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            string sign = CultureInfo.CurrentCulture.NumberFormat.NegativeSign;
            string point = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            string key = e.KeyChar.ToString();
            bool ok = char.IsDigit(e.KeyChar) || char.IsControl(e.KeyChar)
                || (this.AllowDecimal && key == point && !this.Text.Contains(point))
                || (this.AllowNegativeSign && key == sign && this.SelectionStart == 0 && !this.Text.Contains(sign));
            e.Handled = !ok;
            base.OnKeyPress(e);
        }
    }
}
