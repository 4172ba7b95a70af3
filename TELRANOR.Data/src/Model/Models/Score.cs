/*
 * Maps one student's marks for one course, grade and Scholastic period to Scores. Code, FullName
 * and BirthDay are stored on the row itself next to StudentId, not read from Student. Every point
 * column is a nullable decimal, so a mark not yet entered stays null instead of becoming 0.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using TELRANOR.Model.Abstract;

namespace TELRANOR.Model.Models
{
    [Table("Scores")]
    public class Score : Auditable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }

        public int ScholasticId { get; set; }

        public int GradeId { get; set; }

        public int CourseId { get; set; }

        public int StudentId { get; set; }

        /// <summary>
        /// Type takes TypeScore's constants: HK1 = 1, HK2 = 2, CN = 3.
        /// </summary>
        public int Type { get; set; }

        public string Code { get; set; }

        public string FullName { get; set; }

        public DateTime BirthDay { get; set; }

        public decimal? PointDDGTXOne { get; set; }

        public decimal? PointDDGTXTwo { get; set; }

        public decimal? PointDDGTXThree { get; set; }

        public decimal? PointDDGTXFour { get; set; }

        public decimal? PointDDGTXFive { get; set; }

        public decimal? PointDDGGK { get; set; }

        public decimal? PointDDGCK { get; set; }

        public decimal? PointDTBMHK { get; set; }

        [ForeignKey("CourseId")]
        public virtual Course Course { get; set; }

        [ForeignKey("GradeId")]
        public virtual Grade Grade { get; set; }
    }
}
