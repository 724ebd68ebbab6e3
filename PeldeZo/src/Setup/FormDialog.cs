using System.Drawing;
using System.Windows.Forms;

namespace PeldeZo.Setup
{
    internal static class FormDialog
    {
        /// <summary>
        /// Lays out a one-option dialog: the option, then OK and Cancel.
        /// </summary>
        internal static void AddButtons(Form form, Control option)
        {
            // The pixel positions fit the 292×84 client area set below. The option keeps whatever
            // Location the caller gave it.
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(120, 48) };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(205, 48) };

            form.Controls.AddRange(new[] { option, ok, cancel });
            // Enter presses OK and Escape presses Cancel. The DialogResult set on each button
            // closes a modal dialog.
            form.AcceptButton = ok;
            form.CancelButton = cancel;
            form.ClientSize = new Size(292, 84);
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.MinimizeBox = false;
            form.MaximizeBox = false;
        }
    }
}
