/*
 * Describes one item to push to a device destination, whose bytes come from a local file, a
 * binary-serialized object or a caller's stream. Each of the three constructors sets the
 * destination, the flags, an HTML-decoded display name and filesize, which is the file's length or
 * the stream's length.
 */
using SharpAdbClient;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace Assembly_CSharp
{
    public class M360DevicePush
    {
        public string file_source;

        public string file_destination;

        public string display_name;

        /// <summary>
        /// Set by the object and stream constructors; the file constructor leaves it null and sets
        /// file_source instead.
        /// </summary>
        public Stream data_stream;

        public long filesize;

        public bool force_copy;

        public bool ignore_verification;

        public M360DevicePush(string file_source, string file_destination, string display_name, bool force_copy = false, bool ignore_verification = false)
        {
            this.file_source = file_source;
            this.file_destination = file_destination;
            this.display_name = Program.html_decode(display_name);
            // FileInfo.Length throws if file_source does not exist, so the file must be present
            // when the push is created.
            this.filesize = new FileInfo(file_source).Length;
            this.force_copy = force_copy;
            this.ignore_verification = ignore_verification;
        }

        public M360DevicePush(dynamic serializable_dat, string file_destination, string display_name, bool force_copy = false, bool ignore_verification = false)
        {
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            binaryFormatter.Binder = new MyBinder();
            this.data_stream = new MemoryStream();
            binaryFormatter.Serialize(this.data_stream, serializable_dat);
            // Serialize leaves the position at the end, so the stream is rewound before anyone
            // reads it.
            this.data_stream.Seek(0L, SeekOrigin.Begin);
            this.file_destination = file_destination;
            this.display_name = Program.html_decode(display_name);
            this.filesize = this.data_stream.Length;
            this.force_copy = force_copy;
            this.ignore_verification = ignore_verification;
        }

        public M360DevicePush(Stream data_stream, string file_destination, string display_name, bool force_copy = false, bool ignore_verification = false)
        {
            this.data_stream = data_stream;
            // The caller's stream must be seekable, and it is rewound to its start.
            this.data_stream.Seek(0L, SeekOrigin.Begin);
            this.file_destination = file_destination;
            this.display_name = Program.html_decode(display_name);
            this.filesize = this.data_stream.Length;
            this.force_copy = force_copy;
            this.ignore_verification = ignore_verification;
        }
    }
}
