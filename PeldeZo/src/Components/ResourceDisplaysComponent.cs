/*
 * Offers the host a single "Source" view for every resource. For any display id it returns a
 * TextDisplayInfo tied to that resource and the add-in handle, which supplies the file and token
 * positions for the view.
 */
using System.Collections.Generic;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;

namespace PeldeZo.Components
{
    public class ResourceDisplaysComponent : ResourceDisplays
    {
        public override uint GetResourceDisplays(CPAIResource resource, ref List<CPAIResourceDisplay> displays)
        {
            var textBufferDisplay = new CPAIResourceDisplay
            {
                Name = "Source",
                Ident = "Source",
                ID = 1,
                Type = ResourceDisplayType.rdtStandard,
                Flags = ResourceDisplayFlags.rdf2DView | ResourceDisplayFlags.rdfHyperLink
            };

            displays.Add(textBufferDisplay);

            return 0;
        }

        public override IPAINetStandardResourceInfo GetStandardResourceInfo(CPAIResource resource, int displayId)
        {
            // displayId is not consulted, since display 1 is the only one registered.
            return new TextDisplayInfo(resource, ((Pass.AddIn.Framework.AddInComponent)AddInInstance).PAIAddIn);
        }
    }
}
