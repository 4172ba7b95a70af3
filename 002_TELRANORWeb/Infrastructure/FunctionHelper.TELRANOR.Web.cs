using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace TELRANOR.Web
{
    public static partial class FunctionHelper
    {
        /// <summary>The folder where files opened on this machine are copied (the user's documents folder when missing).</summary>
        public static string folderSave = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        /// <summary>The text of an HTML content without its tags, cut to length characters.</summary>
        public static string GetTeaserFromContent(string content, int length)
        {
            var text = Regex.Replace(content ?? "", "<[^>]*>", " ");
            text = Regex.Replace(text, @"\s+", " ").Trim();
            return text.Length > length ? text.Substring(0, length) : text;
        }

        /// <summary>The text without Vietnamese diacritics ("không" gives "khong", "đúng" gives "dung").</summary>
        public static string RemoveUnicode(string text)
        {
            var builder = new StringBuilder();
            foreach (var c in (text ?? "").Normalize(NormalizationForm.FormD))
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark) builder.Append(c);
            }
            return builder.ToString().Normalize(NormalizationForm.FormC).Replace('đ', 'd').Replace('Đ', 'D');
        }
    }
}
