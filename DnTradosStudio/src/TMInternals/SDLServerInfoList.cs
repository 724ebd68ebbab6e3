using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using DnTradosStudio.Contracts;

namespace DnTradosStudio.TMInternals
{
	/// <summary>
	/// The Trados Studio servers of the servers file in the add-in's data folder:
	/// &lt;Servers&gt;&lt;Server name="..." uri="..."/&gt;&lt;/Servers&gt;.
	/// </summary>
	public class SDLServerInfoList
	{
		public const string FileName = "TradosStudioServers.xml";

		/// <summary>
		/// Server names match ignoring case.
		/// </summary>
		private readonly Dictionary<string, ISDLServerInfo> _Servers = new Dictionary<string, ISDLServerInfo>(StringComparer.OrdinalIgnoreCase);

		public void Load(string folder)
		{
			string path = Path.Combine(folder, FileName);
			if(!File.Exists(path))
				return;

			foreach(XElement server in XDocument.Load(path).Root.Elements("Server"))
				_Servers[(string)server.Attribute("name")] = new SDLServerInfo((string)server.Attribute("uri"));
		}

		public ISDLServerInfo GetServerInfo(ISetupTranslationMemory setupTM)
		{
			ISDLServerInfo serverInfo;
			// An unknown server gives null; setupTM.Server must not be null, which
			// SetupTranslationMemory ensures with an empty default.
			_Servers.TryGetValue(setupTM.Server, out serverInfo);
			return serverInfo;
		}

		private class SDLServerInfo : ISDLServerInfo
		{
			public SDLServerInfo(string serverUri)
			{
				ServerUri = serverUri;
			}

			public string ServerUri { get; private set; }
		}
	}
}
