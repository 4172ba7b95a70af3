using System.Collections.Generic;

namespace TELRANOR.Web.Models
{
    public class ObjectReportViewModel
    {
        public List<DataReport> Data { get; set; }
    }
}
