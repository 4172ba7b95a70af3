using System.Collections.Generic;
using TELRANOR.Web.Models;

namespace Data.Utility
{
    /// <summary>Questions of one type in a printed test, with their total point.</summary>
    public class TypeQuestionGlobal
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public bool Choice { get; set; }

        public decimal Point { get; set; }

        public int DisplayOrder { get; set; }

        public List<QuestionViewModel> Questions { get; set; }
    }
}
