// Stand-in for DevExpress XtraPrinting (DevExpress.XtraPrinting.PdfExportOptions), which is not served here:
// the member that ScoreController sets.
namespace DevExpress.XtraPrinting
{
    public class PdfExportOptions
    {
        /// <summary>The PDF asks its viewer to open the print dialog when it is opened.</summary>
        public bool ShowPrintDialogOnOpen { get; set; }
    }
}
