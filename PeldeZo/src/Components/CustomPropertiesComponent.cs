using Pass.AddIn.Core;
using Pass.AddIn.Framework;

namespace PeldeZo.Components
{
    public class CustomPropertiesComponent : CustomProperties
    {
        /// <summary>
        /// Each definition is written at the same index as its name in names. Empty names are
        /// skipped and leave their slot unset.
        /// </summary>
        public override int GetPropertyDefinitions(object[] names, CPAIPropertyDefinitions propdefs)
        {
            for (var i = 0; i < names.Length; i++)
            {
                // ToString runs before the empty check, so a null element in names throws.
                var propertyName = names[i].ToString();
                if (string.IsNullOrEmpty(propertyName)) continue;

                switch (propertyName)
                {
                    case "Line":
                    case "Column":
                    case "Length":
                        HideCustomProperty(propdefs, i, propertyName);
                        break;
                    default:
                        ReadOnlyCustomProperty(propdefs, i, propertyName);
                        break;
                }
            }
            return 0;
        }

        /// <summary>
        /// Hides the custom property.
        /// </summary>
        /// <param name="propdefs">The propdefs.</param>
        /// <param name="inx">The array location of property.</param>
        /// <param name="propertyName">Name of the property.</param>
        private static void HideCustomProperty(CPAIPropertyDefinitions propdefs, int inx, string propertyName)
        {
            propdefs.SetPrompt(inx, propertyName);
            // Hidden or not, every property is defined as a number.
            propdefs.SetType(inx, PropertyTypeDefinitions.ptNUMBER);
            propdefs.SetFlags(inx, 2);
        }

        /// <summary>
        /// Sets the custom property as read-only.
        /// </summary>
        /// <param name="propdefs">The propdefs.</param>
        /// <param name="inx">The array location of property.</param>
        /// <param name="propertyName">Name of the property.</param>
        private static void ReadOnlyCustomProperty(CPAIPropertyDefinitions propdefs, int inx, string propertyName)
        {
            propdefs.SetPrompt(inx, propertyName);
            propdefs.SetType(inx, PropertyTypeDefinitions.ptNUMBER);
            propdefs.SetFlags(inx, 1);
        }
    }
}
