/*
 * Setup file download details: link, size in bytes, hash text and file name.
 */
using System;

namespace RalnoBex.Connector.Dtos.Sig.Nexus
{
    public class SetupInfoDto
    {
        public Uri Link { get; set; }
        public int Size { get; set; }
        public String Hash { get; set; }
        public string FileName { get; set; }
    }
}
