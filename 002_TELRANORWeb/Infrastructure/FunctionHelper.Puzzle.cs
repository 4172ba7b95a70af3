using System.Globalization;
using System.Linq;
using System.Text;

namespace TELRANOR.Web
{
    public static partial class FunctionHelper
    {
        /// <summary>Strips Vietnamese diacritics: "Hà Nội" gives "Ha Noi", "đúng" gives "dung".</summary>
        public static string RemoveUnicode(string text)
        {
            var letters = text.Normalize(NormalizationForm.FormD)
                .Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark);
            return new string(letters.ToArray()).Normalize(NormalizationForm.FormC).Replace('đ', 'd').Replace('Đ', 'D');
        }
    }
}
