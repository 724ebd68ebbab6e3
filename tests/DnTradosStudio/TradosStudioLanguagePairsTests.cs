using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Xml.Linq;
using DnTradosStudio;
using DnTradosStudio.Contracts;
using DnTradosStudio.Data;
using DnTradosStudio.Setup;
using DnTradosStudio.TMInternals;
using PExceptionLogger;
using Xunit;

namespace Tests.DnTradosStudio
{
	/// <summary>
	/// The test object is the ITranslationsCallback given to TradosStudioLanguagePairs, so whatever
	/// it logs or sends lands in _Log and _Matches, where the asserts read it.
	/// </summary>
	public class TradosStudioLanguagePairsTests : IDisposable, ITranslationsCallback
	{
		/// <summary>
		/// These are the Windows LCIDs for the cultures that the TM files and settings write as
		/// en-US, de-DE and fr-FR.
		/// </summary>
		private const int EnUS = 0x0409, DeDE = 0x0407, FrFR = 0x040C;
		/// <summary>
		/// Each test gets its own folder, so TMs, settings and the add-in log never carry over
		/// between tests. Dispose removes it.
		/// </summary>
		private readonly string _Folder = Path.Combine(Path.GetTempPath(), "dnts-" + Guid.NewGuid().ToString("N"));
		private readonly List<string> _Log = new List<string>();
		private readonly List<string> _Matches = new List<string>();

		public TradosStudioLanguagePairsTests()
		{
			// The "server" subfolder is the uri of the server "Local", so a server TM with path
			// 'shared.xml' is the file server/shared.xml.
			Directory.CreateDirectory(Path.Combine(_Folder, "server"));
			// This is a static setting, so every test points it at its own folder before anything
			// is loaded.
			AddInComponent.AddinDataPath = _Folder;
			// PassoloUser updates write this name, as the second StoreTranslation case expects.
			AddInComponent.AppUserName = "Anna";
		}

		public void Dispose()
		{
			Directory.Delete(_Folder, true);
		}

		public void WriteLog(string message, PEMsgLogType type)
		{
			_Log.Add(message);
		}

		public void SendTranslation(int cookie, string target, string source, int matchRate, string origin)
		{
			// The format "rate target (origin)" is what the expected strings of the tests compare
			// with.
			_Matches.Add(matchRate + " " + target + " (" + origin + ")");
		}

		private string DataFile(string name)
		{
			return Path.Combine(_Folder, name);
		}

		/// <summary>A TM file en-US to de-DE with units "source=target".</summary>
		private void WriteTM(string file, params string[] units)
		{
			// Every TM written here is en-US to de-DE. Each unit needs exactly one '=', because
			// text after a second '=' is dropped. With no units the file has no tu elements.
			new XElement("tm", new XAttribute("source", "en-US"), new XAttribute("target", "de-DE"),
				units.Select(u => new XElement("tu", new XElement("source", u.Split('=')[0]), new XElement("target", u.Split('=')[1])))).Save(file);
		}

		private TradosStudioLanguagePairs Load(string pairs)
		{
			// "Gone" points at a folder that is never created, so a server TM on it cannot be
			// reached.
			File.WriteAllText(DataFile(SDLServerInfoList.FileName), "<Servers><Server name='Local' uri='" + DataFile("server") + "'/><Server name='Gone' uri='" + DataFile("gone") + "'/></Servers>");
			File.WriteAllText(DataFile(AddinSetup.FileName), "<TradosStudio>" + pairs + "</TradosStudio>");
			TradosStudioLanguagePairs languagePairs = new TradosStudioLanguagePairs(this);
			// AddinSetup.Load reads from _Folder, so both files above must be written before it.
			languagePairs.InitializeLanguagePairs(AddinSetup.Load(_Folder));
			return languagePairs;
		}

		private static TranslationReqData Request(string text, int minMatch, int maxCount, int target = DeDE)
		{
			return new TranslationReqData { SourceString = text, MinimumMatch = minMatch, MaximumCount = maxCount, SourceLanguage = EnUS, TargetLanguage = target, Cookie = 7 };
		}

		private static void Store(TradosStudioLanguagePairs pairs, string source, string target, int targetLanguage = DeDE)
		{
			pairs.StoreTranslation(new TranslationStoreData { SourceString = source, TargetString = target, SourceLanguage = EnUS, TargetLanguage = targetLanguage });
		}

		private static string[] Units(string file)
		{
			// A unit without a "changed" attribute gives nothing after "by ", as the inactive-pair
			// test expects.
			return XDocument.Load(file).Root.Elements("tu").Select(tu => tu.Element("source").Value + "=" + tu.Element("target").Value + " by " + (string)tu.Attribute("changed") + string.Concat(tu.Elements("field").Select(f => " " + (string)f.Attribute("name") + ":" + f.Value))).ToArray();
		}

		[Theory]
		[InlineData("Default", "SDL Passolo")]
		[InlineData("PassoloUser", "Anna")]
		[InlineData("WindowsUser", null)]
		public void StoreTranslation_AddsOrOverwritesUnitWithUpdateUser(string userType, string user)
		{
			// The Windows user's name is only known at run time, so InlineData passes null for it.
			user = user ?? WindowsIdentity.GetCurrent().Name;
			WriteTM(DataFile("file.xml"));
			WriteTM(DataFile("server/shared.xml"));
			// none.xml is never written. With update='false', storing must leave it alone, and the
			// empty log at the end checks that.
			TradosStudioLanguagePairs pairs = Load("<LanguagePair source='en-US' target='de-DE'><Update user='" + userType + "' tm='" + DataFile("file.xml") + "'><Field name='Project' value='Demo'/></Update>"
				+ "<TM name='File' path='" + DataFile("file.xml") + "'/><TM id='s' type='Server' server='Local' name='Shared' path='shared.xml'/><TM path='" + DataFile("none.xml") + "' update='false'/></LanguagePair>");

			Store(pairs, "Open the file", "Datei offnen");
			// The same source again overwrites the unit instead of adding a second one, so only
			// the corrected target remains.
			Store(pairs, "Open the file", "Datei öffnen");
			Store(pairs, "Close", "Schließen");

			// The Update element names file.xml, so only that TM gets the Project field. Both TMs
			// record the update user.
			Assert.Equal(new[] { "Open the file=Datei öffnen by " + user + " Project:Demo", "Close=Schließen by " + user + " Project:Demo" }, Units(DataFile("file.xml")));
			Assert.Equal(new[] { "Open the file=Datei öffnen by " + user, "Close=Schließen by " + user }, Units(DataFile("server/shared.xml")));
			Assert.Empty(_Log);
		}

		[Theory]
		[InlineData(0, false, true, 70, 5, "100 Datei öffnen (Trados Studio: A)|92 Dateien öffnen (Trados Studio: A)|100 Die Datei öffnen (Trados Studio: B)")]
		[InlineData(0, true, true, 70, 1, "100 Datei öffnen (Trados Studio: A)")]
		[InlineData(10, true, true, 50, 5, "90 Datei öffnen (Trados Studio: A)|82 Dateien öffnen (Trados Studio: A)")]
		[InlineData(0, false, false, 50, 5, "100 Datei öffnen (Trados Studio: A)|100 Die Datei öffnen (Trados Studio: B)")]
		public void Translate_SendsFuzzyMatchesBestFirst(int penalty, bool firstTMOnly, bool fuzzy, int minMatch, int maxCount, string expected)
		{
			// The exact match comes last in the file, so the expected order shows matches are
			// sorted rather than read in file order.
			WriteTM(DataFile("a.xml"), "Close the window=Fenster schließen", "Open the files=Dateien öffnen", "Open the file=Datei öffnen");
			WriteTM(DataFile("b.xml"), "Open the file=Die Datei öffnen");
			TradosStudioLanguagePairs pairs = Load("<LanguagePair source='en' target='de'><Search fuzzy='" + fuzzy.ToString().ToLower() + "' firstTMOnly='" + firstTMOnly.ToString().ToLower() + "'/>"
				+ "<TM name='A' penalty='" + penalty + "' path='" + DataFile("a.xml") + "'/><TM name='B' path='" + DataFile("b.xml") + "'/></LanguagePair>");

			// Row 1 sends A's 100 and 92, then B's 100. Row 2 is cut to one match. In row 3,
			// penalty 10 turns 100 and 92 into 90 and 82, and B is left out. In row 4, without
			// fuzzy, only exact matches come.
			pairs.Translate(Request("Open the file", minMatch, maxCount));

			Assert.Equal(expected.Split('|'), _Matches);
		}

		[Fact]
		public void GetConcordances_FindsUnitsByWords()
		{
			WriteTM(DataFile("a.xml"), "Close the window=Fenster schließen", "Open the files=Dateien öffnen", "Open the file=Datei öffnen");
			// Both TMs open the same file. Because B has concordance='false', its units are not
			// sent a second time.
			TradosStudioLanguagePairs pairs = Load("<LanguagePair source='en-US' target='de-DE'><TM name='A' path='" + DataFile("a.xml") + "' concordance='true'/><TM name='B' concordance='false' path='" + DataFile("a.xml") + "'/></LanguagePair>");

			// Case is ignored and words match whole. "Open the file" holds both words and scores
			// 100. "Open the files" holds only "open" and scores 50.
			pairs.GetConcordances(Request("open FILE", 50, 5));

			Assert.Equal(new[] { "100 Datei öffnen (Trados Studio: A)", "50 Dateien öffnen (Trados Studio: A)" }, _Matches);
		}

		private class AutoCallback : IAutoTranslationCallback
		{
			public readonly List<string> Sent = new List<string>();
			/// <summary>
			/// Sending stops once Sent reaches this count. Continue always says go on, so only the
			/// return value of SendTranslation stops it.
			/// </summary>
			public int StopAfter;

			public uint SendTranslation(string source, string target, int matchRate, string origin)
			{
				Sent.Add(matchRate + " " + source + "=" + target);
				// A non-zero return asks the caller to send no more.
				return Sent.Count >= StopAfter ? 1u : 0u;
			}

			public bool Continue()
			{
				return true;
			}
		}

		[Theory]
		[InlineData(1, "100 Open the file=Datei öffnen")]
		[InlineData(9, "100 Open the file=Datei öffnen|92 Open the files=Dateien öffnen")]
		public void AutoTranslate_SendsUntilCallbackStops(int stopAfter, string expected)
		{
			WriteTM(DataFile("a.xml"), "Close the window=Fenster schließen", "Open the files=Dateien öffnen", "Open the file=Datei öffnen");
			WriteTM(DataFile("b.xml"), "Open the file=Die Datei öffnen");
			// B has pretranslate='false', so only A's units are offered. The minimum of 80 also
			// drops "Close the window".
			TradosStudioLanguagePairs pairs = Load("<LanguagePair source='en-US' target='de-DE'><TM name='A' path='" + DataFile("a.xml") + "'/><TM name='B' pretranslate='false' path='" + DataFile("b.xml") + "'/></LanguagePair>");
			AutoCallback callback = new AutoCallback { StopAfter = stopAfter };

			// With 1 the callback stops after the exact match. With 9 it never asks to stop, and
			// both of A's matches above 80 arrive.
			pairs.AutoTranslate(Request("Open the file", 80, 5), callback);

			Assert.Equal(expected.Split('|'), callback.Sent);
		}

		[Theory]
		[InlineData("type='File' path='missing.xml'", "Could not find file")]
		[InlineData("type='Server' server='Gone' path='a.xml'", "cannot be reached")]
		public void Translate_TMThatCannotBeOpened_IsLoggedAndShutDown(string broken, string error)
		{
			WriteTM(DataFile("b.xml"), "Open the file=Die Datei öffnen");
			TradosStudioLanguagePairs pairs = Load("<LanguagePair source='en-US' target='de-DE'><TM name='Broken' " + broken + "/><TM name='B' path='" + DataFile("b.xml") + "'/></LanguagePair>");

			// The broken TM is tried on the first request only. It is logged once and shut down,
			// while B still answers both times.
			pairs.Translate(Request("Open the file", 50, 5));
			pairs.Translate(Request("Open the file", 50, 5));

			Assert.Equal(new[] { "100 Die Datei öffnen (Trados Studio: B)", "100 Die Datei öffnen (Trados Studio: B)" }, _Matches);
			Assert.Single(_Log);
			Assert.StartsWith("Trados Studio TM \"Broken\" cannot be opened: ", _Log[0]);
			Assert.Contains(error, _Log[0]);
			// The add-in log also names the method that failed.
			Assert.Contains("TradosStudioTM.OpenTradosStudioTM: ", File.ReadAllText(DataFile(AddinLogger.FileName)));
		}

		[Fact]
		public void StoreTranslation_TMOfOtherDirection_LogsError()
		{
			WriteTM(DataFile("a.xml"));
			// WriteTM makes a.xml en-US to de-DE, but this pair is en-US to fr-FR, so storing is
			// refused.
			TradosStudioLanguagePairs pairs = Load("<LanguagePair source='en-US' target='fr-FR'><TM name='A' path='" + DataFile("a.xml") + "'/></LanguagePair>");

			Store(pairs, "Open", "Ouvrir", FrFR);

			Assert.Equal(new[] { "Trados Studio TM \"A\": the translation was not stored: TargetLanguageIncompatibleWithTM" }, _Log);
			// A refused store leaves the TM without units.
			Assert.Empty(Units(DataFile("a.xml")));
			Assert.Contains("TradosStudioTM.StoreTranslation: Exception: TargetLanguageIncompatibleWithTM", File.ReadAllText(DataFile(AddinLogger.FileName)));
		}

		[Fact]
		public void InactiveLanguagePair_AndUnknownDirection_AreNotServed()
		{
			WriteTM(DataFile("a.xml"), "Open the file=Datei öffnen");
			TradosStudioLanguagePairs pairs = Load("<LanguagePair source='en-US' target='de-DE' active='false'><TM name='A' path='" + DataFile("a.xml") + "'/></LanguagePair>");

			pairs.Translate(Request("Open the file", 50, 5));
			// No pair serves fr-FR, so this request is answered by nothing.
			pairs.Translate(Request("Open the file", 50, 5, FrFR));
			Store(pairs, "Close", "Schließen");

			// An inactive pair is still counted, though it serves neither requests nor stores.
			Assert.Equal(1, pairs.GetLanguagePairCount());
			Assert.Empty(_Matches);
			// The unit is unchanged and "Close" was not added.
			Assert.Equal(new[] { "Open the file=Datei öffnen by " }, Units(DataFile("a.xml")));
		}
	}
}
