using System;

namespace TELRANOR.Web.Models
{
    public class ScholasticViewModel
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public DateTime FromTime { get; set; }

        public DateTime ToTime { get; set; }
    }
}
