using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace TELRANOR.Web
{
    public static partial class FunctionHelper
    {
        /// <summary>Strips Vietnamese diacritics: "Hà Nội" gives "Ha Noi", "đúng" gives "dung".</summary>
        public static string RemoveUnicode(string text)
        {
            // FormD splits each accented letter into a base letter plus marks, and the filter
            // drops the marks.
            var letters = text.Normalize(NormalizationForm.FormD)
                .Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark);
            // đ and Đ are letters of their own, not d with a mark, so FormD leaves them and they
            // are replaced by hand.
            return new string(letters.ToArray()).Normalize(NormalizationForm.FormC).Replace('đ', 'd').Replace('Đ', 'D');
        }

        /// <summary>The text of an HTML content without its tags, cut to length characters.</summary>
        public static string GetTeaserFromContent(string content, int length)
        {
            // Tags become spaces so that words on either side don't join. Null content gives "".
            var text = Regex.Replace(content ?? "", "<[^>]*>", " ");
            text = Regex.Replace(text, @"\s+", " ").Trim();
            return text.Length > length ? text.Substring(0, length) : text;
        }
    }
}
