/*
 * Saves the setup file described by a NexusUpdateDto to a path the user chooses, then checks it.
 * StartDownload hands a title, an .msi filter and the setup file name to FileSaveProvider. Its
 * BeforeSave callback can refuse the path and raise SaveError, and its AfterSave callback
 * downloads the file and verifies its SHA-256 hash. The outcome is reported through DownloadEnded,
 * and a cancelled save raises DownloadCanceled.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using RalnoBex.Connector.Dtos.Sig.Nexus;
using RalnoBex.Model;
using File = System.IO.File;

namespace RalnoBex.Services.Nexus
{
    public class NexusDownloadProvider
    {
        public delegate void SaveErrorEventHandler();

        public delegate void DownloadEventHandler(NexusDownloadInfoDto downloadInfo, bool successful, string path);

        public delegate void DownloadCanceledEventHandler();

        private readonly FileSaveProvider fileSaveProvider;

        public NexusDownloadProvider(NexusUpdateDto nexusUpdateDto)
        {
            fileSaveProvider = new FileSaveProvider();
            fileSaveProvider.BeforeSave += BeforeSave;
            fileSaveProvider.AfterSave += AfterSave;
            fileSaveProvider.SaveCanceled += SaveCanceled;
            NexusUpdateDto = nexusUpdateDto;
        }

        private void SaveCanceled()
        {
            if (DownloadCanceled != null)
            {
                DownloadCanceled.Invoke();
            }
        }

        public NexusUpdateDto NexusUpdateDto { get; private set; }

        public event SaveErrorEventHandler SaveError;
        public event DownloadEventHandler DownloadEnded;
        public event DownloadCanceledEventHandler DownloadCanceled;

        public void StartDownload()
        {
            fileSaveProvider.Save(new DummyFile(), "Nexus Personal speichern", "Installationsdatei|*.msi",
                NexusUpdateDto.NexusDownloadInfo.Setup.FileName, false);
        }

        /// <summary>
        /// Returning false refuses the chosen path. An existing file is refused so that it is never
        /// overwritten. Otherwise a probe creates and deletes an empty file, and any exception from
        /// that probe (no rights, bad name) becomes SaveError plus a refusal.
        /// </summary>
        private bool BeforeSave(string fileName)
        {
            if (File.Exists(fileName))
            {
                SaveError();
                return false;
            }
            //Prüfen, ob auf die Datei zugegriffen werden kann:
            try
            {
                // Close must come before Delete, because the handle left open by File.Create would
                // make the delete fail.
                File.Create(fileName).Close();
                File.Delete(fileName);
            }
            catch (Exception)
            {
                SaveError();
                return false;
            }

            return true;
        }

        /// <summary>
        /// The download must finish before the hash check, which reads the file just written. On a
        /// mismatch DownloadEnded gets false, and the file stays on disk.
        /// </summary>
        private void AfterSave(string path)
        {
            DownloadNexusSetupFile(path);
            bool integrityPassed = CheckIntegrity(path);
            DownloadEnded(NexusUpdateDto.NexusDownloadInfo, integrityPassed, path);
        }

        private void DownloadNexusSetupFile(string path)
        {
            var info = NexusUpdateDto.NexusDownloadInfo;
            using (
                var stream = SigPrintApp.GetConnector<Connector.SignatureConnector>().LoadNexusSetup(info.Setup.Link,
                    NexusUpdateDto.NexusDownloadInfo.Setup.Size)
            )
            using (var fileStream = File.Create(path))
            {
                stream.CopyTo(fileStream);
            }
        }

        private bool CheckIntegrity(string path)
        {
            var info = NexusUpdateDto.NexusDownloadInfo;
            //SHA256-Dateioperator erstellen
            using (var sha256 = SHA256.Create())
            //Streamoperation für Nexus Setupdatei
            using (var stream = File.OpenRead(path))
            {
                // The digest is Base64-encoded and compared by exact, case-sensitive string
                // equality with the expected hash.
                return Convert.ToBase64String(sha256.ComputeHash(stream)).Equals(info.Setup.Hash);
            }
        }
    }
}
