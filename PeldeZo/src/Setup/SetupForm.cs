using System.Drawing;
using System.Windows.Forms;
using Pass.AddIn.Core;

namespace PeldeZo.Setup
{
    /// <summary>
    /// The add-in's setup dialog: the settings of the active project.
    /// </summary>
    internal class SetupForm : Form
    {
        private readonly ProjectSettings _settings;
        private readonly CheckBox _discardComments;

        internal SetupForm(CPAIApplicationTools appTools, CPAIAddIn addin)
        {
            // The settings are read once, from the project active when the form is built.
            _settings = new ProjectSettings(addin, appTools.GetActiveProject());

            Text = "JSON Parser Setup";
            _discardComments = new CheckBox
            {
                Text = "Discard comments in target files",
                Checked = _settings.IsDiscardComments,
                Location = new Point(12, 12),
                AutoSize = true
            };

            FormDialog.AddButtons(this, _discardComments);
        }

        /// <summary>
        /// Nothing reaches the project until this runs. Closing the form alone leaves the project
        /// untouched.
        /// </summary>
        internal void SaveProjectSettings()
        {
            _settings.IsDiscardComments = _discardComments.Checked;
            _settings.Save();
        }
    }
}
