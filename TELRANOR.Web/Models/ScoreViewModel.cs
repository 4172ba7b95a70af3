using System;

namespace TELRANOR.Web.Models
{
    public class ScoreViewModel
    {
        public int ID { get; set; }

        public int ScholasticId { get; set; }

        public int GradeId { get; set; }

        public int CourseId { get; set; }

        public int StudentId { get; set; }

        public int Type { get; set; }

        public string Code { get; set; }

        public string FullName { get; set; }

        public DateTime BirthDay { get; set; }

        public decimal? PointDDGTXOne { get; set; }

        public decimal? PointDDGTXTwo { get; set; }

        public decimal? PointDDGTXThree { get; set; }

        public decimal? PointDDGTXFour { get; set; }

        public decimal? PointDDGTXFive { get; set; }

        /// <summary>
        /// rptScoreCN prints PointDDGGK, PointDDGCK and PointDTBMHK as the term I, term II and year
        /// averages; rptScoreHK prints them as GK, CK and TBM.
        /// </summary>
        public decimal? PointDDGGK { get; set; }

        public decimal? PointDDGCK { get; set; }

        public decimal? PointDTBMHK { get; set; }
    }
}
