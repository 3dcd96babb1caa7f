/*
 * Placeholder File of size 1 with no download location, whose Save writes one byte of value 1.
 */
using System.IO;

namespace RalnoBex.Model
{
    public class DummyFile : File
    {
        public DummyFile() : base(1, null)
        {
        }

        public override void Save(Stream stream)
        {
            stream.Write(new byte[] { 1 }, 0, 1);
        }
    }
}
