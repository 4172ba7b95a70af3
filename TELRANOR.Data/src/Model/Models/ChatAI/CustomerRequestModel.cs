/*
 * Plain request payload carrying one Message string; no DbSet maps it.
 */
namespace TELRANOR.Model.Models.ChatAI
{
    public class CustomerRequestModel
    {
        public string Message { get; set; }
    }
}
