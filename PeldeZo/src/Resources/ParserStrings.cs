namespace PeldeZo.Resources
{
    /// <summary>
    /// The names and descriptions of the target path rules, kept in the Strings resources.
    /// </summary>
    internal static class ParserStrings
    {
        /// <summary>
        /// Each property name must match its resource key exactly.
        /// </summary>
        internal static string JsonName
        {
            get { return Get("JsonName"); }
        }

        internal static string JsonDesc
        {
            get { return Get("JsonDesc"); }
        }

        internal static string ResjsonName
        {
            get { return Get("ResjsonName"); }
        }

        internal static string ResjsonDesc
        {
            get { return Get("ResjsonDesc"); }
        }

        internal static string ArbName
        {
            get { return Get("ArbName"); }
        }

        internal static string ArbDesc
        {
            get { return Get("ArbDesc"); }
        }

        /// <summary>
        /// A name missing from the resources yields null, not an exception.
        /// </summary>
        private static string Get(string name)
        {
            return Strings.ResourceManager.GetString(name, Strings.Culture);
        }
    }
}
