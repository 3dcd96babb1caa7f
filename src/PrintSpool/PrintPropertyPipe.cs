using System.Management;

namespace RalnoBex.PrintSpool
{
    public class PrintPropertyPipe : ProptertyPipe
    {
        public string GetProperty(PropertyDataCollection properties, string key)
        {
            // A missing key or a null value both give an empty string.
            PropertyData data = properties[key];
            if (data?.Value == null)
            {
                return "";
            }
            return data.Value.ToString();
        }
    }
}
