/*
 * Shows a save dialog and lets a BeforeSave handler reject the chosen name while the dialog stays
 * open. The model is then written to the chosen file and AfterSave is raised, or SaveCanceled if
 * the user dismisses the dialog.
 */
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;

namespace RalnoBex.Services {
  public class FileSaveProvider {
    public delegate void AfterSaveDelegate(string filename);
    public delegate bool BeforeSaveDelegate(string filename);
    public delegate void SaveCanceledDelegate();

    public event AfterSaveDelegate AfterSave;
    public event BeforeSaveDelegate BeforeSave;
    public event SaveCanceledDelegate SaveCanceled;

    public FileSaveProvider() { }

    public void Save(AntragDokument dokument, string title) {
      // Presets a PDF filter, no file name and an overwrite prompt.
      this.Save(dokument, title, "PDF|*.pdf", "", true);
    }

    public void Save(Model.File model, string title, string filter, string fileName, bool overwrite) {
      SaveFileDialog saveDlg = new SaveFileDialog();
      saveDlg.OverwritePrompt = overwrite;
      saveDlg.Filter = filter;
      saveDlg.Title = title;

      saveDlg.FileOk += new CancelEventHandler((sender, e) => {
        // Cancelling FileOk keeps the dialog open so the user can choose another name.
        if(this.BeforeSave != null && !this.BeforeSave(saveDlg.FileName)) {
          e.Cancel = true;
          return;
        }
      });

      // An empty name keeps the dialog's default, and a null name throws here.
      if(fileName.Length > 0)
        saveDlg.FileName = fileName;

      if(saveDlg.ShowDialog() == DialogResult.OK) {
        // OpenFile creates or truncates the chosen file; the stream is disposed before AfterSave
        // runs.
        using (Stream stream = saveDlg.OpenFile()) {
          model.Save(stream);
        }
        
        if (this.AfterSave != null)
          this.AfterSave(saveDlg.FileName);
      }
      else {
        if (this.SaveCanceled != null)
          this.SaveCanceled();
      }
    }
  }
}
