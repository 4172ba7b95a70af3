using System.Collections.Generic;
using TELRANOR.Web.Models;

namespace Data.Utility
{
    /// <summary>Questions of one level in a printed test, with their total point.</summary>
    public class LevelQuestionGlobal
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public int TypeId { get; set; }

        public string TypeName { get; set; }

        public decimal Point { get; set; }

        public int DisplayOrder { get; set; }

        public List<QuestionViewModel> Questions { get; set; }

        public int TypeScore { get; set; }
    }
}
