using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using Ionic.Zip;
using TELRANOR.Web.Infrastructure.Core;
using TELRANOR.Web.Models.System;

namespace TELRANOR.Web
{
    /// <summary>Upload folders, document categories and types, zip reading and thumbnails of the lesson, library,
    /// document and import pages.</summary>
    public static partial class FunctionHelper
    {
        /// <summary>Folders under ~/Content/Upload/: by File.Category (0 documents, 2 lesson-plan templates), 1 for the
        /// lesson pages, 3 for the library pages.</summary>
        public static string[] nameFolder = { "Document", "Lesson", "Template", "Library" };

        /// <summary>Where opened files are copied when it exists (a second drive); otherwise the user's documents folder.</summary>
        public static string folderSave = "D:\\";

        public enum Category
        {
            TeacherPowerpoint = 2
        }

        /// <summary>The TypeLibrarys IDs.</summary>
        public enum TypeLibrary
        {
            Video = 1,
            Image = 2,
            File = 7
        }

        /// <summary>Extracts the zip into extractFolder. Returns its tree, a row per level-1 folder, level-2 folder and
        /// file, in the archive's order; filePaths gets the full paths of the extracted files.</summary>
        public static List<FileData> ReadArchiveFile(string zipPath, string extractFolder, out List<string> filePaths)
        {
            var rows = new List<FileData>();
            filePaths = new List<string>();
            string level1 = null, level2 = null;
            using (var zip = ZipFile.Read(zipPath, new ReadOptions { Encoding = Encoding.UTF8 }))
            {
                foreach (ZipEntry entry in zip.Entries)
                {
                    // Both separators are split on, so '/' and '\' paths give the same parts.
                    // Leading or doubled separators leave no empty parts.
                    var parts = entry.FileName.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
                    // An entry whose path resolves outside extractFolder, for example through
                    // "..", is skipped: it is neither extracted nor listed. So is an entry that
                    // resolves to the folder itself. The trailing separator keeps a sibling folder
                    // with the same prefix from passing.
                    if (!Path.GetFullPath(Path.Combine(extractFolder, string.Join("/", parts))).StartsWith(Path.GetFullPath(extractFolder) + Path.DirectorySeparatorChar))
                    {
                        continue;
                    }
                    // All parts of a directory entry are folders; the last part of a file entry is
                    // its name. For example, "A/B/c.txt" has 2 folders.
                    var folders = entry.IsDirectory ? parts.Length : parts.Length - 1;
                    // A row is added only when the folder differs from the one before it. The tree
                    // therefore relies on the archive keeping each folder's entries together; a
                    // folder that reappears later gets a second row.
                    if (folders >= 1 && parts[0] != level1)
                    {
                        level1 = parts[0];
                        // Reset so that a level-2 name repeated under a new level-1 folder still
                        // gets its own row.
                        level2 = null;
                        rows.Add(new FileData { FolderNameLevel1 = level1 });
                    }
                    if (folders >= 2 && parts[1] != level2)
                    {
                        level2 = parts[1];
                        rows.Add(new FileData { FolderNameLevel2 = level2 });
                    }
                    if (entry.IsDirectory)
                    {
                        continue;
                    }
                    entry.Extract(extractFolder, ExtractExistingFileAction.OverwriteSilently);
                    filePaths.Add(Path.Combine(extractFolder, string.Join("/", parts)));
                    // Files deeper than level 2 are listed by name only, under the last level-2
                    // row.
                    rows.Add(new FileData { FileName = parts.Last() });
                }
            }
            return rows;
        }

        public static List<HttpPostedFileBase> ConvertToHttpPostedFiles(List<string> filePaths)
        {
            // One PostedFile per path, in the same order.
            return filePaths.Select(x => (HttpPostedFileBase)new PostedFile(x)).ToList();
        }

        /// <summary>The image scaled to fit maxWidth x maxHeight, keeping its proportions and its format.</summary>
        public static byte[] ScaleImage(byte[] image, int maxWidth, int maxHeight)
        {
            // Bytes that are not an image make Image.FromStream throw.
            using (var input = new MemoryStream(image))
            using (var source = Image.FromStream(input))
            {
                // The smaller ratio makes both sides fit, and smaller images are enlarged. For
                // example, 1600x900 into 400x400 gives ratio 0.25 and 400x225.
                var ratio = Math.Min((double)maxWidth / source.Width, (double)maxHeight / source.Height);
                // Each side is kept at least 1 pixel, because truncation gives 0 for very thin
                // images or a zero maximum.
                using (var scaled = new Bitmap(source, Math.Max(1, (int)(source.Width * ratio)), Math.Max(1, (int)(source.Height * ratio))))
                using (var output = new MemoryStream())
                {
                    // Saved in the source's format, so a PNG stays a PNG.
                    scaled.Save(output, source.RawFormat);
                    return output.ToArray();
                }
            }
        }
    }
}
