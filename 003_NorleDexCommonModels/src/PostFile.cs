/*
 * One file part: field name, file name, raw bytes, content type and file type.
 */
using System;

namespace NorleDex.Common.Models
{
    public class PostFile
    {
        public String Name { get; set; }

        public String FileName { get; set; }

        public Byte[] FileBytes { get; set; }

        public String ContentType { get; set; }

        public String FileType { get; set; }
    }
}
