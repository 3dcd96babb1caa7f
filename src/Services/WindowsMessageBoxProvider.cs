/*
 * Shows either standard WinForms message boxes or FrmMessageBox dialogs with two labelled buttons.
 * All modal variants go through the static ShowModal(owner, func). That method picks the last open
 * form as owner when none is given, runs the dialog on the owner's thread through Invoke when
 * needed, and then brings the owner to the front. Each modal dialog logs its caption, text and
 * answer at debug level.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using RalnoBex.Forms;
using log4net;

namespace RalnoBex.Services
{
    public class WindowsMessageBoxProvider : MessageBoxProvider
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(WindowsMessageBoxProvider));

        /// <summary>
        /// Unlike the other methods, this shows the box on the calling thread, with no owner,
        /// logging or bring-to-front.
        /// </summary>
        public DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }

        public DialogResult ShowModal(IWin32Window owner, string text, string caption, MessageBoxButtons buttons,
            MessageBoxIcon icon)
        {
            return ShowModalStatic(owner, text, caption, buttons, icon);
        }

        public DialogResult ShowModal(IWin32Window owner, string text, string caption, string btnText1, string btnText2)
        {
            Func<DialogResult> showMessageBox = () =>
            {
                log.Debug("Dialog: " + caption + " - " + text);
                DialogResult dialogResult = FrmMessageBox.ShowModal(text, caption, btnText1, btnText2);
                log.Debug(String.Format("Antwort: {0}", dialogResult));
                return dialogResult;
            };
            return ShowModal(owner, showMessageBox);
        }

        public DialogResult ShowError(IWin32Window owner, string text, string caption, string btnText1, string btnText2)
        {
            Func<DialogResult> showMessageBox = () =>
            {
                log.Debug("Dialog: " + caption + " - " + text);
                DialogResult dialogResult = FrmMessageBox.ShowError(text, caption, btnText1, btnText2);
                log.Debug(String.Format("Antwort: {0}", dialogResult));
                return dialogResult;
            };
            return ShowModal(owner, showMessageBox);
        }

        public static DialogResult ShowModal(IWin32Window owner, Func<DialogResult> showMessageBox)
        {
            // With no owner and no open forms, the owner stays null and the dialog runs on the
            // calling thread.
            if (owner == null && Application.OpenForms.Count > 0)
            {
                owner = Application.OpenForms[Application.OpenForms.Count - 1];
            }

            Form ownerForm = owner as Form;

            DialogResult dialogResult;
            ISynchronizeInvoke isi = owner as ISynchronizeInvoke;
            // InvokeRequired is true off the owner's creating thread. Invoke then blocks until the
            // dialog closes there, and its boxed result is cast back to DialogResult.
            if (isi != null && isi.InvokeRequired)
            {
                dialogResult = (DialogResult) isi.Invoke(showMessageBox, new object[] { });
            }
            else
            {
                dialogResult = showMessageBox();
            }

            // Only a Form owner is brought to the front; any other IWin32Window serves only for
            // thread routing.
            if (ownerForm != null)
            {
                Tools.BringWindowToFront(ownerForm);
            }

            return dialogResult;
        }

        /// <summary>
        /// This static entry point always leaves it to ShowModal to choose the owner.
        /// </summary>
        public static DialogResult ShowModal(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return ShowModalStatic(null, text, caption, buttons, icon);
        }

        private static DialogResult ShowModalStatic(IWin32Window owner, string text, string caption,
            MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            Func<DialogResult> showMessageBox = () =>
            {
                log.Debug("Dialog: " + caption + " - " + text);
                var dialogResult = MessageBox.Show(text, caption, buttons, icon, MessageBoxDefaultButton.Button1);
                log.Debug(String.Format("Antwort: {0}", dialogResult));
                return dialogResult;
            };
            return ShowModal(owner, showMessageBox);
        }
    }
}
