using System.IO;
using System.Web;

namespace TELRANOR.Web.Infrastructure.Core
{
    /// <summary>A file on the server's disk handed to code that takes an uploaded file (the files of an imported zip).</summary>
    public class PostedFile : HttpPostedFileBase
    {
        private readonly string path;
        private Stream stream;

        public PostedFile(string path)
        {
            this.path = path;
        }

        public override string FileName
        {
            get { return Path.GetFileName(path); }
        }

        public override int ContentLength
        {
            // Reads the size from disk on every call and casts it to int to match the base
            // property.
            get { return (int)new FileInfo(path).Length; }
        }

        public override Stream InputStream
        {
            // Opens the file on first read and caches it, so later reads share one stream and its
            // position.
            get { return stream ?? (stream = File.OpenRead(path)); }
        }
    }
}
