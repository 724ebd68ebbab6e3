using DnTradosStudio.Contracts;
using Sdl.LanguagePlatform.TranslationMemory;

namespace DnTradosStudio.TMInternals
{
	/// <summary>
	/// The Trados Studio import settings of one stored translation.
	/// </summary>
	public class TMImportSettings
	{
		public TMImportSettings()
		{
			Settings = new ImportSettings();
		}

		public ImportSettings Settings { get; private set; }

		public void SetUserDefinedField(ISetupUpdate setupUpdate)
		{
			// Each Update field of the setup is set by name, in setup order, so a later field with
			// the same name is written after an earlier one.
			for(int i = 0; i < setupUpdate.GetFieldCount(); i++)
				Settings.ProjectSettings[setupUpdate.GetFieldName(i)] = setupUpdate.GetFieldValue(i);
		}
	}
}
