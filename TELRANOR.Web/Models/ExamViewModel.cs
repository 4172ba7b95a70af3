using System;

namespace TELRANOR.Web.Models
{
    public class ExamViewModel
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public int NumberTest { get; set; }

        public int Time { get; set; }

        public string CreateBy { get; set; }

        public DateTime? CreateDate { get; set; }

        public bool Active { get; set; }
    }
}
