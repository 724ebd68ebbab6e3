// Stand-in for Trados Studio's Sdl.LanguagePlatform.TranslationMemoryApi server classes
// (TranslationProviderServer, ServerBasedTranslationMemory). There is no network: the
// server's URI names a local folder, and each server TM is a TM file in that folder.
using System;
using System.IO;
using System.Net;

namespace Sdl.LanguagePlatform.TranslationMemoryApi
{
	public class TranslationProviderServer
	{
		private readonly string _Folder;

		public TranslationProviderServer(Uri serverUri)
		{
			if(!serverUri.IsFile || !Directory.Exists(serverUri.LocalPath))
				throw new WebException("The server " + serverUri + " cannot be reached.");

			_Folder = serverUri.LocalPath;
		}

		/// <summary>Gets the TM at the path on the server (a file under the server's folder).</summary>
		public ServerBasedTranslationMemory GetTranslationMemory(string tmPath)
		{
			return new ServerBasedTranslationMemory(Path.Combine(_Folder, tmPath.TrimStart('/', '\\')));
		}
	}

	public class ServerBasedTranslationMemory : FileBasedTranslationMemory
	{
		internal ServerBasedTranslationMemory(string filePath) : base(filePath)
		{
		}
	}
}
