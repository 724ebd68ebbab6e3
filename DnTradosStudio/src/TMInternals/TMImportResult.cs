using Sdl.LanguagePlatform.TranslationMemory;

namespace DnTradosStudio.TMInternals
{
	/// <summary>
	/// What storing a translation did.
	/// </summary>
	public class TMImportResult
	{
		/// <summary>
		/// Wraps what AddTranslationUnit returned for the stored unit.
		/// </summary>
		public TMImportResult(ImportResult result)
		{
			Result = result;
		}

		public ImportResult Result { get; private set; }
	}
}
