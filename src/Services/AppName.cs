/*
 * Reads the product name and version from the Windows Forms application metadata and combines them
 * into the display text used in dialogs and titles.
 */
namespace RalnoBex.Services {

  public class AppName {
    
    public static string GetProductName() {
      return System.Windows.Forms.Application.ProductName;
    }

    public static string GetProductVersion(int parts) {
      return System.Version.Parse(System.Windows.Forms.Application.ProductVersion).ToString(parts);
    }

    public static string GetProductNameWithVersion() {
      return AppName.GetProductName() + " " + AppName.GetProductVersion(2);
    }

  }

}
