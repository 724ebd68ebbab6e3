/*
 * Feeds the host's source view. GetData hands over a temporary copy of the resource's source file,
 * and GetTokenTextPosition reads the Line, Column and Length properties that
 * Extensions.VolatileHighlightInfo writes onto tokens. The explicit interface members only forward
 * to the public methods of the same name.
 */
using System;
using System.IO;
using Pass.AddIn.Core;

namespace PeldeZo.Components
{
    public class TextDisplayInfo : IPAINetStandardResourceInfo
    {
        private CPAIAddIn _addin;
        private readonly CPAIResource _resource;

        int IPAINetStandardResourceInfo.GetData(ref string filePath, ref bool temporary)
        {
            return GetData(ref filePath, ref temporary);
        }

        int IPAINetStandardResourceInfo.GetTokenTextPosition(CPAIToken token, ref int line, ref int col, ref int len)
        {
            return GetTokenTextPosition(token, ref line, ref col, ref len);
        }

        int IPAINetStandardResourceInfo.Destroy()
        {
            return Destroy();
        }

        public TextDisplayInfo(CPAIResource resource, CPAIAddIn paiAddIn)
        {
            _addin = paiAddIn;
            _resource = resource;
        }

        public int Destroy()
        {
            return 0;
        }

        public int GetData(ref string filepath, ref bool bTemporary)
        {
            // A missing SrcFile property, or one that is not a string, skips the copy and ends in
            // the -1 result below without a log entry.
            var sourceFile = _resource.GetStringList().GetFileOptions().GetProperty(CustFileProperty.SrcFile) as string;

            if (sourceFile != null)
            {
                string tmpName = null;
                try
                {
                    tmpName = Path.GetTempFileName();
                    // The host gets a copy marked temporary, not the source file itself. Overwrite
                    // is needed because GetTempFileName has already created the file.
                    File.Copy(sourceFile, tmpName, true);
                    filepath = tmpName;
                    bTemporary = true;
                    return 0;
                }
                catch (Exception ex)
                {
                    // On a failed copy the temp file is removed and the error is logged as a
                    // warning, then control falls through to the -1 result.
                    if (tmpName != null)
                    {
                        File.Delete(tmpName);
                    }
                    Tools.WriteWarningLog(ex.Message);
                }
            }

            filepath = null;
            bTemporary = false;
            return -1;
        }

        public int GetTokenTextPosition(CPAIToken token, ref int line, ref int col, ref int len)
        {
            line = GetTextPosition(token, "Line");
            col = GetTextPosition(token, "Column");
            len = GetTextPosition(token, "Length");

            return 0;
        }

        /// <summary>
        /// Gets the text position from token's properties.
        /// </summary>
        /// <param name="token">The token to be checked.</param>
        /// <param name="property">The property to be queried.</param>
        /// <returns>Position of the text.</returns>
        private int GetTextPosition(CPAIToken token, string property)
        {
            var prop = token.GetProperty(property, PropSelectionType.gpTokens);
            // A property the token does not carry comes back as -1; GetTokenTextPosition still
            // returns 0.
            return (prop != null) ? (int)prop : -1;
        }

        public int GetType()
        {
            return 0;
        }
    }
}
