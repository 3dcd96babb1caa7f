using RalnoBex.Model;
using Net.Pkcs11Interop.Common;
using Net.Pkcs11Interop.HighLevelAPI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;

namespace RalnoBex.Crypto
{
    /// <summary>
    /// Klasse um Verbindung mit Signatur-Karte aufzubauen
    /// </summary>
    public sealed class PKCS11Connection : IDisposable
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof (PKCS11Connection));

        private readonly PKCS11Provider provider;

        private static readonly Pkcs11InteropFactories factories = new Pkcs11InteropFactories();

        private IPkcs11Library pkcs11 = null;

        public event Action<bool> Connecting;

        public event Action<bool> PinRequired;

        //
        // Also available other attributes: CKA_END_DATE, CKA_START_DATE, CKA_TRUST_*, CKA_CERT_SHA1_HASH, ...
        //
        private static readonly List<IObjectAttribute> certQuery = new List<IObjectAttribute>();
        private static readonly List<CKA> readSerial = new List<CKA>();
        private static readonly List<CKA> readCertContent = new List<CKA>();
        private static readonly List<IObjectAttribute> readPrivateKey = new List<IObjectAttribute>();

        static PKCS11Connection()
        {
            certQuery.Add(factories.ObjectAttributeFactory.Create(CKA.CKA_CLASS, CKO.CKO_CERTIFICATE));
            certQuery.Add(factories.ObjectAttributeFactory.Create(CKA.CKA_CERTIFICATE_TYPE, CKC.CKC_X_509));

            readSerial.Add(CKA.CKA_SERIAL_NUMBER);

            readCertContent.Add(CKA.CKA_VALUE);

            readPrivateKey.Add(factories.ObjectAttributeFactory.Create(CKA.CKA_CLASS, CKO.CKO_PRIVATE_KEY));
        }

        public PKCS11Connection(PKCS11Provider provider)
        {
            this.provider = provider;
        }

        /// <summary>
        /// Informiert den Aufrufer über den Beginn/Ende eines Prozesses (soll er einen Ladebalken anzeigen oder nicht?)
        /// </summary>
        /// <param name="isConnecting"></param>
        private void NotifyConnecting(bool isConnecting)
        {
            if (Connecting != null)
                Connecting(isConnecting);
        }

        /// <summary>
        /// Informiert den Aufrufer über den Beginn/Ende einer PIN-Abfrage 
        /// soll er ein Modal anzeigen oder nicht?)
        /// 
        /// Mit der Möglichkeit den Fortschrittsbalken auszublenden
        /// </summary>
        /// <param name="isRequired"></param>
        private void NotifyPinRequired(bool isRequired)
        {
            if (PinRequired != null)
                PinRequired(isRequired);
        }

        public void LoadDriver()
        {
            try
            {
                // Once loaded, the driver is reused; a second call does nothing and does not raise
                // Connecting again.
                if (pkcs11 != null)
                    return;

                // Connecting(true) is not reset here; the caller's next operation is expected to
                // end it.
                NotifyConnecting(true);
                pkcs11 = LoadPKCS11Library(provider.LibraryPath);
            }
            catch (Pkcs11Exception)
            {
                throw;
            }
            catch (Exception ex)
            {
                log.Error("Fehler in LoadDriver: ", ex);
                throw new CryptographicException("Fehler beim Laden des PKCS11-Treibers.\nFehlermeldung: " + ex.Message);
            }
        }

        private bool FindMatchingSlotAndPerformInSession(CertificateHolder certHolder, IEnumerable<ISlot> slots, Func<ISession, ISlot, bool> action)
        {
            {
                // get the serial number of the selected certificate, we need to find it on the card
                var candidateSerial = Tools.ByteArrayToHexString(certHolder.Certificate.GetSerialNumber());
                var foundMatchingCertificate = false;

                foreach (var slot in slots)
                {
                    ISlotInfo slotInfo = slot.GetSlotInfo();
                    log.DebugFormat(
                        "Slot\n  Manufacturer:       {0}\n  Description:        {1}\n  Token present:      {2}\n  Slot ID:            {3}",
                            slotInfo.ManufacturerId, slotInfo.SlotDescription, slotInfo.SlotFlags.TokenPresent, slotInfo.SlotId);

                    ITokenInfo tokenInfo = slot.GetTokenInfo();
                    log.DebugFormat(
                        "Token\n  Model:              {0}\n  Hardware version:   {1}\n  Firmware version:   {2}\n  Label:              {3}",
                            tokenInfo.Model, tokenInfo.HardwareVersion, tokenInfo.FirmwareVersion, tokenInfo.Label);

                    log.Debug("Stelle Verbindung zu Signaturkarte her");
                    using (ISession session = slot.OpenSession(SessionType.ReadOnly))
                    {
                        // find certs
                        log.Debug("Ermittle Zertifikate auf Signaturkarte");
                        List<IObjectHandle> certs = session.FindAllObjects(certQuery);
                        log.DebugFormat("Es wurden {0} Zertifikate gefunden, diese werden nun mit dem zu verwendenden Zertifikat verglichen", certs.Count);
                        var certNr = 1;
                        foreach (IObjectHandle cert in certs)
                        {
                            log.DebugFormat("Prüfe Zertifikat #{0}", certNr++);
                            // check the serial number of that certificate
                            // CKA_SERIAL_NUMBER seems ok in all cases, certPart.ode/nmcert.cer does not transmit it with CKA_SERIAL_NUMBER, but it's also not part of the ID in hex :-?
                            var certsSerial = session.GetAttributeValue(cert, readSerial);
                            foreach (IObjectAttribute serialCert in certsSerial)
                            {
                                var serialCertBytes = serialCert.GetValueAsByteArray();
                                // The attribute bytes are copied before reversing so the array
                                // returned by the attribute is left unchanged.
                                var reversed = new byte[serialCertBytes.Length];
                                // no mutating of existing querysystem data struct in peetlic member functions... :/
                                System.Array.Copy(serialCertBytes, reversed, reversed.Length);
                                System.Array.Reverse(reversed, 0, reversed.Length);

                                // The card reports the serial in reverse byte order relative to
                                // GetSerialNumber, so it is reversed before comparing. StartsWith
                                // allows the card value to carry trailing bytes beyond the
                                // candidate serial.
                                if (!Tools.ByteArrayToHexString(reversed).StartsWith(candidateSerial))
                                {
                                    log.Debug("Überspringe Zertifikat auf Signaturkarte, da es nicht dem ausgewählten Zertifikat entspricht");
                                    continue;
                                }
                                // Do the action, for normal sign operation his should call Sign, but some test methods check the state of the card only :)
                                log.Debug("Gewähltes Zertifikat auf Signaturkarte wiedergefunden");
                                foundMatchingCertificate = true;
                                // The action returns true to keep searching and false to stop; the
                                // result only reports whether any serial matched, not whether the
                                // action succeeded.
                                if (!action(session, slot))
                                {
                                    // action reported complete state, skip further operations on other slots/certs
                                    return foundMatchingCertificate;
                                }
                                log.Debug("Aktion hat Misserfolg gemeldet, versuche nächstes Zertifikat/Slot");
                            }
                        }
                    } // session
                }
                return foundMatchingCertificate;
            }
        }

        public SmartCardInfo GetSmartCardInfo(CertificateHolder certHolder)
        {
            NotifyConnecting(true);
            try
            {
                List<ISlot> slotList = pkcs11.GetSlotList(SlotsType.WithTokenPresent);
                var orderedSortedSlotList = OrderSlotsByProbability(slotList).ToList();
                SmartCardInfo result = null;

                // With a single slot, no serial check is done: that slot's token info is used
                // directly.
                if (orderedSortedSlotList.Count == 1)
                {
                    result = GetSmartCardInfo(certHolder, orderedSortedSlotList[0]);
                }
                else if (orderedSortedSlotList.Count > 1)
                {
                    FindMatchingSlotAndPerformInSession(certHolder, orderedSortedSlotList, (session, slot) =>
                        {
                            result = GetSmartCardInfo(certHolder, slot);
                            // The result is taken from the first slot whose certificate serial
                            // matches.
                            return false; // break after the first action, don't loop over all certs
                        });
                }

                // This covers no slot with a token, and several slots where no serial matched.
                if (result == null)
                {
                    // either no slot present or none contains a card (part of) this certificates private key
                    throw new ArgumentException("Konnte kein Lesegerät mit gewähltem Zertifikat finden");
                }

                return result;
            }
            finally
            {
                NotifyConnecting(false);
            }
        }

        private SmartCardInfo GetSmartCardInfo(CertificateHolder certHolder, ISlot slot)
        {
            ITokenInfo tokenInfo = slot.GetTokenInfo();
            return new SmartCardInfo()
            {
                Label = tokenInfo.Label,
                SerialNumber = certHolder.GetSubjectSerialNumber(),
                ValidSince = certHolder.Certificate.NotBefore,
                ValidUntil = certHolder.Certificate.NotAfter
            };
        }

        public void IterateAllCertificates(CancellationToken cancelToken, Func<CertificateHolder, bool> certHandler)
        {
            List<ISlot> slotList = pkcs11.GetSlotList(SlotsType.WithTokenPresent);
            var sortedSlotList = OrderSlotsByProbability(slotList); ;
            foreach (var sortedSlot in sortedSlotList.ToList())
            {
                if (cancelToken.IsCancellationRequested) { break; }
                using (ISession session = sortedSlot.OpenSession(SessionType.ReadOnly))
                {
                    List<IObjectHandle> certs = session.FindAllObjects(certQuery);
                    foreach (IObjectHandle cert in certs)
                    {
                        // Only the first CKA_VALUE attribute is read; it holds the DER bytes of
                        // the certificate.
                        var certHolder = new CertificateHolder(new System.Security.Cryptography.X509Certificates.X509Certificate2(session.GetAttributeValue(cert, readCertContent)[0].GetValueAsByteArray()), provider);
                        if (!certHandler(certHolder))
                        {
                            return;
                        }
                    }
                }
            }
        }

        public void SignHash(byte[] dataToSign, CertificateHolder certHolder, Action<Signature> resultCallback)
        {
            NotifyConnecting(true);

            var foundMatchingCertificate = false;
            var didReturnResult = false;

            log.Debug("Ermittle Signaturkarten-Zugänge");
            List<ISlot> slotList = pkcs11.GetSlotList(SlotsType.WithTokenPresent);
            log.DebugFormat("Es wurden {0} Zugänge gefunden, die nun sortiert werden", slotList.Count);
            var orderedSortedSlotList = OrderSlotsByProbability(slotList);

            FindMatchingSlotAndPerformInSession(certHolder, orderedSortedSlotList, (session, slot) =>
            {
                foundMatchingCertificate = true;

                // The loading indicator must be hidden before the login call blocks, or it would
                // get in the way of PIN entry.
                NotifyConnecting(false); // Ladeanzeige aufhören zu zeigen, sonst kann kein/schlecht pin eingegeben werden
                NotifyPinRequired(true);
                log.Info("Erwarte PIN-Eingabe...");
                try
                {
                    // A null PIN leaves PIN entry to the driver or reader, so this call blocks
                    // until the user has entered the PIN.
                    session.Login(Net.Pkcs11Interop.Common.CKU.CKU_USER, (string)null);
                    log.Info("PIN wurde eingegeben");
                }
                catch 
                {
                    // Pin wrong is now caught by special exception when pin is entered by user. That is a user error then.
                    // Bt this catch is linked to signing operation errors
                    log.Error("Fehler bei PIN-Eingabe, breche Vorgang ab");
                    throw;
                }
                finally
                {
                    // The PIN notification is always cleared, even when login fails and the
                    // exception propagates out of SignHash.
                    NotifyPinRequired(false);
                }

                log.Info("Signiere Daten");
                Signature result = SignData(session, null, dataToSign);
                try
                {
                    log.Debug("Führe Abmeldung von Signaturkarte durch");
                    // Logout errors are ignored so that a signature already produced still reaches
                    // the callback.
                    session.Logout();
                } catch (Exception) { /* ignore logout errors! */ }

                // why a complete failure on a failed sign? maybe the card part is missing...
                if (result == null)
                {
                    log.Debug("Mit dem aktuellen Zertifikat auf der Signaturkarte konnte keine Signatur erstellt werden, versuche nächstes...");
                    NotifyConnecting(true); // display loading during next try!
                    return true;
                }

                log.Debug("Gebe Ergebnis der Signatur zurück");
                didReturnResult = true;
                resultCallback(result);
                return false;
            });
            // The indicator is reset once all slots are done, covering the case where the last
            // attempt set it back on.
            NotifyConnecting(false);
            if (didReturnResult)
            {
                return;
            }

            log.Debug("Es wurden alle Zertifikate geprüft, aber mit keinem davon konnte eine Signatur erstellt werden");
            // Two outcomes are told apart: no matching certificate at all, versus matching
            // certificates that could not sign.
            if (!foundMatchingCertificate)
            {
                log.Debug("Konnte kein passendes Zertifikat für die Signatur finden");
                // No slot/card contained a certificate/key we could use
                throw new ArgumentException("Konnte kein Lesegerät mit gewähltem Zertifikat finden");
            }
            throw new ArgumentException("Die eingelegten Signaturkarten scheinen unvollständige Daten zu enthalten");
        }

        /// <summary>
        /// Sort slots la
        /// </summary>
        /// <param name="slots"></param>
        /// <returns></returns>
        private IEnumerable<ISlot> OrderSlotsByProbability(List<ISlot> slots)
        {
            // Reverse runs first and OrderBy is a stable sort, so slots that compare equal keep
            // the reversed order.
            return slots.AsEnumerable().Reverse()  // reverse USB order (reader first!)
                        .OrderBy(s => s, new SlotComparer()); // sort very unlikely PKCS11 drivers to the end via comparator
        }

        private Signature SignData(ISession session, IObjectHandle cert, byte[] dataToSign)
        {
            log.Debug("Hole Referenz zu privatem Signatur-Schlüssel im gewählten Zertifikat");
            // The search matches every private key in the session, not one tied to the
            // certificate, which is why more than one key is rejected below.
            List<IObjectHandle> privateKey = session.FindAllObjects(readPrivateKey);
            if (privateKey.Count == 0)
            {
                log.Debug("Kein privater Schlüssel gefunden");
                return null;
            }

            if (privateKey.Count == 1)
            {
                log.Debug("Privater Schlüssel gefunden!");
                // The mechanism is SHA-256 with RSA-PSS, so the card hashes the input itself;
                // dataToSign is the raw data. PSS needs its parameters: MGF1 with SHA-256 and a
                // salt of 32 bytes, as the server verifies.
                var pssParams = factories.MechanismParamsFactory.CreateCkRsaPkcsPssParams(ConvertUtils.UInt64FromCKM(CKM.CKM_SHA256), ConvertUtils.UInt64FromCKG(CKG.CKG_MGF1_SHA256), 32);
                using (var signMech = factories.MechanismFactory.Create(CKM.CKM_SHA256_RSA_PKCS_PSS, pssParams))
                {
                    log.Debug("Lasse Daten durch Signaturkarte mit privatem Schlüssel signieren");
                    var result = session.Sign(signMech, privateKey[0], dataToSign);
                    if (result == null || result.Length == 0)
                    {
                        log.Debug("Die Signatur der Signaturkarte ist leer");
                        return null;
                    }

                    log.Debug("Signatur der Signaturkarte erhalten");
                    return new Signature { Algorithm = "RSASSA-PSS" /* EuZ Server always expected that in non-messagesign mode... */, Value = result };
                }
            }
            else
            {
                log.Debug("Es wurden zu viele private Schlüssel auf der Signaturkarte gefunden");
                throw new InvalidOperationException("Es sind zwei private Schlüssel auf der Smartcard vorhanden. Die Signatur kann nicht ausgeführt werden.");
            }
        }

        private IPkcs11Library LoadPKCS11Library(string path)
        {
            log.DebugFormat("Versuche mit Treiber zu verbinden: {0}", path);
            // SingleThreaded means the library is not initialised for calls from several threads
            // at once.
            return factories.Pkcs11LibraryFactory.LoadPkcs11Library(factories, path, AppType.SingleThreaded);
        }

        public void Dispose()
        {
            if (pkcs11 != null)  // direct unloading of driver may fail with NPEs in later gc or custom Dispose() impls
            {
                var toDispose = pkcs11;
                // The field is cleared before disposing, so a later LoadDriver loads the driver
                // again and never reuses a half-disposed instance.
                pkcs11 = null; // no reused references 
                try {
                    toDispose.Dispose(); // When things fail here, the GC is llater hunting down things (and pkcs11 has no finallizer to spawn new threads...)
                }
                catch (Exception) { }
            }
        }
    }

    internal class SlotComparer : IComparer<ISlot>
    {
        public int Compare(ISlot x, ISlot y)
        {
            var xInfo = x.GetSlotInfo();
            var yInfo = y.GetSlotInfo();
            // Unlikely signing drivers are moved to the end of the list,
            // since they are only referenced in slot descriptions, not on the driver binaries
            // :( even unloading/reloading of drivers won't work since the readers themselves are the only locks on the file...
            var xIsReiner = xInfo.ManufacturerId != null && xInfo.ManufacturerId.Contains("REINER SCT");
            var yIsReiner = yInfo.ManufacturerId != null && yInfo.ManufacturerId.Contains("REINER SCT");
            // The arguments are reversed so that slots whose manufacturer contains "REINER SCT"
            // sort after all others; every other pair compares as equal.
            return yIsReiner.CompareTo(xIsReiner); 
        }
    }

}
