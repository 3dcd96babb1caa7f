/*
 * Plain holder pairing an algorithm name with raw signature bytes, with no validation.
 */
namespace RalnoBex.Model
{
    public class Signature
    {
        public string Algorithm { get; set; }
        public byte[] Value { get; set; }
    }
}
