/*
 * File whose content comes from a settable Stream, and Save copies from that stream's current
 * position into the target.
 */
using System;
using System.IO;

namespace RalnoBex.Model
{
    public class StreamFile : File
    {
        public StreamFile(long fileSize, Uri download) : base(fileSize, download)
        {
        }

        public Stream Stream { get; set; }

        public override void Save(Stream stream)
        {
            Stream.CopyTo(stream);
        }
    }
}
