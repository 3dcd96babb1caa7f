using System;
using System.IO;
using System.Windows.Forms;
using PdfiumViewer;
using RalnoBex.Connector;
using RalnoBex.Connector.Dtos;

namespace RalnoBex.Services
{
    /// <summary>
    /// Reads a signed start link into its parameters; throws ArgumentException for an invalid link.
    /// </summary>
    public interface IEuzParametersReader
    {
        EuzParameters ReadLink(string encodedSignedLink);
    }

    /// <summary>
    /// Opens a link in the system's browser.
    /// </summary>
    public interface LinkOpener
    {
        void Open(Uri link);
    }

    /// <summary>
    /// Shows message boxes; the button texts of ShowModal/ShowError map to OK (first) and Cancel (second).
    /// </summary>
    public interface MessageBoxProvider
    {
        DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon);
        DialogResult ShowModal(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon);
        DialogResult ShowModal(IWin32Window owner, string text, string caption, string btnText1, string btnText2);
        DialogResult ShowError(IWin32Window owner, string text, string caption, string btnText1, string btnText2);
    }

    public interface PdfParser
    {
        PdfDocument Parse(Stream stream);
    }

    /// <summary>
    /// Evaluates the server's installation advice; true means the application is about to close.
    /// </summary>
    public interface VersionService<T, S>
    {
        bool EvaluateInstallationRecommendations(T recommendations, S additionalData);
    }

    public interface ClientVersionService : VersionService<ClientUpdateDto, object>
    {
        string GetVersionString();
        void NotifyUserAboutIncompatibleClient(IncompatibleClientException exception);
    }

    public interface NexusVersionService
    {
        string GetVersionString();
    }
}
