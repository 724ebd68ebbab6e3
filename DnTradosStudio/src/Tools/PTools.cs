using System.Globalization;

namespace DnTradosStudio.Tools
{
	/// <summary>
	/// Passolo language ids to Trados Studio languages.
	/// </summary>
	public static class PTools
	{
		/// <summary>The culture of a language id, with its region (de gives de-DE).</summary>
		public static CultureInfo GetLanguageWithRegionCode(int lcid)
		{
			// Going through the name lets CreateSpecificCulture pick the region of a neutral
			// language, e.g. de gives de-DE; a specific culture stays as it is.
			return CultureInfo.CreateSpecificCulture(new CultureInfo(lcid).Name);
		}

		/// <summary>The key of a language pair, e.g. "en-US>de-DE".</summary>
		public static string GetLanguageDirection(int srcLCID, int trgLCID)
		{
			return GetLanguageWithRegionCode(srcLCID).Name + ">" + GetLanguageWithRegionCode(trgLCID).Name;
		}
	}
}
