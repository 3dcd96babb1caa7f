using System.Management;

namespace RalnoBex.PrintSpool
{
    public class PrintPropertyPipe : PropertyPipe
    {
        public string GetProperty(PropertyDataCollection properties, string key)
        {
            // A missing key or a null value both give an empty string. The indexer throws for a
            // missing key.
            PropertyData data;
            try
            {
                data = properties[key];
            }
            catch (ManagementException)
            {
                return "";
            }
            if (data?.Value == null)
            {
                return "";
            }
            return data.Value.ToString();
        }
    }
}
