/*
 * Explicit-layout union that overlays two 32-bit words and a Data struct at offset 0, so the same
 * bytes can be read either way. adwData returns a fresh two-element array each call.
 */
using System.Runtime.InteropServices;

namespace RalnoBex.PrintSpool
{
    [StructLayout(LayoutKind.Explicit)]
    public struct PRINTER_NOTIFY_INFO_DATA_UNION
    {
        [FieldOffset(0)]
        private uint adwData0;

        [FieldOffset(4)]
        private uint adwData1;

        [FieldOffset(0)]
        public PRINTER_NOTIFY_INFO_DATA_DATA Data;

        public uint[] adwData
        {
            get { return new uint[] { adwData0, adwData1 }; }
        }
    }
}
