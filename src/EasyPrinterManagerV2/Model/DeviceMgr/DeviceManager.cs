using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EasyPrinterManagerV2.Model.Common;

namespace EasyPrinterManagerV2.Model.DeviceMgr
{
    /// <summary>
    /// Keeps the list of the printers of this computer and the current one.
    /// </summary>
    public static class DeviceManager
    {
        #region Events
        public static event DeviceListChangedEventHandler DeviceListChanged;
        public static event AllDevicesInitializedEventHandler AllDeviceInitialized;
        /// <summary>
        /// Raised with the new current device as sender.
        /// </summary>
        public static event CurrentDeviceChangedEventHandler CurrentDeviceChanged;
        #endregion

        #region Members
        /// <summary>
        /// Held while the device list is rebuilt or read.
        /// </summary>
        public static readonly object DeviceListLock = new object();
        private static List<Device> _devices = new List<Device>();
        private static Device _currentDevice;
        #endregion

        #region Properties
        public static bool IsDeviceListInitialized { get; private set; }

        public static int DeviceCount
        {
            get { return _devices.Count; }
        }

        public static Device CurrentDevice
        {
            get { return _currentDevice; }
        }
        #endregion

        #region Methods

        public static void InitializeDeviceList(bool notify)
        {
            InitializeDeviceList(null, notify);
        }

        /// <summary>
        /// Rebuilds the list with a device for each printer, in the printers' name order. The
        /// device on the given port becomes current, else the first one.
        /// </summary>
        /// <param name="port">The port of the device to make current</param>
        /// <param name="notify">Whether <see cref="DeviceListChanged"/> is raised</param>
        public static void InitializeDeviceList(string port, bool notify)
        {
            lock (DeviceListLock)
            {
                _devices = Printers.GetPorts().Select(p => new Device(p)).ToList();
                _currentDevice = _devices.FirstOrDefault(d => d.DeviceIdentifier.CommunicationPort == port) ?? _devices.FirstOrDefault();
                IsDeviceListInitialized = true;
            }
            if (notify && DeviceListChanged != null)
            {
                DeviceListChanged(null, new DeviceListChangedEventArgs(DeviceListChangedEventArgs.DeviceListChangedAction.CREATE));
            }
        }

        public static IEnumerator GetEnumerator()
        {
            return _devices.GetEnumerator();
        }

        public static int GetIndex(Device device)
        {
            return _devices.IndexOf(device);
        }

        /// <summary>
        /// Makes the device current; <see cref="CurrentDeviceChanged"/> is raised only when the
        /// current device changes.
        /// </summary>
        public static void SetCurrentDevice(Device device)
        {
            if (device == _currentDevice)
            {
                return;
            }
            _currentDevice = device;
            if (CurrentDeviceChanged != null)
            {
                CurrentDeviceChanged(device, new CurrentDeviceChangedEventArgs());
            }
        }

        /// <summary>
        /// On a worker thread, initializes each device not yet initialized, then raises
        /// <see cref="AllDeviceInitialized"/>.
        /// </summary>
        public static void InitializeDevicesInBackground()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    Device[] devices;
                    lock (DeviceListLock)
                    {
                        devices = _devices.ToArray();
                    }
                    foreach (Device device in devices.Where(d => !d.IsInitializationCompleted))
                    {
                        device.Initialize();
                    }
                    if (AllDeviceInitialized != null)
                    {
                        AllDeviceInitialized(null, new AllDevicesInitializedEventArgs());
                    }
                }
                catch (Exception e)
                {
                    LOG.Error(e);
                }
            });
        }

        #endregion
    }
}
