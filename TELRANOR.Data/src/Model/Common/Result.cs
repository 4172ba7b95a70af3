/*
 * Holds an outcome: a Status flag, a numeric or string key, and the Notication text.
 */
namespace TELRANOR.Model.Common
{
    public class Result
    {
        public bool Status { get; set; }

        public int ID { get; set; }

        public string IDString { get; set; }

        public string Notication { get; set; }
    }
}
