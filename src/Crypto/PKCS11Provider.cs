/*
 * Names a PKCS#11 provider and resolves the path of its driver library the first time LibraryPath
 * is read. A null name stands for the system default: the installation finder is tried first, then
 * the registry under a fixed provider name. A given name is looked up in the registry only.
 */
using RalnoBex.NexusCheck;
using log4net;
using System;
using Microsoft.Win32;
using System.IO;

namespace RalnoBex.Crypto
{
	public class PKCS11Provider
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(PKCS11Provider));

		public String ProviderName { get; }

		private String _libraryPath;

		public String LibraryPath
		{
			get
			{
				// The resolved path is cached. A failed resolution throws before the field is set,
				// so the next read tries again.
				if (_libraryPath != null)
				{
					return _libraryPath;
				}
				log.Info("Ermittle Treiberpfad");
				_libraryPath = GetPKCS11LibraryPath(ProviderName);
				return _libraryPath;
			}
			private set
			{
				_libraryPath = value;
			}
		}

		public PKCS11Provider(String providerName)
		{
			ProviderName = providerName;
		}

		public static PKCS11Provider SystemDefault()
		{
			return new PKCS11Provider(null);
		}

		private static String GetPKCS11LibraryPath(String providerName)
		{
			if (providerName != null)
			{
				log.DebugFormat("Lade PKCS#11-Treiber für Provider {0}", providerName);
			}
			else
			{
				log.DebugFormat("Lade PKCS#11-Treiber für (noch unbekannten) Provider");
			}
			String libraryPath = null;
			if (providerName == null)
			{
				log.Debug("Probiere Pfad für Nexus zu finden");
				var nexusInstFinder = new NexusInstallationFinder();
				libraryPath = nexusInstFinder.GetPkcs11DllPath();
			}
			if (libraryPath == null)
			{
				if (providerName == null)
				{
					log.Debug("Probiere Provider 'Personal CSP'");
					providerName = "Personal CSP";
				}
				libraryPath = GetDllPathFromMicrosoftCryptographyRegistry(providerName);
			}
			// Thrown when neither the installation finder nor the registry gives a path.
			if (libraryPath == null)
			{
				throw new ArgumentException("Es wurde kein Treiber zum Verbinden mit der SmartCard gefunden");
			}
			return libraryPath;
		}

		/// <summary>
		/// Reads the "Image Path" value under
		/// HKLM\SOFTWARE\Microsoft\Cryptography\Defaults\Provider\&lt;name&gt;. Returns null when
		/// the key or the value is missing, or when the file it names does not exist.
		/// </summary>
		private static String GetDllPathFromMicrosoftCryptographyRegistry(String providerName)
		{
			log.DebugFormat("Ermittle DLL-Pfad über Provider-Registry für Provider {0}", providerName);
			String provider = @"SOFTWARE\Microsoft\Cryptography\Defaults\Provider\" + providerName;
			using (RegistryKey key = Registry.LocalMachine)
			{
				using (RegistryKey _params = key.OpenSubKey(provider))
				{
					String dllPath = _params?.GetValue("Image Path")?.ToString();
					if (dllPath == null)
					{
						log.Warn("Kein Provider unter Registry-Pfad " + provider + @"\Image Path gefunden");
						return null;
					}
					if (!File.Exists(dllPath))
					{
						log.WarnFormat("In Registry gefundener Pfad existiert nicht: {0}", dllPath);
						return null;
					}
					return dllPath;
				}
			}
		}
	}
}
