namespace TELRANOR.Web.Models
{
    public class StudentGradeViewModel
    {
        public int ID { get; set; }

        public int StudentId { get; set; }

        public int GradeId { get; set; }

        public bool Active { get; set; }
    }
}
