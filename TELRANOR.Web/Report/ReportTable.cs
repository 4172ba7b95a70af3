/*
 * Formats points and builds the DevExpress cells, rows and tables that the score reports are made
 * of.
 */
using System.Collections.Generic;
using System.Globalization;
using DevExpress.XtraReports.UI;

namespace TELRANOR.Web.Report
{
    /// <summary>The table rows and cells that both score-sheet reports are made of.</summary>
    internal static class ReportTable
    {
        /// <summary>
        /// Uses the invariant culture and at most two decimals, so 7.50 gives "7.5" and 8 gives
        /// "8"; null yields null.
        /// </summary>
        public static string Point(decimal? point)
        {
            return point?.ToString("0.##", CultureInfo.InvariantCulture);
        }

        public static XRTableRow Row(float[] widths, params string[] texts)
        {
            var row = new XRTableRow();
            // Widths are read by index, so there must be at least as many widths as texts.
            for (var i = 0; i < texts.Length; i++) row.Cells.Add(new XRTableCell { Text = texts[i], WidthF = widths[i] });
            return row;
        }

        public static XRTable Table(IEnumerable<XRTableRow> rows)
        {
            var table = new XRTable();
            table.Rows.AddRange(rows);
            return table;
        }
    }
}
