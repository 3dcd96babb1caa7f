using System;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;
using System.Web;

namespace RalnoBex
{
    /// <summary>
    /// Offsets (cm) and scale (%) applied when a page is drawn, and the text form in which the
    /// chosen printer is saved: printer name, paper size and duplex.
    /// </summary>
    public class CustomPrinterSettings
    {
        public CustomPrinterSettings(float horizontalOffset, float verticalOffset, int scale)
        {
            HorizontalOffset = horizontalOffset;
            VerticalOffset = verticalOffset;
            Scale = scale;
        }

        /// <summary>
        /// The offsets and scale saved under the prefix by FrmPrintSettings.
        /// </summary>
        public static CustomPrinterSettings Load(string prefix)
        {
            return new CustomPrinterSettings(
                Convert.ToSingle(SettingPersistence.LoadSetting("horizontalOffset" + prefix)),
                Convert.ToSingle(SettingPersistence.LoadSetting("verticalOffset" + prefix)),
                SettingPersistence.LoadScale(prefix));
        }

        public float HorizontalOffset { get; }
        public float VerticalOffset { get; }
        public int Scale { get; }

        public static string EncodePrinterSettings(PrinterSettings settings)
        {
            return "printer=" + HttpUtility.UrlEncode(settings.PrinterName)
                + "&paper=" + HttpUtility.UrlEncode(settings.DefaultPageSettings.PaperSize.PaperName)
                + "&duplex=" + ((int)settings.Duplex).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A paper size the printer no longer offers keeps the printer's default.
        /// </summary>
        public static PrinterSettings DecodePrinterSettings(string encoded)
        {
            var values = HttpUtility.ParseQueryString(encoded);
            var settings = new PrinterSettings { PrinterName = values["printer"] };
            var paper = settings.PaperSizes.Cast<PaperSize>().FirstOrDefault(p => p.PaperName == values["paper"]);
            if (paper != null)
            {
                // Mono leaves paper sizes it does not recognise, A4 among them, as Custom; the name tells the kind.
                if (paper.Kind == PaperKind.Custom && Enum.TryParse(paper.PaperName, out PaperKind kind))
                {
                    paper.RawKind = (int)kind;
                }
                settings.DefaultPageSettings.PaperSize = paper;
            }
            if (int.TryParse(values["duplex"], out int duplex) && Enum.IsDefined(typeof(Duplex), duplex))
            {
                settings.Duplex = (Duplex)duplex;
            }
            return settings;
        }
    }
}
