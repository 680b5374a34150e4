namespace EasyPrinterManagerV2.Model.DeviceMgr
{
    /// <summary>
    /// One printer, known by the port it is attached to. It reads the printer when it is
    /// initialized and again whenever its connection state changes.
    /// </summary>
    public class Device
    {
        #region Events
        /// <summary>
        /// Raised when initialization has read the printer.
        /// </summary>
        public event DeviceInitializationEventHandler DeviceInitializationCompletedEvent;

        /// <summary>
        /// Raised when the device has read the printer again.
        /// </summary>
        public event DeviceUpdateEventHandler DeviceUpdateCompleteEvent;
        #endregion

        #region Properties
        public DeviceIdentifier DeviceIdentifier { get; private set; }
        public DeviceCapability Capability { get; private set; }
        public DeviceInfomation DeviceInfomation { get; private set; }
        public DeviceConnectionStateMonitor ConnectionStateMonitor { get; private set; }
        public bool IsInitializationCompleted { get; private set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor to create <see cref="Device"/> objects
        /// </summary>
        /// <param name="communicationPort">The port the printer is attached to</param>
        public Device(string communicationPort)
        {
            DeviceIdentifier = new DeviceIdentifier { CommunicationPort = communicationPort };
            Capability = new DeviceCapability();
            ConnectionStateMonitor = new DeviceConnectionStateMonitor(this);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads the printer, then starts watching its connection state.
        /// </summary>
        public void Initialize()
        {
            ReadPrinter();
            IsInitializationCompleted = true;
            if (DeviceInitializationCompletedEvent != null)
            {
                DeviceInitializationCompletedEvent(this, new DeviceInitializationCompletedEventArgs());
            }
            ConnectionStateMonitor.Start();
        }

        /// <summary>
        /// Reads the printer again; called when its connection state has changed.
        /// </summary>
        internal void Update()
        {
            ReadPrinter();
            if (DeviceUpdateCompleteEvent != null)
            {
                DeviceUpdateCompleteEvent(this, new DeviceUpdateCompletedEventArgs());
            }
        }

        /// <summary>
        /// A printer that is no longer listed keeps what was last read of it and is OFFLINE.
        /// </summary>
        private void ReadPrinter()
        {
            PrinterInfo printer = Printers.GetPrinter(DeviceIdentifier.CommunicationPort);
            if (printer != null)
            {
                Capability.CapabilityData = new CapabilityData
                {
                    DeviceName = printer.Name,
                    IsDeviceNameAvailable = !string.IsNullOrEmpty(printer.Name),
                    MDL = printer.Model,
                    IsColor = printer.IsColor
                };
                DeviceInfomation = new DeviceInfomation(printer.Image, printer.Toner, printer.OrderSuppliesURL);
            }
            ConnectionStateMonitor.CurrentState = DeviceConnectionStateMonitor.GetState(printer);
        }

        #endregion
    }
}
