/*
 * Abstract base for a file with a size and an optional download URI, whose subclasses define Save.
 * Negative sizes are clamped to 0.
 */
using System;
using System.IO;

namespace RalnoBex.Model
{
    public abstract class File
    {
        public abstract void Save(Stream stream);

        public long FileSize { get; }
        public Uri DownloadLocation { get; }

        public File(long fileSize, Uri download)
        {
            FileSize = Math.Max(0, fileSize);
            DownloadLocation = download;
        }
    }
}
