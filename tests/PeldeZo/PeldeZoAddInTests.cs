using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Pass.AddIn.Framework.Native;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Pass.AddIn.Core;
using PeldeZo.Components;
using Xunit;

namespace Tests.PeldeZo
{
    /// <summary>
    /// The PeldeZo add-in as Passolo reaches it through the framework's PAIFN_* functions.
    /// </summary>
    public unsafe class PeldeZoAddInTests
    {
        internal const string Json = @"{
  // Greeting
  ""title"": ""Hello"",
  ""url"": ""http://x/*y*/"",
  ""menu"": {
    /* File menu */
    ""open"": ""Open"",
    ""items"": [""New"", ""Save""]
  }
}";

        internal const string Arb = @"{
  ""@@locale"": ""en"",
  // Title
  ""title"": ""My \""App\"""",
  ""@title"": { ""description"": ""App title"", ""type"": ""text"" },
  ""count"": ""{\""one\"": \""1 item\"", \""few\"": \""some\"", \""other\"": \""{n} items\""}""
}";

        [Fact]
        public void InitializeRegistersTheAddInAndCollectsTheHostLanguages()
        {
            PeldeZoHost.Switch();

            Assert.Equal("JSON Parser", PeldeZoHost.Init.Ident);
            Assert.Equal("PeldeZo.dll", PeldeZoHost.Init.ReferFile);
            Assert.Equal("JSON Parser", PeldeZoHost.Init.Name);
            Assert.Equal("de-DE", AddInComponent.AllLanguageLocales[1031]);
            Assert.Equal("ru-RU", AddInComponent.AllLanguageLocales[1049]);
        }

        [Fact]
        public void ParseJsonGivesAResourcePerObjectPathAndTokensWithCommentAndPosition()
        {
            var file = PeldeZoHost.NewFile(".json", Json);

            Assert.Equal(0, PeldeZoHost.ParseFile(file, enmParsingTypes.ptTOKENIZE));

            // One resource per object path, ending in "strings". The root object gives just
            // "strings".
            Assert.Equal(new[] { "strings", "menu\\strings", "menu\\items\\strings" }, file.Resources.Select(r => r.Name));
            // The format is name=text, then #comment, then @line:column+length, with line and
            // column counted from 0. Array items are numbered from 1.
            Assert.Equal(new[] { "title=Hello #Greeting @2:12+5", "url=http://x/*y*/ @3:10+13", "open=Open #File menu @6:13+4", "items.1=New @7:15+3", "items.2=Save @7:22+4" }, PeldeZoHost.Tokens(file));
        }

        [Fact]
        public void GenerateJsonWritesTheTranslations()
        {
            var file = PeldeZoHost.NewFile(".json", Json);
            file.Translations["title"] = "Hallo";
            // This key is the source text "Open", not the token name "open".
            file.Translations["Open"] = "Öffnen";
            file.Translations["items.2"] = "Speichern";

            var target = PeldeZoHost.Generate(file);

            // Compared after parsing again, so whitespace and the dropped comments don't count.
            Assert.Equal(@"{""title"":""Hallo"",""url"":""http://x/*y*/"",""menu"":{""open"":""Öffnen"",""items"":[""New"",""Speichern""]}}", JObject.Parse(target).ToString(Formatting.None));
        }

        [Theory]
        [InlineData(0, @"{""greeting"":""Hallo"",""_greeting.comment"":""Shown on start"",""Button.Text"":""Anmelden""}")]
        [InlineData(1, @"{""greeting"":""Hallo"",""Button.Text"":""Anmelden""}")]
        public void ResjsonParsesWithCommentsAndGeneratesWithOrWithoutMetadata(int doNotWriteMetadata, string expected)
        {
            // "_greeting.comment" becomes the comment of greeting and not a token of its own.
            var file = PeldeZoHost.NewFile(".resjson", "{\n  // Main page\n  \"greeting\": \"Hello\",\n  \"_greeting.comment\": \"Shown on start\",\n  \"Button.Text\": \"Sign \\\"in\\\"\"\n}");
            file.FileOptions.SetProperty("DoNotWriteMetadataToTarget", doNotWriteMetadata);
            file.Translations["greeting"] = "Hallo";
            file.Translations["Button.Text"] = "Anmelden";

            var target = PeldeZoHost.Generate(file);

            Assert.Equal("Resjson.Document", file.Resources.Single().Type);
            // Button.Text is unescaped to 9 chars, but its length is 11, the escaped form in the
            // file.
            Assert.Equal(new[] { "greeting=Hello #Shown on start @2:15+5", "Button.Text=Sign \"in\" @4:18+11" }, PeldeZoHost.Tokens(file));
            Assert.Equal(expected, JObject.Parse(target).ToString(Formatting.None));
            // The log note appears only when the metadata is left out.
            Assert.Equal(doNotWriteMetadata == 1, PeldeZoHost.Log().Contains("info: The RESJSON metadata was not written to the target file."));
        }

        [Fact]
        public void ParseArbChecksPluralFormsAgainstTheSourceLanguage()
        {
            var file = PeldeZoHost.NewFile(".arb", Arb, 1033);

            Assert.Equal(0, PeldeZoHost.ParseFile(file, enmParsingTypes.ptTOKENIZE));

            var tokens = file.Resources.Single().Tokens;
            Assert.Equal(new[] { "@@locale=en", "title=My \"App\" #App title @3:12+10" }, PeldeZoHost.Tokens(file).Take(2));
            Assert.Equal("text", tokens[1].CustomProperties["type"]);
            // Every CLDR plural category gets a token, and those missing from the source are
            // empty.
            Assert.Equal(new[] { "count.zero=", "count.one=1 item", "count.two=", "count.few=", "count.many=", "count.other={n} items" },
                tokens.Skip(2).Select(t => t.Properties[enmTokenProperties.Name] + "=" + t.Properties[enmTokenProperties.Text]));
            Assert.Equal("App title", tokens[1].Properties[enmTokenProperties.Description]);
            // "few" is kept even though the source language lacks it; only a warning is logged.
            Assert.Contains("warning: The plural form 'few' of 'count' is not supported by the source language.", PeldeZoHost.Log());
        }

        [Fact]
        public void GenerateArbKeepsTheFormattingAndSetsLocaleAndTargetPluralForms()
        {
            var file = PeldeZoHost.NewFile(".arb", Arb, 1033, 1049);
            file.Translations["title"] = "Моё";
            file.Translations["count.one"] = "1 штука";
            file.Translations["count.few"] = "{n} штуки";
            file.Translations["count.many"] = "{n} штук";
            file.Translations["count.other"] = "{n} штуки";

            var target = PeldeZoHost.Generate(file);

            // The layout and comment are kept. The locale uses an underscore, and the plural value
            // is rewritten with single quotes, leaving out zero and two.
            Assert.Equal(@"{
  ""@@locale"": ""ru_RU"",
  // Title
  ""title"": ""Моё"",
  ""@title"": { ""description"": ""App title"", ""type"": ""text"" },
  ""count"": ""{'one': '1 штука','few': '{n} штуки','many': '{n} штук','other': '{n} штуки'}""
}
", target);

            // Text around the object, here a comment and a Register( call, is kept verbatim.
            var registered = PeldeZoHost.NewFile(".arb", "// generated\nRegister(\n{\n  \"title\": \"Hello\"\n}\n);\n", 1033, 1031);
            registered.Translations["title"] = "Hallo";
            Assert.Equal("// generated\nRegister(\n{\n  \"title\": \"Hallo\"\n}\n);\n", PeldeZoHost.Generate(registered));
        }

        [Theory]
        [InlineData(".json", "  ", "error: The file '{0}' is empty or contains only whitespace characters.")]
        [InlineData(".json", "{ \"a\": ", "error: The file '{0}' is not a valid JSON file.")]
        [InlineData(".json", "{ }", "warning: The file '{0}' contains no JSON strings.")]
        [InlineData(".resjson", "[1", "error: The file '{0}' is not a valid RESJSON file.")]
        [InlineData(".resjson", "{ \"_a.comment\": \"x\" }", "warning: The file '{0}' contains no RESJSON strings.")]
        [InlineData(".arb", "", "error: The file '{0}' is empty or contains only whitespace characters.")]
        [InlineData(".arb", "{ \"a\" }", "error: The file '{0}' is not a valid ARB file.")]
        [InlineData(".arb", "{}", "warning: The file '{0}' contains no ARB strings.")]
        public void StructureCheckPassesButParsingRefusesEmptyOrInvalidFiles(string extension, string text, string message)
        {
            var check = PeldeZoHost.NewFile(extension, text);
            // RunFileCheck accepts even empty or broken input and gives one resource named "doc";
            // only tokenizing refuses it.
            Assert.Equal(0, PeldeZoHost.ParseFile(check, enmParsingTypes.RunFileCheck));
            Assert.Equal("doc", check.Resources.Single().Name);

            var file = PeldeZoHost.NewFile(extension, text);
            var hr = PeldeZoHost.ParseFile(file, enmParsingTypes.ptTOKENIZE);

            // Every refusal returns the same code, and only the log tells the cases apart.
            Assert.Equal(unchecked((int)0x80040136), hr);
            Assert.Contains(string.Format(message, file.SourcePath), PeldeZoHost.Log());
            var buffer = stackalloc char[256];
            Assert.Equal(0, Module1.PAIFN_GetErrorText(hr, buffer, 256));
            Assert.Equal("The file did not pass the structure check; parsing was aborted.", new string(buffer));
        }

        [Fact]
        public void SetupDialogSavesDiscardCommentsToTheProject()
        {
            PeldeZoHost.Switch();
            // The answer is set before the call that shows the dialog.
            PeldeZoHost.AnswerDialog(true);

            Assert.Equal(0, Module1.PAIFN_Setup());

            Assert.Equal(1, PeldeZoHost.Project.GetProperty("PeldeZo.DiscardComments"));
            // Reset, because the project is shared with other tests.
            PeldeZoHost.Project.SetProperty("PeldeZo.DiscardComments", 0);
        }

        [Fact]
        public void SourceFileOptionsDialogWritesTheOptionToTheFileOptions()
        {
            var options = PeldeZoHost.NewFile(".arb", Arb).FileOptions;
            var handle = options.GetPtr();
            PeldeZoHost.Switch();
            PeldeZoHost.AnswerDialog(true);

            Assert.Equal(0, Module1.PAIFN_EditCustomFileOptions((IPAIFileOptions**)&handle, 1, 1));

            Assert.Equal(1, options.GetProperty("DoNotWriteMetadataToTarget"));
        }

        [Fact]
        public void SourceViewShowsACopyOfTheFileWithTheTokenPositions()
        {
            var file = PeldeZoHost.NewFile(".arb", Arb);
            PeldeZoHost.ParseFile(file, enmParsingTypes.ptTOKENIZE);
            var resource = file.Resources.Single();
            var title = resource.Tokens[1];

            var display = new CPAIResourceDisplay();
            Assert.Equal(0, Module1.PAIFN_GetResourceDisplays((IPAIResource*)resource.GetPtr(), 0, (PAISTRUCT_RESOURCEDISPLAY*)display.GetPtr()));
            Assert.Equal("Source", display.Name);
            var info = IntPtr.Zero;
            Assert.Equal(0, Module1.PAIFN_GetStandardResourceInfo((IPAIResource*)resource.GetPtr(), (uint)display.ID, (IPAIStandardResourceInfo**)&info));
            var path = stackalloc char[256];
            int temporary = 0, line = 0, column = 0, length = 0;
            Assert.Equal(0, Module1.StandardResourceInfo_GetData((CInternalStandardResourceInfo*)info, path, &temporary));
            Assert.Equal(0, Module1.StandardResourceInfo_GetTokenTextPosition((CInternalStandardResourceInfo*)info, (IPAIToken*)title.GetPtr(), &line, &column, &length));

            // The source view works on a temporary copy, which is deleted after use.
            Assert.Equal(1, temporary);
            // The position indexes the raw file text, so the quotes are still escaped.
            Assert.Equal("My \\\"App\\\"", File.ReadAllLines(new string(path))[line].Substring(column, length));
            File.Delete(new string(path));

            var defs = new CPAIPropertyDefinitions();
            // 24 bytes hold one VARIANT in a 64-bit process.
            var names = Marshal.AllocHGlobal(24);
            Marshal.GetNativeVariantForObject(new object[] { "type", "Line" }, names);
            Assert.Equal(0, Module1.PAIFN_GetPropertyDefinitions((tagVARIANT*)names, (IPAIPropertyDefinitions*)defs.GetPtr()));
            Marshal.FreeHGlobal(names);
            // The flags differ per name: "type" gets 1 and "Line" gets 2.
            Assert.Equal(new[] { "type 1", "Line 2" }, defs.Definitions.Values.Select(d => d.Prompt + " " + d.Flags));
        }

        [Fact]
        public void IconsParserDataAndTargetPathRules()
        {
            PeldeZoHost.Switch();
            var data = new CPAICustomParserData();
            Assert.Equal(0, Module1.PAIFN_GetCustomParserData((PAISTRUCT_CUSTOMPARSERDATA*)data.GetPtr()));
            Assert.Equal("json;resjson;arb", data.FileExt);

            var rules = Enumerable.Range(0, 4).Select(i =>
            {
                // All three ref strings start as the same empty BSTR.
                char* name = (char*)Marshal.StringToBSTR(string.Empty), desc = name, path = name;
                return Module1.PAIFN_GetTargetPathRule(i, &name, &desc, &path) == 0 ? new string(path) : null;
            });
            // Three rules, one per extension. Index 3 fails and maps to null.
            Assert.Equal(new[] { "<SrcDir>\\|\\<LangRgnCode>|\\<SrcTitle>.json", "<SrcDir>\\|\\<LangRgnCode>|\\<SrcTitle>.resjson", "<SrcDir>\\|\\<LangRgnCode>|\\<SrcTitle>.arb", null }, rules);

            var icon = IntPtr.Zero;
            fixed (char* id = "ArbIcon")
            {
                Assert.Equal(0, Module1.PAIFN_GetIconHandle(id, 1, (HICON__**)&icon));
            }
            Assert.NotEqual(IntPtr.Zero, icon);

            var arb = PeldeZoHost.NewFile(".arb", Arb);
            var json = PeldeZoHost.NewFile(".json", Json);
            PeldeZoHost.ParseFile(arb, enmParsingTypes.ptTOKENIZE);
            PeldeZoHost.ParseFile(json, enmParsingTypes.ptTOKENIZE);
            // ARB and JSON files end up with different target path rules.
            Assert.Equal(enmPathBuilderReset.OnlyFileExtension, arb.TargetPathRule);
            Assert.Equal(enmPathRule.TargetDefault, json.TargetPathRule);
        }
    }
}
