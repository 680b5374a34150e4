namespace EasyPrinterManagerV2.Model.DeviceMgr
{
    /// <summary>
    /// Identifies a device by the port it is attached to.
    /// </summary>
    public class DeviceIdentifier
    {
        public string CommunicationPort { get; set; }
    }

    /// <summary>
    /// What the device reports about itself.
    /// </summary>
    public class DeviceCapability
    {
        public CapabilityData CapabilityData { get; set; }
    }

    public class CapabilityData
    {
        public string DeviceName { get; set; }
        public bool IsDeviceNameAvailable { get; set; }
        public string MDL { get; set; }
        public bool IsColor { get; set; }
    }

    /// <summary>
    /// The image, toner levels and order-supplies address read from the device.
    /// </summary>
    public class DeviceInfomation
    {
        #region Members
        private readonly TonerItem _tonerItem;
        private readonly string _orderSuppliesURL;
        #endregion

        public DeviceInfomation(byte[] deviceImage, TonerItem tonerItem, string orderSuppliesURL)
        {
            DeviceImage = deviceImage;
            _tonerItem = tonerItem;
            _orderSuppliesURL = orderSuppliesURL;
        }

        /// <summary>
        /// Gets the picture of the device, or null when it has none.
        /// </summary>
        public byte[] DeviceImage { get; private set; }

        public TonerItem GetTonerItem()
        {
            return _tonerItem;
        }

        public string GetOrderSuppliesURL()
        {
            return _orderSuppliesURL;
        }
    }
}
