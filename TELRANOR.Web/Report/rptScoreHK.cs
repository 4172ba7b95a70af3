/*
 * Builds a single-term score sheet in code, printed landscape. Three header labels sit above a
 * twelve-column title row, and one detail table follows with a row per student in list order.
 * Every row uses the same widths.
 */
using System.Collections.Generic;
using DevExpress.XtraReports.UI;
using TELRANOR.Model.Models;
using TELRANOR.Web.Models;

namespace TELRANOR.Web.Report
{
    /// <summary>Bảng điểm một học kỳ của một lớp, một môn.</summary>
    public class rptScoreHK : XtraReport
    {
        private static readonly float[] Widths = { 30, 80, 170, 70, 40, 40, 40, 40, 40, 50, 50, 60 };

        public rptScoreHK(List<ScoreViewModel> data, string manageBy, string school, string course, string grade)
        {
            Landscape = true;
            // Only the first row's Type picks the title. An empty list, or any type other than
            // TypeScore.HK2, gives the first-term title.
            var term = data.Count > 0 && data[0].Type == TypeScore.HK2 ? "HỌC KỲ II" : "HỌC KỲ I";
            var header = new ReportHeaderBand();
            header.Controls.Add(new XRLabel { Text = manageBy });
            header.Controls.Add(new XRLabel { Text = school });
            header.Controls.Add(new XRLabel { Text = "BẢNG ĐIỂM " + term + " - Môn: " + course + " - " + grade });
            header.Controls.Add(ReportTable.Table(new[] { ReportTable.Row(Widths, "STT", "Mã học sinh", "Họ và tên", "Ngày sinh", "TX1", "TX2", "TX3", "TX4", "TX5", "GK", "CK", "TBM") }));
            var rows = new List<XRTableRow>();
            for (var i = 0; i < data.Count; i++)
            {
                var x = data[i];
                // Eight mark columns follow the student's identity columns: the five PointDDGTX
                // values, then PointDDGGK, PointDDGCK and PointDTBMHK, each left blank when null.
                rows.Add(ReportTable.Row(Widths, (i + 1).ToString(), x.Code, x.FullName, x.BirthDay.ToString("dd/MM/yyyy"), ReportTable.Point(x.PointDDGTXOne), ReportTable.Point(x.PointDDGTXTwo),
                    ReportTable.Point(x.PointDDGTXThree), ReportTable.Point(x.PointDDGTXFour), ReportTable.Point(x.PointDDGTXFive), ReportTable.Point(x.PointDDGGK), ReportTable.Point(x.PointDDGCK), ReportTable.Point(x.PointDTBMHK)));
            }
            var detail = new DetailBand();
            detail.Controls.Add(ReportTable.Table(rows));
            Bands.Add(header);
            Bands.Add(detail);
        }
    }
}
