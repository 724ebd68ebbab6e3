using System.Linq;
using Newtonsoft.Json.Linq;
using Pass.AddIn.Core;
using Xunit;

namespace Tests.PeldeZo
{
    /// <summary>
    /// The rules the PeldeZo add-in rests on: plural forms, plural keys, positions, metadata and comments.
    /// </summary>
    public class PeldeZoRuleTests
    {
        /// <summary>
        /// The value of "n" is itself JSON text holding the plural forms one and other.
        /// </summary>
        private const string Plural = "{\n  \"n\": \"{\\\"one\\\": \\\"a\\\", \\\"other\\\": \\\"b\\\"}\"\n}";

        [Theory]
        [InlineData(1025, "zero,one,two,few,many,other")]
        public void ArbTargetHasOnlyThePluralFormsOfTheTargetLanguage(int target, string forms)
        {
            var file = PeldeZoHost.NewFile(".arb", Plural, 1033, target);

            // The value of "n" is a string, so it is parsed a second time to get the forms.
            var plural = JObject.Parse((string)JObject.Parse(PeldeZoHost.Generate(file))["n"]);

            Assert.Equal(forms, string.Join(",", plural.Properties().Select(p => p.Name)));
            // Token names are "n." plus the form, and Substring(2) drops the "n.".
            Assert.Equal(forms, string.Join(",", file.Resources.Single().Tokens.Select(t => ((string)t.Properties[enmTokenProperties.Name]).Substring(2))));
        }

        [Theory]
        [InlineData("0", "zero")]
        public void AcceptedPluralKeysAreReadAsTheirPluralForms(string key, string form)
        {
            var file = PeldeZoHost.NewFile(".arb", "{ \"n\": \"{'" + key + "': 'text', 'other': 'x'}\" }", 1025);

            Assert.Equal(0, PeldeZoHost.ParseFile(file, enmParsingTypes.ptTOKENIZE));

            // The trailing space is there because the position part always follows the text.
            Assert.Contains(PeldeZoHost.Tokens(file), t => t.StartsWith("n." + form + "=text "));
            Assert.Contains("info: The plural key '" + key + "' was replaced with '" + form + "'.", PeldeZoHost.Log());
        }

        [Theory]
        [InlineData("say \\\"hi\\\"", 10)]
        [InlineData("one\ntwo", 8)]
        public void TokenPositionsPointAtTheTextInTheFile(string textInFile, int length)
        {
            var file = PeldeZoHost.NewFile(".arb", "{\n  \"k\": \"" + textInFile + "\"\n}");

            Assert.Equal(0, PeldeZoHost.ParseFile(file, enmParsingTypes.ptTOKENIZE));

            // Line and column count from 0, so the text starts after the 8 characters of `  "k":
            // "`. A length of 10 counts the backslashes as they are written in the file.
            Assert.EndsWith(" @1:8+" + length, PeldeZoHost.Tokens(file).Single());
        }

        [Theory]
        [InlineData(0, 1, true, false)]
        [InlineData(1, 0, false, false)]
        public void ArbTargetKeepsOrDropsMetadataAndComments(int doNotWriteMetadata, int discardComments, bool hasMetadata, bool hasComment)
        {
            var file = PeldeZoHost.NewFile(".arb", PeldeZoAddInTests.Arb);
            file.FileOptions.SetProperty("DoNotWriteMetadataToTarget", doNotWriteMetadata);
            PeldeZoHost.Project.SetProperty("PeldeZo.DiscardComments", discardComments);

            var target = PeldeZoHost.Generate(file);
            // A project setting outlives the test, so it is reset here; the reset is skipped if
            // Generate throws.
            PeldeZoHost.Project.SetProperty("PeldeZo.DiscardComments", 0);

            Assert.Equal(hasMetadata, target.Contains("\"@title\""));
            Assert.Equal(hasComment, target.Contains("// Title"));
            // Dropped metadata or comments must not leave an indented blank line.
            Assert.DoesNotContain("\n  \n", target);
            Assert.Equal("My \"App\"", (string)JObject.Parse(target)["title"]);
        }
    }
}
