/*
 * Registers the add-in with the host and keeps the host objects it receives in static properties.
 * Later code reads them from there instead of receiving them: Tools uses them for logging, and
 * FileParser uses them to build project settings. Initialize therefore has to run before any of
 * that code. The class also collects the project's language ids with their ISO locale codes, hands
 * out resized icons by id, maps the file-check error code to a readable message, and shows the
 * setup dialog.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PeldeZo.Resources;
using PeldeZo.Setup;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;

namespace PeldeZo.Components
{
    public class AddInComponent : AddIn
    {
        /// <summary>
        /// Gets the current instance of add-in.
        /// </summary>
        internal static CPAIAddIn Addin { get; private set; }

        /// <summary>
        /// Gets the current instance of application's tools.
        /// </summary>
        internal static CPAIApplicationTools AppTools { get; private set; }

        /// <summary>
        /// Gets a collection of all language ids and ISO codes.
        /// </summary>
        internal static Dictionary<int, string> AllLanguageLocales { get; private set; }

        /// <summary>
        /// Gets all used languages in project.
        /// </summary>
        /// <param name="apptools">The a tools.</param>
        /// <returns>A collection of used languages in project.</returns>
        private static Dictionary<int, string> GetAllLanguageLocales(CPAIApplicationTools apptools)
        {
            // inx is the enumeration position and lng receives each language id through the ref
            // argument. The loop stops as soon as EnumLanguages returns false, so a project
            // without languages yields a dictionary with no entries. A repeated id would make
            // Dictionary.Add throw.
            int inx = 0;
            int lng = -1;
            var locales = new Dictionary<int, string>();
            while (apptools.EnumLanguages(inx, ref lng))
            {
                locales.Add(lng, apptools.GetLangCode(lng, LanguageCodeTypes.ltLocaleISO));
                inx++;
            }
            return locales;
        }

        public override int Initialize(CPAIInit init, CPAIApplicationTools apptools, CPAIAddIn addin)
        {
            init.Ident = "JSON Parser";
            init.ReferFile = "PeldeZo.dll";
            init.Type = AddinType.atComponent;
            init.Name = Strings.strAddInName;
            init.InfoText = Strings.strAddInInfo;
            init.Style = enmPAIStyle.ipsDefault;

            Addin = addin;
            AppTools = apptools;
            AllLanguageLocales = GetAllLanguageLocales(apptools);

            return 0;
        }

        public override IntPtr GetIconHandle(string id, bool bLarge)
        {
            System.Drawing.Icon icon = null;

            switch (id)
            {
                case "JsonIcon":
                    icon = Resources.Icons.JsonIcon;
                    break;
                case "ArbIcon":
                    icon = Resources.Icons.ArbIcon;
                    break;
            }

            // Any id other than the two known names leaves icon null and returns a zero handle.
            if (icon == null)
            {
                return IntPtr.Zero;
            }

            // The stored icon is copied at 32x32 for large requests and 16x16 otherwise.
            var size = bLarge ? new Size(32, 32) : new Size(16, 16);
            icon = new Icon(icon, size);
            return icon.Handle;
        }

        public override int GetErrorText(long err, ref string text)
        {
            // Only the low 32 bits of err are compared with the uint constant; every other code
            // goes to the base implementation.
            if ((uint)err == Constants.FileCheckFailed)
            {
                text = Strings.errParsingAborted;
                return 0;
            }
            return base.GetErrorText(err, ref text);
        }

        public override int Setup()
        {
            using (var setupDialog = new SetupForm(AppTools, Addin))
            {
                // Settings are saved only when the dialog closes with OK; any other result
                // discards the changes, and the method returns 0 either way.
                if (setupDialog.ShowDialog() == DialogResult.OK)
                {
                    setupDialog.SaveProjectSettings();
                }
            }

            return 0;
        }
    }
}
