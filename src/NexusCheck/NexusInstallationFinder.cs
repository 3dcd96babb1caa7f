/*
 * Locates an installed product through the local-machine registry and the file system.
 * GetInstalledVersion reads the CurrentVersion value under a registry folder chosen by
 * operating-system bitness. GetPkcs11DllPath tries a per-user config file, then the registry
 * install path, then a fixed default folder, and returns the first candidate that exists on disk,
 * or null. The DLL file name inside an install folder depends instead on the bitness of the
 * running process.
 */
using System;
using System.IO;
using log4net;
using Microsoft.Win32;

namespace RalnoBex.NexusCheck
{
    public class NexusInstallationFinder : INexusInstallationFinder
    {
        #region constants

        private static readonly ILog log = LogManager.GetLogger(typeof(NexusInstallationFinder));

        private static string NEXUS_32BIT_REG_FOLDER = @"SOFTWARE\Personal";
        private static string NEXUS_64BIT_REG_FOLDER = @"SOFTWARE\Wow6432Node\Personal";

        #endregion

        #region properties

        /// <summary>
        /// On a 64-bit OS the Wow6432Node folder is read, which is where registry entries of 32-bit
        /// programs are kept.
        /// </summary>
        private static string NexusRegistryFolder => Environment.Is64BitOperatingSystem
            ? NEXUS_64BIT_REG_FOLDER
            : NEXUS_32BIT_REG_FOLDER;

        #endregion

        #region Methods

        /// <summary>
        /// Ermittelt aus der Registry die Version der installierten Nexus-Personal-Installation.
        /// </summary>
        public Version GetInstalledVersion()
        {
            log.Info("Ermittle installierte Nexus-Version");
            string versionString = null;
            using (RegistryKey installationKey = Registry.LocalMachine)
            using (RegistryKey key = installationKey.OpenSubKey(NexusRegistryFolder))
            {
                // A missing key and a missing value both leave versionString null, which is
                // reported as no installation.
                versionString = key?.GetValue("CurrentVersion")?.ToString();
            }

            if (string.IsNullOrEmpty(versionString))
            {
                log.Info("Es ist keine Nexus-Version installiert");
                return null;
            }

            // The value must parse as System.Version: "5.1.2" works, while a single number such as
            // "5" or plain text throws, and that is rethrown as a plain Exception with a fixed
            // message.
            try
            {
                log.InfoFormat("Es ist Nexus-Version {0}", versionString);
                return new Version(versionString);
            }
            catch
            {
                throw new Exception("Es wurde zwar eine Nexus-Installation gefunden, aber die Versionsnummer konnte nicht ermittelt werden");
            }
        }

        /// <summary>
        /// Ermittelt den Pfad der Personal.dll oder Personal64.dll von Nexus aus Benutzerkonfiguration, Registry oder Standardpfad.
        /// </summary>
        public string GetPkcs11DllPath()
        {
            log.Info("Ermittle PKCS#11 DLL Pfad");

            // Each step runs only while no path has been found, so the first source that yields an
            // existing file wins and the later ones are skipped.
            string dllPath = null;

            // 1. Aus der User-Konfiguration lesen
            if (dllPath == null)
            {
                dllPath = GetDllPathFromUserConfigFile();
            }

            // 2. Aus der Registry-Konfiguration lesen
            if (dllPath == null)
            {
                dllPath = GetDllPathOfNexusInstallationFromRegistry();
            }

            // 3. Standardpfad
            if (dllPath == null)
            {
                dllPath = GetDefaultNexusInstallationPath();
            }

            if (dllPath != null)
            {
                log.InfoFormat("Pfad gefunden: {0}", dllPath);
            }
            else
            {
                log.Warn("Kein Pfad gefunden");
            }

            return dllPath;
        }

        /// <summary>
        /// Reads a file under the user profile (EUZ\smartcard-driver.cfg) whose whole text is the
        /// DLL path. Returns null if that file is absent, if the named DLL does not exist or if
        /// reading fails.
        /// </summary>
        private static string GetDllPathFromUserConfigFile()
        {
            string configFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
                "EUZ", "smartcard-driver.cfg");
            if (!File.Exists(configFilePath))
            {
                return null;
            }

            log.InfoFormat("Benutzerkonfiguration gefunden: {0}", configFilePath);
            try
            {
                string dllPath = File.ReadAllText(configFilePath);
                // Trimming drops surrounding whitespace and a trailing newline, so a hand-edited
                // file still matches.
                dllPath = dllPath.Trim();
                if (!File.Exists(dllPath))
                {
                    log.InfoFormat("Der in der Benutzerkonfiguration angegebene Pfad existiert nicht: {0}", dllPath);
                    return null;
                }

                return dllPath;
            }
            catch (Exception ex)
            {
                log.Warn("Lesen der Benutzerkonfiguration fehlgeschlagen", ex);
                return null;
            }
        }

        /// <summary>
        /// Only the fixed x86 program folder is checked, and the file inside it still depends on
        /// process bitness.
        /// </summary>
        private static string GetDefaultNexusInstallationPath()
        {
            string installPath = @"C:\Program Files (x86)\Personal";
            if (!Directory.Exists(installPath))
            {
                return null;
            }

            string dllPath = GetPersonalDllFromInstallPath(installPath);
            if (!File.Exists(dllPath))
            {
                log.InfoFormat("Standard Nexus Installationspfad existiert nicht: {0}", dllPath);
                return null;
            }

            return dllPath;
        }

        /// <summary>
        /// Reads CurrentVersion under the root folder, then opens the subkey of that name to get
        /// PersonalInstall. For example, a CurrentVersion of 5.1 leads to the subkey root\5.1 and
        /// the install folder stored there.
        /// </summary>
        private static string GetDllPathOfNexusInstallationFromRegistry()
        {
            log.Info("Ermittle DLL-Pfad zur Nexus-Personal Installation");
            using (RegistryKey installationKey = Registry.LocalMachine)
            {
                string rootKeyString = NexusRegistryFolder;

                string installationKeyVersionString;
                using (RegistryKey rootKey = installationKey.OpenSubKey(rootKeyString))
                {
                    installationKeyVersionString = rootKey?.GetValue("CurrentVersion")?.ToString();
                }

                if (installationKeyVersionString == null)
                {
                    log.Info(@"Keine Nexus-Installation in Registry unter Pfad HLKM\SOFTWARE\Personal\CurrentVersion gefunden");
                    return null;
                }

                string installPath;
                using (RegistryKey versionKey = installationKey.OpenSubKey(rootKeyString + "\\" + installationKeyVersionString))
                {
                    installPath = versionKey?.GetValue("PersonalInstall")?.ToString();
                }

                if (installPath == null)
                {
                    log.Info(@"Keine Nexus-Installation in Registry unter Pfad HLKM\SOFTWARE\Personal\" + installationKeyVersionString + @"\PersonalInstall gefunden");
                    return null;
                }

                // Even with a registry entry, null is returned when the resolved DLL file is
                // missing, which lets the caller fall back to the default path.
                string personalDllFile = GetPersonalDllFromInstallPath(installPath);
                if (!File.Exists(personalDllFile))
                {
                    log.WarnFormat("In Registry gefundener Pfad existiert nicht: {0}", personalDllFile);
                    return null;
                }
                return personalDllFile;
            }
        }

        /// <summary>
        /// Builds both candidates and picks one by process bitness: a 64-bit process gets
        /// bin64\personal64.dll and a 32-bit one gets bin\personal.dll, whatever the OS bitness.
        /// </summary>
        private static string GetPersonalDllFromInstallPath(string installPath)
        {
            string dllPath = Path.Combine(installPath, "bin", "personal.dll");
            string dllPath64 = Path.Combine(installPath, "bin64", "personal64.dll");
            return Environment.Is64BitProcess ? dllPath64 : dllPath;
        }
        #endregion
    }
}
