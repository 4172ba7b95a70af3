/*
 * Builds a whole-year score sheet in code. A header band holds three labels above a column-title
 * row, and a detail band holds a single table with one row per student, in list order.
 */
using System.Collections.Generic;
using DevExpress.XtraReports.UI;
using TELRANOR.Web.Models;

namespace TELRANOR.Web.Report
{
    /// <summary>Bảng điểm cả năm của một lớp, một môn: trung bình học kỳ I, học kỳ II và cả năm.</summary>
    public class rptScoreCN : XtraReport
    {
        /// <summary>
        /// Seven widths, one for each header title and each row text, so the two separate tables
        /// line up.
        /// </summary>
        private static readonly float[] Widths = { 30, 80, 170, 70, 55, 55, 60 };

        public rptScoreCN(List<ScoreViewModel> data, string manageBy, string school, string course, string grade)
        {
            var header = new ReportHeaderBand();
            header.Controls.Add(new XRLabel { Text = manageBy });
            header.Controls.Add(new XRLabel { Text = school });
            header.Controls.Add(new XRLabel { Text = "BẢNG ĐIỂM CẢ NĂM - Môn: " + course + " - " + grade });
            header.Controls.Add(ReportTable.Table(new[] { ReportTable.Row(Widths, "STT", "Mã học sinh", "Họ và tên", "Ngày sinh", "TBM HK I", "TBM HK II", "TBM cả năm") }));
            var rows = new List<XRTableRow>();
            for (var i = 0; i < data.Count; i++)
            {
                var x = data[i];
                // The three average columns show PointDDGGK, PointDDGCK and PointDTBMHK in that
                // order; numbering starts at 1.
                rows.Add(ReportTable.Row(Widths, (i + 1).ToString(), x.Code, x.FullName, x.BirthDay.ToString("dd/MM/yyyy"), ReportTable.Point(x.PointDDGGK), ReportTable.Point(x.PointDDGCK), ReportTable.Point(x.PointDTBMHK)));
            }
            var detail = new DetailBand();
            detail.Controls.Add(ReportTable.Table(rows));
            Bands.Add(header);
            Bands.Add(detail);
        }
    }
}
