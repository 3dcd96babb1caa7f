/*
 * Turns a PKCS#11 return code from a Pkcs11Interop exception into a German message for the user.
 * PIN, cancel, device, memory and session codes each get a fixed text, and the locked-PIN text
 * comes from the resources.
 */
using Net.Pkcs11Interop.Common;
using System;

using RalnoBex.Properties;

namespace RalnoBex.Crypto
{
	public class PKCS11ExceptionAnalyzer
	{
		public static String GetErrorFromException(Net.Pkcs11Interop.Common.Pkcs11Exception ex)
		{
			if (ex.RV == CKR.CKR_PIN_INCORRECT)
			{
				return "Die eingegebene PIN war falsch.";
			}
			else if (ex.RV == CKR.CKR_CANCEL)
			{
				return "Die Eingabe wurde abgebrochen.";
			}
			else if (ex.RV == CKR.CKR_PIN_LOCKED)
			{
				return TextResource.CkrPinLocked;
			}
			else if (ex.RV == CKR.CKR_PIN_EXPIRED)
			{
				return "Die PIN ist abgelaufen.";
			}
			else if (ex.RV == CKR.CKR_DEVICE_REMOVED)
			{
				return "Das Kartenlesegerät wurde entfernt.";
			}
			else if (ex.RV == CKR.CKR_DEVICE_ERROR)
			{
				return "Das Kartenlesegerät hat einen unbekannten Fehler gemeldet. Ggf. wurde die Verbindung zum Lesegerät oder der Signaturkarte unterbrochen.";
			}
			else if (ex.RV == CKR.CKR_DEVICE_MEMORY)
			{
				return "Dem Kartenlesegerät steht nicht genügend Speicher zur Verfügung.";
			}
			else if (ex.RV == CKR.CKR_HOST_MEMORY)
			{
				return "Es steht nicht genügend Speicher zur Verfügung.";
			}
			else if (ex.RV == CKR.CKR_SESSION_CLOSED || ex.RV == CKR.CKR_SESSION_HANDLE_INVALID)
			{
				return "Die Verbindung zum Kartenlesegerät wurde unterbrochen.";
			}
			else if (ex.RV == CKR.CKR_SESSION_COUNT)
			{
				return "Es bestehen zu viele offene Verbindungen zum Kartenlesegerät.";
			}

			// Any other code falls back to the exception's own message with the numeric code
			// appended.
			return ex.Message + ", Fehlercode: " + ex.RV;
		}
	}
}
