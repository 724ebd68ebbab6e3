using System.Globalization;
using DnTradosStudio.Contracts;
using Sdl.LanguagePlatform.TranslationMemory;

namespace DnTradosStudio.Tagging
{
	/// <summary>
	/// Makes the Trados Studio segment of a Passolo string.
	/// </summary>
	public class SearchTagHandler : ISearchTagHandler
	{
		public Segment SearchSegment { get; private set; }

		public void CreateSegmentFromPTX(string ptxText, CultureInfo culture)
		{
			// Each call replaces the segment, and the whole string is added as one text element.
			SearchSegment = new Segment(culture);
			SearchSegment.Add(ptxText);
		}
	}
}
