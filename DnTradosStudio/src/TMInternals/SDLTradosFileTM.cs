using DnTradosStudio.Contracts;

namespace DnTradosStudio.TMInternals
{
	/// <summary>
	/// A file-based Trados Studio TM of the setup.
	/// </summary>
	public class SDLTradosFileTM : ISDLTradosBaseTM
	{
		/// <summary>
		/// Holds only the setup; SDLTradosTMAccess opens the file from its Path.
		/// </summary>
		public SDLTradosFileTM(ISetupTranslationMemory setupTM)
		{
			SetupTM = setupTM;
		}

		public ISetupTranslationMemory SetupTM { get; private set; }
	}
}
