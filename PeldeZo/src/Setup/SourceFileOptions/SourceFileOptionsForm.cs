using System.Drawing;
using System.Windows.Forms;

namespace PeldeZo.Setup.SourceFileOptions
{
    /// <summary>
    /// The dialog of a source file's options.
    /// </summary>
    internal class SourceFileOptionsForm : Form
    {
        private readonly SourceOptions _options;
        private readonly CheckBox _doNotWriteMetadata;

        internal SourceFileOptionsForm(SourceOptions options)
        {
            _options = options;

            Text = "JSON Parser File Options";
            _doNotWriteMetadata = new CheckBox
            {
                Text = "Do not write metadata to target",
                Checked = options.DoNotWriteMetadataToTarget,
                Location = new Point(12, 12),
                AutoSize = true
            };
            // Each click writes straight into the shared options, so the change stays whichever
            // button closes the dialog.
            _doNotWriteMetadata.CheckedChanged += (sender, e) => _options.DoNotWriteMetadataToTarget = _doNotWriteMetadata.Checked;

            FormDialog.AddButtons(this, _doNotWriteMetadata);
        }
    }
}
