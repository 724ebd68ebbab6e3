using System;
using Pass.AddIn.Core;

namespace PeldeZo.Setup
{
    /// <summary>
    /// The add-in's settings of one project, kept in the project.
    /// </summary>
    internal class ProjectSettings
    {
        /// <summary>
        /// Existing projects store the setting under this name. Renaming it makes them read as
        /// false.
        /// </summary>
        private const string DiscardCommentsProperty = "PeldeZo.DiscardComments";

        private readonly CPAIProject _project;

        /// <summary>
        /// Gets or sets whether the comments are left out of generated target files.
        /// </summary>
        internal bool IsDiscardComments { get; set; }

        internal ProjectSettings(CPAIAddIn addin, CPAIProject project)
        {
            _project = project;

            // A null project reads as false, and Save then writes nothing.
            var value = (_project != null) ? _project.GetProperty(DiscardCommentsProperty) : null;
            // The value is stored as 1 or 0, and any non-zero value reads as true.
            IsDiscardComments = (value != null) && Convert.ToInt32(value) != 0;
        }

        /// <summary>
        /// Writes the settings into the project.
        /// </summary>
        internal void Save()
        {
            if (_project != null)
            {
                _project.SetProperty(DiscardCommentsProperty, IsDiscardComments ? 1 : 0);
            }
        }
    }
}
