// Stand-in for Trados Studio's Sdl.LanguagePlatform.TranslationMemory import classes
// (Action, ErrorCode, ImportSettings, ImportResult): what adding a translation unit did.
using System.Collections.Generic;

namespace Sdl.LanguagePlatform.TranslationMemory
{
	public enum Action
	{
		Add,
		Overwrite,
		Error
	}

	public enum ErrorCode
	{
		OK,
		SourceLanguageIncompatibleWithTM,
		TargetLanguageIncompatibleWithTM
	}

	public class ImportSettings
	{
		public ImportSettings()
		{
			ProjectSettings = new Dictionary<string, string>();
		}

		/// <summary>Field values given to every imported unit.</summary>
		public Dictionary<string, string> ProjectSettings { get; private set; }
	}

	public class ImportResult
	{
		public ImportResult(Action action, ErrorCode errorCode)
		{
			Action = action;
			ErrorCode = errorCode;
		}

		public Action Action { get; private set; }

		public ErrorCode ErrorCode { get; private set; }
	}
}
