/*
 * Shows an update message taken from a NexusUpdateDto and drives what follows.
 * EvaluateInstallationRecommendations validates the DTO, skips optional messages already shown
 * today, hides all open forms for a required update, then shows the message. On OK with download
 * info, it starts an STA thread that shows the EULA and runs NexusDownloadProvider, whose events
 * lead to error or success messages. For a required update, declining the message or EULA,
 * cancelling the save, or closing the error or success message exits the application. The time an
 * optional message was shown is stored through SettingPersistence.
 */
using System;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using RalnoBex.Connector;
using RalnoBex.Connector.Dtos.Sig.Nexus;
using RalnoBex.Forms;
using RalnoBex.NexusCheck;
using log4net;

namespace RalnoBex.Services.Nexus
{
    public class NexusNotifyingVersionService : NexusVersionService, VersionService<NexusUpdateDto, NexusCheckSystemState>
    {
        private static readonly string NEXUS_MESSAGE_DATE = "NexusMessageDate";
        private static readonly ILog log = LogManager.GetLogger(typeof(ServerConnector));
        private readonly MessageBoxProvider messageBox;

        /// <summary>
        /// Only GetVersionString uses this finder.
        /// </summary>
        private readonly INexusInstallationFinder nexusInstallationFinder = new NexusInstallationFinder();

        public NexusNotifyingVersionService(MessageBoxProvider messageBox)
        {
            if (messageBox == null)
            {
                throw new ArgumentNullException("messageBox");
            }
            this.messageBox = messageBox;
        }

        /// <summary>
        /// Returns true when a download thread was started or Exit was called, and false otherwise.
        /// Example: for an optional update with download info where the user clicks Cancel, no
        /// branch exits, today's date is stored and the method returns false.
        /// </summary>
        public bool EvaluateInstallationRecommendations(NexusUpdateDto nexusUpdateDto,
            NexusCheckSystemState systemState)
        {
            if (nexusUpdateDto == null)
            {
                return false;
            }
            // An update with no text has nothing to show. Only a required one is logged as an
            // invalid DTO.
            if (nexusUpdateDto.UpdateMessage == null || string.IsNullOrEmpty(nexusUpdateDto.UpdateMessage.Message))
            {
                if (nexusUpdateDto.UpdateRequired)
                {
                    log.Error(
                        "Die DTO für die Überprüfung der Nexus-Version ist nicht valide. Es muss mindensts eine Nachricht und der Text für den Ok-Button angegeben werden.");
                }
                return false;
            }

            // Required updates always pass this check, since IsUpdateMessageTimeToday returns true
            // only for optional ones.
            if (IsUpdateMessageTimeToday(nexusUpdateDto))
            {
                return false;
            }

            if (nexusUpdateDto.UpdateRequired)
            {
                foreach (Form form in Application.OpenForms)
                {
                    // Invoke runs Hide on the thread that owns each form.
                    form.Invoke(new MethodInvoker(() => { form.Hide(); }));
                }
            }

            DialogResult dialogResult = ShowMessageDialog(nexusUpdateDto);

            if (dialogResult.Equals(DialogResult.OK) && nexusUpdateDto.NexusDownloadInfo != null)
            {
                // The method returns true at once, while the EULA, download and messages run on
                // this thread afterwards.
                Thread thread = new Thread(param =>
                {
                    DownloadAndInstallNexus(nexusUpdateDto, systemState);
                });
                thread.SetApartmentState(ApartmentState.STA); //Dialoge (Save-Dialog) funktionieren im asynchronen Thread oder Task nicht. Hier wird erzwungen, dass sie im ST-Thread laufen
                thread.Start();
                return true;
            }
            if (!dialogResult.Equals(DialogResult.OK) || nexusUpdateDto.UpdateRequired)
            {
                // Declining a required update, or a message with nothing to download, ends the
                // application. So does a required update with nothing to download, whose forms
                // stay hidden.
                if (nexusUpdateDto.UpdateRequired || nexusUpdateDto.NexusDownloadInfo == null)
                {
                    Exit();
                    return true;
                }
            }

            // Only an optional message stores the date, which suppresses it until the next day; a
            // required one is shown on every call.
            if (!nexusUpdateDto.UpdateRequired)
            {
                SetNexusMessageDate(DateTime.Now);
            }
            return false;
        }

        /// <summary>
        /// Returns true when the stored ticks fall on today or a later day and the update is
        /// optional. A missing or non-numeric value returns false, so the message is shown.
        /// Example: ticks from yesterday evening give a Date before today, so the result is false.
        /// </summary>
        protected virtual bool IsUpdateMessageTimeToday(NexusUpdateDto nexusUpdateDto)
        {
            string nexusMessageDateTicks = GetNexusMessageDate();
            long ticks;
            if (nexusMessageDateTicks != null && long.TryParse(nexusMessageDateTicks, out ticks))
            {
                //Wenn die gespeicherte Nachricht den heutigen Tag hat, soll sie nicht nochmals angezeigt werden.
                DateTime nexusMessageDate = new DateTime(ticks);
                if (DateTime.Now.Date <= nexusMessageDate.Date && !nexusUpdateDto.UpdateRequired)
                {
                    //die Nachricht hat heute schon angezeigt.
                    return true;
                }
            }
            return false;
        }


        protected virtual string GetNexusMessageDate()
        {
            return SettingPersistence.GetValue(NEXUS_MESSAGE_DATE, null) as string;
        }

        protected virtual void SetNexusMessageDate(DateTime date)
        {
            SettingPersistence.SetValue(NEXUS_MESSAGE_DATE, DateTime.Now.Ticks);
        }

        /// <summary>
        /// Uses the DTO's own title, text and button labels; callers treat only DialogResult.OK as
        /// acceptance.
        /// </summary>
        private DialogResult ShowMessageDialog(NexusUpdateDto nexusUpdateDto)
        {
            return
                messageBox.ShowModal(null, nexusUpdateDto.UpdateMessage.Message, nexusUpdateDto.UpdateMessage.Title,
                    nexusUpdateDto.UpdateMessage.OkButton, nexusUpdateDto.UpdateMessage.CancelButton);
        }

        /// <summary>
        /// Runs on the STA thread. The EULA is loaded through the connector by link and size. Only
        /// OK on the EULA starts the save; any other answer exits for a required update and does
        /// nothing otherwise. Handlers are attached before StartDownload so that no event is
        /// missed.
        /// </summary>
        private void DownloadAndInstallNexus(NexusUpdateDto nexusUpdateDto, NexusCheckSystemState systemState)
        {
            if (FrmNexusEula.ShowModal(
                GetConnector().LoadNexusEula(nexusUpdateDto.NexusDownloadInfo.Eula.Link,
                    nexusUpdateDto.NexusDownloadInfo.Eula.Size)).Equals(DialogResult.OK))
            {
                NexusDownloadProvider provider = new NexusDownloadProvider(nexusUpdateDto);
                provider.SaveError += ShowSaveErrorMsg;

                provider.DownloadEnded +=
                    (downloadInfo, successful, path) =>
                    {
                        HandleDownloadResult(nexusUpdateDto, downloadInfo, successful, path, systemState);
                    };
                provider.DownloadCanceled += () => { DownloadCanceled(nexusUpdateDto); };
                provider.StartDownload();
            }
            else if (nexusUpdateDto.UpdateRequired)
            {
                Exit();
            }
        }

        /// <summary>
        /// Cancelling the save ends the application only for a required update; for an optional one
        /// the flow simply stops.
        /// </summary>
        private void DownloadCanceled(NexusUpdateDto nexusUpdate)
        {
            if (nexusUpdate.UpdateRequired)
            {
                Exit();
            }
        }

        /// <summary>
        /// Returns an empty string, not null, when no installed version is found.
        /// </summary>
        public string GetVersionString()
        {
            var version = nexusInstallationFinder.GetInstalledVersion();
            if (version == null)
            {
                return "";
            }
            return version.ToString();
        }

        /// <summary>
        /// Raised for an existing or unwritable path; it never exits, even for a required update.
        /// </summary>
        private void ShowSaveErrorMsg()
        {
            messageBox.ShowModal(null,
                "Bitte wählen Sie einen anderen Speicherort und stellen Sie dabei sicher, dass Sie" +
                "\r\n\r\n- die Berechtigung zum Schreiben besitzen," +
                "\r\n- einen gültigen Dateinamen gewählt haben und" + "\r\n- keine bereits existierende Datei auswählen." +
                "\r\n\r\nWenden Sie sich bei Fragen bitte an Ihren IT-Verantwortlichen.",
                "Fehler bei der Speicherung", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Only a matching hash reports the download to the connector's count link, along with the
        /// system state; a mismatch shows the error message instead.
        /// </summary>
        private void HandleDownloadResult(NexusUpdateDto nexusUpdate, NexusDownloadInfoDto downloadInfo,
            bool successful, string path, NexusCheckSystemState systemState)
        {
            if (successful)
            {
                GetConnector().CountDownload(downloadInfo.DownloadCountLink, systemState);
                ShowDownloadSuccessfulMsg(nexusUpdate, path);
            }
            else
            {
                ShowDownloadErrorMsg(nexusUpdate);
            }
        }

        private void ShowDownloadErrorMsg(NexusUpdateDto nexusUpdate)
        {
            var result = messageBox.ShowModal(null,
                "Die Datei konnte nicht erfolgreich heruntergeladen werden." + "\r\n\r\n" +
                "Wenden Sie sich bei Fragen bitte an Ihren IT-Verantwortlichen.", "Fehler bei der Speicherung",
                MessageBoxButtons.OK, MessageBoxIcon.Error);
            if (result.Equals(DialogResult.OK) && nexusUpdate.UpdateRequired)
            {
                Exit();
            }
        }

        private void ShowDownloadSuccessfulMsg(NexusUpdateDto nexusUpdate, string path)
        {
            var result = messageBox.ShowModal(null,
                "Die Installationsdatei wurde gespeichert." + "\r\n\r\n" + "1. Bitte deinstallieren Sie " +
                "zunächst eine ggf. vorhandene Version von Nexus Personal." +
                "\r\n" + "2. Installieren Sie dann die heruntergeladene Version von Nexus Personal. " + "Sie finden die " +
                "Installationsdatei unter: " + path + "\r\n\r\n" +
                "Für die Installation sind Administratorrechte notwendig. " + "Bitte wenden Sie sich an Ihren IT-Verantwortlichen."
                , "Nexus wurde erfolgreich gespeichert", MessageBoxButtons.OK, MessageBoxIcon.Information);

            if (result.Equals(DialogResult.OK) && nexusUpdate.UpdateRequired)
            {
                Exit();
            }
        }

        /// <summary>
        /// GetConnector and Exit are virtual, so a subclass can override both.
        /// </summary>
        protected virtual SignatureConnector GetConnector()
        {
            return SigPrintApp.GetConnector<SignatureConnector>();
        }

        /// <summary>
        /// Application.Exit asks the message loops to end and then returns, so the code after each
        /// call to Exit still runs.
        /// </summary>
        protected virtual void Exit()
        {
            Application.Exit();
        }
    }
}
