using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Pass.AddIn.Framework.Native;
using DnTradosStudio;
using DnTradosStudio.Setup;
using DnTradosStudio.TMInternals;
using Pass.AddIn.Core;
using PExceptionLogger;
using Xunit;

namespace Tests.DnTradosStudio
{
	/// <summary>
	/// The add-in as Passolo calls it: Module1 finds DnTradosStudio.dll in the tests' folder and initializes it
	/// with a data folder holding the settings, then forwards the translation functions to it.
	/// </summary>
	public unsafe class TranslationsComponentTests : IDisposable
	{
		/// <summary>
		/// Unknown is a target language that no language pair of the settings has.
		/// </summary>
		private const int EnUS = 0x0409, DeDE = 0x0407, Unknown = 0x1000;
		private readonly string _Folder = Path.Combine(Path.GetTempPath(), "dnts-" + Guid.NewGuid().ToString("N"));
		private readonly CPAIApplicationTools _AppTools = new CPAIApplicationTools();
		private readonly CPAIInit _Init = new CPAIInit();
		private int _Result;

		public TranslationsComponentTests()
		{
			Directory.CreateDirectory(Path.Combine(_Folder, "server"));
			// a.xml is TM A. server/s.xml is the server TM S, because "Local" points at the
			// "server" folder.
			WriteTM("a.xml", "de-DE", "Open the file=Datei öffnen", "Open the files=Dateien öffnen");
			WriteTM("server/s.xml", "de-DE", "Open the file=Die Datei öffnen");
			File.WriteAllText(Path.Combine(_Folder, SDLServerInfoList.FileName), "<Servers><Server name='Local' uri='" + Path.Combine(_Folder, "server") + "'/></Servers>");
		}

		public void Dispose()
		{
			// The add-in is exited before the folder holding its settings and log is removed.
			Module1.PAIFN_Exit();
			Directory.Delete(_Folder, true);
		}

		private void WriteTM(string file, string target, params string[] units)
		{
			new XElement("tm", new XAttribute("source", "en-US"), new XAttribute("target", target),
				units.Select(u => new XElement("tu", new XElement("source", u.Split('=')[0]), new XElement("target", u.Split('=')[1])))).Save(Path.Combine(_Folder, file));
		}

		/// <summary>Passolo's start: the add-ins of the tests' folder enumerated, DnTradosStudio switched to and initialized.</summary>
		private void Initialize(string moreTMs = "")
		{
			// S has penalty 5 and update='false'. Its exact match comes back as 95, and stores
			// never touch s.xml.
			File.WriteAllText(Path.Combine(_Folder, AddinSetup.FileName), "<TradosStudio><LanguagePair source='en-US' target='de-DE'><Update user='PassoloUser'/>"
				+ "<TM name='A' path='" + Path.Combine(_Folder, "a.xml") + "'/><TM type='Server' server='Local' name='S' path='s.xml' penalty='5' update='false'/>" + moreTMs + "</LanguagePair></TradosStudio>");
			// DnTradosStudio.dll is found where the assembly of AddInComponent lies.
			_AppTools.SetProperty(ATProperties.INIT_ADDINSPATH, Path.GetDirectoryName(typeof(AddInComponent).Assembly.Location));
			_AppTools.SetProperty(ATProperties.INIT_USERNAME, "Anna");
			_AppTools.SetProperty(ATProperties.INIT_ADDINDATAPATH, _Folder);
			// uint.MaxValue selects the collector, which needs only the application tools to
			// enumerate the add-ins.
			Module1.PAIFN_SwitchAddIn(uint.MaxValue);
			Module1.PAIFN_Initialize(null, (IPAIApplicationTools*)(void*)_AppTools.GetPtr(), null);
			PAISTRUCT_ADDININFO info = new PAISTRUCT_ADDININFO();
			// PAIFN_EnumAddIns returns non-zero past the last add-in.
			for(int n = 0; Module1.PAIFN_EnumAddIns(n, &info) == 0; n++)
			{
				// As read here, the info struct starts with the add-in's index as an int, followed
				// by its path from byte 4.
				if(new string((char*)((byte*)&info + 4)).EndsWith("DnTradosStudio.dll"))
					Module1.PAIFN_SwitchAddIn((uint)*(int*)&info);
			}
			_Result = Module1.PAIFN_Initialize((PAISTRUCT_INIT*)(void*)_Init.GetPtr(), (IPAIApplicationTools*)(void*)_AppTools.GetPtr(), (IPAIAddIn*)(void*)new CPAIAddIn().GetPtr());
		}

		/// <summary>PAIFN_Translate (a pre-translation where asked) or PAIFN_GetConcordances; the matches that came back.</summary>
		private string[] Request(string text, string kind = "fuzzy", int target = DeDE, int capacity = 0)
		{
			// With the default Capacity of 0, the pre-translation in PreTranslation_StopsWhenFull
			// gets all three matches.
			CPAITranslations trans = new CPAITranslations { SourceLanguage = EnUS, TargetLanguage = target, IsPretranslation = kind == "pretranslate", Capacity = capacity };
			fixed(char* str = text)
			{
				IPAITranslations* ptr = (IPAITranslations*)(void*)trans.GetPtr();
				// Translate asks for at least 70 and at most 5 matches, concordances for at least
				// 50 and at most 5. A non-zero return fails the test.
				Assert.Equal(0, kind == "concordance" ? Module1.PAIFN_GetConcordances(str, 50, 5, ptr) : Module1.PAIFN_Translate(str, 70, 5, ptr));
			}
			return trans.Matches.Select(m => m.ToString()).ToArray();
		}

		private int Store(string source, string target)
		{
			fixed(char* src = source, trn = target)
				return Module1.PAIFN_StoreTranslation(src, trn, EnUS, DeDE, 0);
		}

		[Fact]
		public void Initialize_LoadsTheLanguagePairsOfTheDataFolder()
		{
			Initialize();

			Assert.Equal(0, _Result);
			Assert.Equal("Trados Studio", _Init.Name);
			// The origin is the text between the parentheses. Distinct shows both TMs answered.
			Assert.Equal("Trados Studio: A|Trados Studio: S", string.Join("|", Request("Open the file").Select(m => m.Split('(')[1].TrimEnd(')')).Distinct()));
		}

		[Fact]
		public void PreTranslation_StopsWhenFull()
		{
			Initialize();
			Module1.PAIFN_AbortFunction(0);

			// Capacity 1 keeps only A's exact match. Without a capacity, all three matches come.
			Assert.Equal("100% Open the file -> Datei öffnen (Trados Studio: A)", string.Join("|", Request("Open the file", "pretranslate", DeDE, 1)));
			Assert.Equal(3, Request("Open the file", "pretranslate").Length);
		}

		[Fact]
		public void Translate_SendsFuzzyMatchesToTheRequest()
		{
			Initialize();

			// S's exact match shows as 95 because of the penalty of 5. It comes after A's matches,
			// not by rate.
			Assert.Equal(new[] { "100% Open the file -> Datei öffnen (Trados Studio: A)", "92% Open the files -> Dateien öffnen (Trados Studio: A)", "95% Open the file -> Die Datei öffnen (Trados Studio: S)" }, Request("Open the file"));
		}

		[Fact]
		public void GetConcordances_SendsUnitsHoldingTheWords()
		{
			Initialize();

			// "Open the files" holds both words and scores 100. "Open the file" lacks "files" and
			// scores 50.
			Assert.Equal(new[] { "100% Open the files -> Dateien öffnen (Trados Studio: A)", "50% Open the file -> Datei öffnen (Trados Studio: A)" }, Request("files open", "concordance"));
		}

		[Fact]
		public void StoreTranslation_StoredUnitIsFoundAgain()
		{
			Initialize();

			Assert.Equal(0, Store("Print the file", "Datei drucken"));

			Assert.Equal("100% Print the file -> Datei drucken (Trados Studio: A)", Request("Print the file")[0]);
			// The stored unit is written with "Anna", since the Update user is PassoloUser.
			Assert.Equal("Anna", (string)XDocument.Load(Path.Combine(_Folder, "a.xml")).Root.Elements("tu").Last().Attribute("changed"));
			// s.xml keeps its single unit because S has update='false'.
			Assert.Equal(1, XDocument.Load(Path.Combine(_Folder, "server/s.xml")).Root.Elements("tu").Count());
		}

		[Fact]
		public void TMError_IsWrittenToPassolosLogAndTheAddinLog()
		{
			// gone.xml is never written, so TM "Gone" cannot be opened.
			Initialize("<TM name='Gone' path='" + Path.Combine(_Folder, "gone.xml") + "'/>");

			// A and S still answer with their three matches.
			Assert.Equal(3, Request("Open the file").Length);

			// Passolo's log gets exactly one entry, with the "error: " prefix.
			Assert.StartsWith("error: Trados Studio TM \"Gone\" cannot be opened: ", _AppTools.Log.Single().ToString());
			Assert.Contains("TradosStudioTM.OpenTradosStudioTM: FileNotFoundException", File.ReadAllText(Path.Combine(_Folder, AddinLogger.FileName)));
		}

		[Fact]
		public void JobThatThrows_IsFailedAndLoggedToTheAddinLog()
		{
			Initialize();

			// No pair serves Unknown, so the job fails with no matches. The exception goes only to
			// the add-in log, not to Passolo's.
			Assert.Empty(Request("Open the file", "pretranslate", Unknown));

			Assert.Contains(" Pre-translation: Exception: ", File.ReadAllText(Path.Combine(_Folder, AddinLogger.FileName)));
			Assert.Empty(_AppTools.Log);
		}
	}
}
