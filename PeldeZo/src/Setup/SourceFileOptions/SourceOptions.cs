using System;
using Pass.AddIn.Core;

namespace PeldeZo.Setup.SourceFileOptions
{
    /// <summary>
    /// The add-in's options of a source file, kept in its file options.
    /// </summary>
    internal class SourceOptions
    {
        /// <summary>
        /// Gets or sets whether the metadata is left out of the target file.
        /// </summary>
        internal bool DoNotWriteMetadataToTarget { get; set; }

        internal void FromFileOptions(CPAIFileOptions fileOptions)
        {
            // ResjsonFileParser reads this same key. A missing value reads as false.
            var value = fileOptions.GetProperty("DoNotWriteMetadataToTarget");
            DoNotWriteMetadataToTarget = (value != null) && Convert.ToInt32(value) != 0;
        }

        internal void ToFileOptions(CPAIFileOptions fileOptions)
        {
            fileOptions.SetProperty("DoNotWriteMetadataToTarget", DoNotWriteMetadataToTarget ? 1 : 0);
        }
    }
}
