/*
 * Wraps a signing certificate with the PKCS#11 provider used to reach its key and a friendly name
 * kept beside it. The provider starts as the system default or as the one passed in.
 * CheckPKCS11ProviderName can later swap it for one that X509StoreCertificateSource reports, and
 * then marks the name as verified, so the swap happens at most once per instance. The display
 * helpers read attributes straight out of the subject text.
 */
using log4net;
using System;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace RalnoBex.Crypto
{
	// hält das Zertifikat und Informationen, die ggf. für die Signatur nötig sind
	public class CertificateHolder
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(CertificateHolder));

		public X509Certificate2 Certificate { get; }

		public PKCS11Provider PKCS11Provider { get; private set; }

		public bool IsVerifiedPKCS11ProviderName { get; private set; }

		/// <summary>
		/// Einige PKCS#11-Bibliotheken unterbrechen aktuell noch die Verbindung, wenn eine andere Bibliothek
		/// auf derselben SmartCard verbunden wird. Wichtig ist aber, dass Aktivierungsdialoge nicht mehrfach
		/// für eine Signatur angezeigt werden, daher dieser Merker für einen Bestätigungsdialog.
		/// </summary>
		public bool PerformedCardCheck { get; set; }

		private String _friendlyName;

		public String FriendlyName
		{
			get
			{
				return _friendlyName;
			}
			private set
			{
				_friendlyName = value;
			}
		}

		public CertificateHolder(X509Certificate2 certificate) : this(certificate, PKCS11Provider.SystemDefault())
		{
		}

		public CertificateHolder(X509Certificate2 certificate, PKCS11Provider provider)
		{
			// The certificate is rebuilt from its encoded bytes, so the new instance carries none
			// of the input's store properties; that is why the friendly name is copied separately
			// below.
			Certificate = new X509Certificate2(certificate.RawData);
			FriendlyName = certificate.FriendlyName;
			this.PKCS11Provider = provider;
			this.IsVerifiedPKCS11ProviderName = false;
		}

		public bool CheckPKCS11ProviderName()
		{
			if (IsVerifiedPKCS11ProviderName)
			{
				return false;
			}
			log.Info("Versuche Treiber zu ermitteln");
			TaskCompletionSource<String> providerNameTask = new TaskCompletionSource<String>();
			new System.Threading.Thread(() =>
			{
				try
				{
					// The lookup runs on its own thread and gets one minute. If the lookup throws,
					// the wait itself throws an AggregateException. If it is still running after
					// the minute, a TimeoutException is raised.
					providerNameTask.TrySetResult(X509StoreCertificateSource.GetProviderForDisconnectedCertificate(Certificate));
				}
				catch (Exception ex)
				{
					providerNameTask.TrySetException(ex);
				}
			}).Start();

			providerNameTask.Task.Wait(TimeSpan.FromMinutes(1));
			if (!providerNameTask.Task.IsCompleted)
			{
				throw new TimeoutException("Der Zugriff auf den registrierten Systemtreiber hat zu lang gedauert.");
			}
			String newCandidateProviderName = providerNameTask.Task.Result;
			if (newCandidateProviderName != null)
			{
				// Returns true only when a non-null name differs from the current provider's name.
				// A matching or null name returns false and leaves the flag unset, so a later call
				// looks again.
				if (PKCS11Provider == null || PKCS11Provider.ProviderName != newCandidateProviderName)
				{
					log.DebugFormat("Neuer Treibername: {0}", newCandidateProviderName);
					PKCS11Provider = new PKCS11Provider(newCandidateProviderName);
					IsVerifiedPKCS11ProviderName = true;
					return true;
				}
			}
			return false;
		}

		public String GetDisplayName()
		{
			StringBuilder text = new StringBuilder();
			if (!string.IsNullOrEmpty(FriendlyName))
			{
				text.Append(FriendlyName + ", ");
			}
			text.Append(Certificate.Subject);
			String serial = GetSubjectSerialNumber();
			if (!string.IsNullOrEmpty(serial))
			{
				text.Append(" [S/N: " + serial + "]");
			}
			return text.ToString();
		}

		public String GetPropertyFromSubject(String prop)
		{
			String subject = Certificate.Subject;
			String from = "";
			// This is a plain text search. For the subject "CN=A, SERIALNUMBER=42, C=DE" and prop
			// "SERIALNUMBER=", pos moves past the prefix and the text up to the next comma, "42",
			// is returned. If prop is missing, the result is an empty string.
			int pos = subject.IndexOf(prop);
			if (pos > -1)
			{
				pos += prop.Length;
				int komma = subject.IndexOf(',', pos);
				from = komma > -1 ? subject.Substring(pos, komma - pos) : subject.Substring(pos);
			}
			return from;
		}

		public String GetSubjectSerialNumber()
		{
			return GetPropertyFromSubject("SERIALNUMBER=");
		}

		public String GetSubjectCN()
		{
			return GetPropertyFromSubject("CN=");
		}
	}
}
