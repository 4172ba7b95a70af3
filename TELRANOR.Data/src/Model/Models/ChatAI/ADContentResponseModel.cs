/*
 * Plain payload holding a list of ADContent strings; no DbSet maps it.
 */
using System.Collections.Generic;

namespace TELRANOR.Model.Models.ChatAI
{
    public class ADContentResponseModel
    {
        public List<string> ADContent { get; set; }
    }
}
