/*
 * Stores and reads settings as values under one fixed registry key in the current user's hive.
 * Reads go through Registry.GetValue with the full path, and the typed loaders turn the result
 * into printer settings, decimals or a scale.
 */
using Microsoft.Win32;
using System;
using System.Drawing.Printing;

namespace RalnoBex
{
    public class SettingPersistence
    {
        private static string appRegistryKey = "SOFTWARE\\FensaVo\\RalnoBex";
        private static string fullAppRegistryKey = "HKEY_CURRENT_USER\\" + appRegistryKey;

        public static PrinterSettings LoadPrinterSettings(string prefix)
        {
            var rs = Registry.GetValue(fullAppRegistryKey, "printerSettings" + prefix, null);
            // Only a non-empty string is decoded; a missing, empty or non-string value gives null.
            if(rs != null && rs is string && ((string)rs).Length > 0)
            {
                return CustomPrinterSettings.DecodePrinterSettings((string)rs);
            }
            return null;
        }

        public static decimal LoadSetting(string setting)
        {
            var value = GetValue(setting);
            if (value != null)
            {
                // A missing value gives 0; a stored value that isn't numeric makes
                // Convert.ToDecimal throw.
                return Convert.ToDecimal(value);
            }
            return 0;
        }

        /// <summary>
        /// Lädt Skalierung.
        /// </summary>
        /// <param name="documentPrefix">leer für Siegel und Dispositionsprotokoll, "kopie" oder "original></param>
        /// <returns>100 falls die Einstellung nicht gefunden wurde</returns>
        public static int LoadScale(string documentPrefix)
        {
            var defaultScale = 100;
            // Registry.GetValue returns the default when the value is missing but null when the
            // key is missing; the null case falls through to 100 below.
            var rs = GetValue("scale" + documentPrefix, defaultScale);
            if (rs != null)
            {
                return Convert.ToInt32(rs);
            }
            return defaultScale;
        }

        public static object GetValue(string key, object defaultValue = null)
        {
                return Registry.GetValue(fullAppRegistryKey, key, defaultValue);
        }
        public static void SetValue(string key, object value)
        {
                Registry.SetValue(fullAppRegistryKey, key, value);
        }

        public static void DeleteValue(string key)
        {
                // Opens the key writable and does nothing when the key or the value is absent, so
                // DeleteValue never meets a missing name.
                using (RegistryKey appRegistry = Registry.CurrentUser.OpenSubKey(appRegistryKey, true))
                {
                        if (appRegistry != null && appRegistry.GetValue(key) != null)
                        {
                                appRegistry.DeleteValue(key);
                        }
                }
        }
    }
}
