/*
 * Picks a new parser for a file extension, and returns null for any extension not matched below,
 * so callers must check the result.
 */
using System;

namespace PeldeZo.Parsers
{
    /// <summary>
    /// From GoF: Factory method
    /// </summary>
    static class ParserFactory
    {
        public static FileParser Get(string extension)
        {
            if (extension == null)
            {
                throw new NullReferenceException("extension");
            }

            // Case and leading dots are ignored, so ".ARB" and "..arb" both select ArbFileParser.
            switch (extension.ToLower().TrimStart('.'))
            {
                case "json":
                    return new JsonFileParser();
                case "resjson":
                    return new ResjsonFileParser();
                case "arb":
                    return new ArbFileParser();
            }

            return null;
        }
    }
}
