// Stand-in for DevExpress XtraReports (DevExpress.XtraReports.UI), which is not served here: the bands, labels and
// tables that the report classes rptScoreHK and rptScoreCN build, and XtraReport.ExportToPdf, which writes them as a
// real PDF with PdfSharpCore and Debian's DejaVu fonts (Vietnamese text).
using System;
using System.Collections.Generic;
using System.IO;
using DevExpress.XtraPrinting;
using PdfSharpCore;
using PdfSharpCore.Drawing;
using PdfSharpCore.Fonts;
using PdfSharpCore.Pdf;

namespace DevExpress.XtraReports.UI
{
    public abstract class XRControl
    {
        public string Text { get; set; }

        public float WidthF { get; set; }
    }

    public class XRLabel : XRControl
    {
    }

    public class XRTableCell : XRControl
    {
    }

    public class XRTableRow : XRControl
    {
        public List<XRTableCell> Cells { get; } = new List<XRTableCell>();
    }

    public class XRTable : XRControl
    {
        public List<XRTableRow> Rows { get; } = new List<XRTableRow>();
    }

    public abstract class Band
    {
        public List<XRControl> Controls { get; } = new List<XRControl>();
    }

    public class ReportHeaderBand : Band
    {
    }

    public class DetailBand : Band
    {
    }

    public class XtraReport
    {
        private const double Margin = 36, LineHeight = 16, FontSize = 9;

        public List<Band> Bands { get; } = new List<Band>();

        public bool Landscape { get; set; }

        public void ExportToPdf(Stream stream, PdfExportOptions options)
        {
            DejaVuFontResolver.Register();
            var document = new PdfDocument();
            var pdfOptions = new XPdfFontOptions(PdfFontEncoding.Unicode);
            var regular = new XFont("DejaVu Sans", FontSize, XFontStyle.Regular, pdfOptions);
            var bold = new XFont("DejaVu Sans", FontSize, XFontStyle.Bold, pdfOptions);
            XGraphics gfx = null;
            PdfPage page = null;
            double y = 0;
            Action newPage = () =>
            {
                gfx?.Dispose();
                page = document.AddPage();
                page.Size = PageSize.A4;
                page.Orientation = Landscape ? PageOrientation.Landscape : PageOrientation.Portrait;
                gfx = XGraphics.FromPdfPage(page);
                y = Margin;
            };
            newPage();
            foreach (var band in Bands)
            {
                var font = band is ReportHeaderBand ? bold : regular;
                foreach (var control in band.Controls)
                {
                    // Each label and each table row takes one fixed 16-point line, stacked down
                    // the page in band order, with a new page when the next line would cross the
                    // bottom margin. XtraReports instead places every control at its own location
                    // and height, which this stub has no properties for.
                    var rows = control is XRTable table ? (IEnumerable<XRControl>)table.Rows : new[] { control };
                    foreach (var row in rows)
                    {
                        if (y + LineHeight > page.Height.Point - Margin) newPage();
                        var cells = row is XRTableRow tableRow ? (IEnumerable<XRControl>)tableRow.Cells : new[] { row };
                        double x = Margin;
                        foreach (var cell in cells)
                        {
                            var width = cell.WidthF > 0 ? cell.WidthF : page.Width.Point - 2 * Margin;
                            var box = new XRect(x, y, width, LineHeight);
                            if (row is XRTableRow) gfx.DrawRectangle(XPens.Gray, box);
                            gfx.DrawString(cell.Text ?? "", font, XBrushes.Black, new XRect(x + 3, y, width - 6, LineHeight), XStringFormats.CenterLeft);
                            x += width;
                        }
                        y += LineHeight;
                    }
                }
                y += LineHeight / 2;
            }
            gfx.Dispose();
            if (options != null && options.ShowPrintDialogOnOpen)
            {
                var print = new PdfDictionary(document);
                print.Elements["/S"] = new PdfName("/JavaScript");
                print.Elements["/JS"] = new PdfString("this.print(true);");
                document.Internals.Catalog.Elements["/OpenAction"] = print;
            }
            document.Save(stream, false);
        }
    }

    internal class DejaVuFontResolver : IFontResolver
    {
        private const string Folder = "/usr/share/fonts/truetype/dejavu/";
        private static readonly object Lock = new object();

        public static void Register()
        {
            lock (Lock)
                if (!(GlobalFontSettings.FontResolver is DejaVuFontResolver))
                    GlobalFontSettings.FontResolver = new DejaVuFontResolver();
        }

        public string DefaultFontName => "DejaVu Sans";

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            return new FontResolverInfo(isBold ? "DejaVuSans-Bold" : "DejaVuSans");
        }

        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes(Folder + faceName + ".ttf");
        }
    }
}
