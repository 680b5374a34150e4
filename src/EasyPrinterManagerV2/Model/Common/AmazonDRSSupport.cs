using System;
using System.Configuration;
using System.Text;
using EasyPrinterManagerV2.Model.DeviceMgr;

namespace EasyPrinterManagerV2.Model.Common
{
    /// <summary>
    /// The reordering service, with which a printer may be registered to reorder its supplies.
    /// </summary>
    public static class AmazonDRSSupport
    {
        public enum AmazonDRSRegistration
        {
            REGISTERED,
            NOTREGISTERED,
            NOTSUPPORTED
        }

        /// <summary>
        /// Whether the service is used; read from the appSettings of App.config.
        /// </summary>
        public static bool isAmazonDRSEnabled = Convert.ToBoolean(ConfigurationManager.AppSettings["isAmazonDRSEnabled"]);

        /// <summary>
        /// Asks the device's printer whether it is registered with the service and writes its
        /// answer into the status.
        /// </summary>
        /// <param name="device">The device to ask</param>
        /// <param name="status">Receives the printer's answer</param>
        /// <returns>NOTSUPPORTED when the printer reports no registration or is offline</returns>
        public static AmazonDRSRegistration GetAmazonDRSRegisteredInfo(ref Device device, StringBuilder status)
        {
            PrinterInfo printer = Printers.GetPrinter(device.DeviceIdentifier.CommunicationPort);
            if (printer == null || !printer.IsOnline || printer.IsDRSRegistered == null)
            {
                return AmazonDRSRegistration.NOTSUPPORTED;
            }
            AmazonDRSRegistration result = printer.IsDRSRegistered.Value ? AmazonDRSRegistration.REGISTERED : AmazonDRSRegistration.NOTREGISTERED;
            status.Append(result);
            return result;
        }
    }
}
