/*
 * Thrown when a file fails its structure check; ParserComponent turns it into
 * Constants.FileCheckFailed.
 */
using System;

namespace PeldeZo
{
    public class FileCheckFailedException : Exception
    {
        public FileCheckFailedException()
        {
        }
    }
}
