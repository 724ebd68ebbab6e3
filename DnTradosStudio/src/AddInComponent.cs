using DnTradosStudio.Setup;
using DnTradosStudio.TMInternals;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;

namespace DnTradosStudio
{
	/// <summary>
	/// The add-in: the user name and data folder it got from the host's application tools, and the
	/// language pairs of its setup that the translations component searches.
	/// </summary>
	public class AddInComponent : AddIn
	{
		public static string AppUserName { get; set; }

		public static string AddinDataPath { get; set; }

		internal static CPAIApplicationTools AppTools { get; private set; }

		internal static TradosStudioLanguagePairs LanguagePairs { get; private set; }

		public override int Initialize(CPAIInit init, CPAIApplicationTools apptools, CPAIAddIn addin)
		{
			init.Name = "Trados Studio";
			init.InfoText = "Fuzzy matches, pre-translation, concordance search and storing translations in Trados Studio translation memories";

			AppTools = apptools;
			AppUserName = (string)apptools.GetProperty(ATProperties.INIT_USERNAME);
			// An empty fallback keeps Path.Combine from getting null in the setup loader and the
			// logger; the files then resolve against the current directory.
			AddinDataPath = (string)apptools.GetProperty(ATProperties.INIT_ADDINDATAPATH) ?? string.Empty;

			LanguagePairs = new TradosStudioLanguagePairs(new TranslationsComponent());
			LanguagePairs.InitializeLanguagePairs(AddinSetup.Load(AddinDataPath));
			return 0;
		}

		public override int Exit()
		{
			// Exit before Initialize, or a second Exit, finds no language pairs to free.
			if(LanguagePairs != null)
			{
				LanguagePairs.FreeLanguagePairList();
				LanguagePairs = null;
			}
			return 0;
		}
	}
}
