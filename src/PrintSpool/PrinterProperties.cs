/*
 * Carries the device ID, driver name and port name read for one printer, set once by the
 * constructor.
 */
namespace RalnoBex.PrintSpool
{
    public class PrinterProperties
    {
        public PrinterProperties(string deviceID, string driverName, string portName)
        {
            this.DeviceID = deviceID;
            this.DriverName = driverName;
            this.PortName = portName;
        }

        public string DeviceID { get; private set; }
        public string DriverName { get; private set; }
        public string PortName { get; private set; }
    }
}
