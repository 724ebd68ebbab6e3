using DnTradosStudio.Contracts;

namespace DnTradosStudio.TMInternals
{
	/// <summary>
	/// A server-based Trados Studio TM of the setup, with the server it is on.
	/// </summary>
	public class SDLTradosServerTM : ISDLTradosBaseTM
	{
		/// <summary>
		/// OpenTM reads ServerUri from serverInfo, so a null server info makes OpenTM throw.
		/// </summary>
		public SDLTradosServerTM(ISetupTranslationMemory setupTM, ISDLServerInfo serverInfo)
		{
			SetupTM = setupTM;
			ServerInfo = serverInfo;
		}

		public ISetupTranslationMemory SetupTM { get; private set; }

		public ISDLServerInfo ServerInfo { get; private set; }
	}
}
