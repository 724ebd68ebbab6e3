// Stand-in for Trados Studio's Sdl.LanguagePlatform.Core/TranslationMemory segment and
// translation unit classes (Segment, TranslationUnit, SystemFields): text of one culture,
// a source/target pair with its users and user-defined field values.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Sdl.LanguagePlatform.TranslationMemory
{
	public class Segment
	{
		private readonly StringBuilder _Text = new StringBuilder();

		public Segment(CultureInfo culture)
		{
			Culture = culture;
		}

		public CultureInfo Culture { get; private set; }

		public void Add(string text)
		{
			_Text.Append(text);
		}

		public string ToPlain()
		{
			return _Text.ToString();
		}
	}

	public class SystemFields
	{
		public string CreationUser { get; set; }

		public string ChangeUser { get; set; }
	}

	public class TranslationUnit
	{
		public TranslationUnit(Segment sourceSegment, Segment targetSegment)
		{
			SourceSegment = sourceSegment;
			TargetSegment = targetSegment;
			SystemFields = new SystemFields();
			FieldValues = new Dictionary<string, string>();
		}

		public Segment SourceSegment { get; set; }

		public Segment TargetSegment { get; set; }

		public SystemFields SystemFields { get; private set; }

		public Dictionary<string, string> FieldValues { get; private set; }
	}
}
