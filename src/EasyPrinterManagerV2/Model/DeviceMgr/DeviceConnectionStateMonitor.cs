using System;
using System.Threading;
using EasyPrinterManagerV2.Model.Common;

namespace EasyPrinterManagerV2.Model.DeviceMgr
{
    /// <summary>
    /// Holds the connection state of a device. Once the device is initialized it checks the
    /// printer at a fixed interval, and when the state changes the device reads the printer again.
    /// </summary>
    public class DeviceConnectionStateMonitor
    {
        public enum State
        {
            ONLINE,
            OFFLINE
        }

        #region Members
        private const int CheckInterval = 2000;
        private readonly Device _device;
        private Timer _timer;
        #endregion

        #region Properties
        public State CurrentState { get; internal set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor to create <see cref="DeviceConnectionStateMonitor"/> objects
        /// </summary>
        /// <param name="device">The device whose printer is watched</param>
        public DeviceConnectionStateMonitor(Device device)
        {
            _device = device;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the state of the printer; one the stand-in no longer lists is OFFLINE.
        /// </summary>
        internal static State GetState(PrinterInfo printer)
        {
            return printer != null && printer.IsOnline ? State.ONLINE : State.OFFLINE;
        }

        /// <summary>
        /// Starts checking the printer at a fixed interval.
        /// </summary>
        internal void Start()
        {
            _timer = new Timer(new TimerCallback(CheckState), null, CheckInterval, CheckInterval);
        }

        private void CheckState(object timerState)
        {
            try
            {
                if (GetState(Printers.GetPrinter(_device.DeviceIdentifier.CommunicationPort)) != CurrentState)
                {
                    _device.Update();
                }
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        #endregion
    }
}
