/*
 * Logging shortcuts that send a message to the host log with error, info or warning severity. They
 * go through AddInComponent.AppTools, which is set only once AddInComponent.Initialize has run.
 */
using PeldeZo.Components;
using Pass.AddIn.Core;

namespace PeldeZo
{
    internal static class Tools
    {
        public static void WriteErrorLog(string errorMessage)
        {
            AddInComponent.AppTools.WriteLog(errorMessage, ATLogType.atError);
        }

        public static void WriteMessageLog(string infoMessage)
        {
            AddInComponent.AppTools.WriteLog(infoMessage, ATLogType.atInfo);
        }

        public static void WriteWarningLog(string warningMessage)
        {
            AddInComponent.AppTools.WriteLog(warningMessage, ATLogType.atWarning);
        }
    }
}
