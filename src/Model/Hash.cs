/*
 * Plain holder pairing an algorithm name with raw hash bytes, with no validation.
 */
namespace RalnoBex.Model
{
    public class Hash
    {
        public string Algorithm { get; set; }
        public byte[] Value { get; set; }
    }
}
