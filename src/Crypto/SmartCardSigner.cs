/*
 * Signs a hash with the key behind a certificate on a smart card over PKCS#11. DoSign does the
 * work on a dedicated thread and blocks the caller until a signature, a null or an exception comes
 * back. SignWithRetries wraps it with at most one further attempt. The card check callback runs
 * once per certificate holder, because the holder remembers that it was done.
 */
using RalnoBex.Model;
using log4net;
using Net.Pkcs11Interop.Common;
using System;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

namespace RalnoBex.Crypto
{
	public class SmartCardSigner
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(SmartCardSigner));

		private readonly CertificateHolder certHolder;
		private readonly Byte[] hash;
		private readonly Func<SmartCardInfo, bool> checkCard;
		private readonly Action<bool> onPinRequired;
		private readonly Action<bool> onConnecting;
		private readonly Action onWrongPin;

		public SmartCardSigner(
			CertificateHolder certHolder, Byte[] hash,
			Func<SmartCardInfo, bool> checkCard,
			Action<bool> onPinRequired,
			Action<bool> onConnecting,
			Action onWrongPin)
		{
			this.certHolder = certHolder;
			this.hash = hash;
			this.checkCard = checkCard;
			this.onPinRequired = onPinRequired;
			this.onConnecting = onConnecting;
			this.onWrongPin = onWrongPin;
		}

		public Signature SignWithRetries()
		{
			try
			{
				return DoSign();
			}
			catch (Exception ex)
			{
				log.Error("Fehler beim Signieren", ex);
				// Behandlung für den Fall, dass die PIN falsch eingegeben wurde
				bool wrongPINEntered = false;
				// A wrong PIN leads to one retry after onWrongPin. Any other error first asks the
				// holder to find the exact provider name, and only a changed name earns a retry.
				// Errors from that retry leave the catch unchanged; in every other case the
				// original exception is rethrown.
				if (ex is Pkcs11Exception && ((Pkcs11Exception) ex).RV == CKR.CKR_PIN_INCORRECT)
				{
					wrongPINEntered = true;
				}
				if (wrongPINEntered)
				{
					log.Debug("Die Ursache für den Fehler war eine falsche PIN-Eingabe");
				}
				if (!wrongPINEntered && !certHolder.IsVerifiedPKCS11ProviderName)
				{
					log.Debug("Bestimme exakten Treiber-Namen, um zu ermitteln, ob sich ein erneuter Versuch lohnt");
					bool recovered = false;
					try
					{
						recovered = certHolder.CheckPKCS11ProviderName();
					}
					catch (Pkcs11Exception)
					{
						throw;
					}
					catch (Exception ex2)
					{
						// Lookup failures other than PKCS#11 ones, including the one-minute
						// timeout, are wrapped so the caller sees a cryptographic error.
						throw new CryptographicException("Konnte Treiber nicht laden: " + ex2.Message, ex2);
					}
					if (recovered)
					{
						log.Info("Neuen Treibernamen ermittelt, versuche es erneut...");
						return DoSign();
					}
				}
				else if (wrongPINEntered)
				{
					log.Info("PIN wurde falsch eingegeben, versuche es erneut...");
					onWrongPin();
					return DoSign();
				}
				throw;
			}
		}

		public Signature DoSign()
		{
			TaskCompletionSource<Signature> result = new TaskCompletionSource<Signature>();

			new Thread(() =>
			{
				CountdownEvent closedPKCS11 = new CountdownEvent(1);
				// Registered on application quit so that shutdown waits until the using block
				// below has disposed the connection and the finally block has signalled. The
				// handler is removed again in that same finally block.
				SigPrintApp.ApplicationQuit closeDriver = () =>
				{
					if (!closedPKCS11.IsSet)
					{
						log.Debug("Warte auf Entladen des Treibers");
					}
					closedPKCS11.Wait();
				};
				// der Handler sorgt dafür, dass bei einer Unterbrechung/Beendigung der Treiber auch entladen wird
				SigPrintApp.Quit += closeDriver;
				try
				{
					using (PKCS11Connection pkcs11 = new PKCS11Connection(certHolder.PKCS11Provider))
					{
						pkcs11.Connecting += onConnecting;
						pkcs11.PinRequired += onPinRequired;
						log.Info("Lade Treiber");
						pkcs11.LoadDriver();
						log.Info("Treiber geladen");
						log.Info("Ermittle SmartCard-Informationen");
						SmartCardInfo smartCardInfo = pkcs11.GetSmartCardInfo(certHolder);
						if (!certHolder.PerformedCardCheck)
						{
							// A null checkCard lets signing go on. Because the flag is set here, a
							// retry after a wrong PIN or a new provider does not ask again.
							var ok = checkCard == null || checkCard(smartCardInfo);
							certHolder.PerformedCardCheck = true;
							if (!ok)
							{
								log.Warn("SmartCard-Prüfung meldet, dass der Vorgang nicht fortgesetzt werden kann. Breche Signatur ab.");
								result.SetResult(null);
								return;
							}
						}
						log.Info("Beginne Signatur");
						pkcs11.SignHash(hash, certHolder, signature =>
						{
							result.SetResult(signature);
						});
					}
				}
				catch (Exception e)
				{
					result.SetException(e);
				}
				finally
				{
					log.Debug("Treiber entladen");
					closedPKCS11.Signal();
					SigPrintApp.Quit -= closeDriver;
				}
			}).Start();

			try
			{
				Task<Signature> task = result.Task;
				// Waits without a time limit. A failure on the worker thread arrives wrapped in an
				// AggregateException and is rethrown unwrapped, so SignWithRetries can inspect a
				// Pkcs11Exception's return value.
				task.Wait();
				return task.Result;
			}
			catch (AggregateException ax)
			{
				throw ax.InnerException;
			}
		}
	}
}
