/*
 * Declares the delegates and event-argument types raised by DeviceManager and Device: the device
 * list being rebuilt, background initialization finishing, the current device changing, and a
 * device reading its printer for the first time or again.
 */
using System;

namespace EasyPrinterManagerV2.Model.DeviceMgr
{
    #region Delegates
    public delegate void DeviceListChangedEventHandler(object sender, DeviceListChangedEventArgs e);
    public delegate void AllDevicesInitializedEventHandler(object sender, AllDevicesInitializedEventArgs e);
    /// <summary>
    /// DeviceManager passes the new current device as the sender, because these arguments carry no
    /// data.
    /// </summary>
    public delegate void CurrentDeviceChangedEventHandler(object sender, CurrentDeviceChangedEventArgs e);
    public delegate void DeviceInitializationEventHandler(object sender, DeviceInitializationCompletedEventArgs e);
    public delegate void DeviceUpdateEventHandler(object sender, DeviceUpdateCompletedEventArgs e);
    #endregion

    #region Event data

    /// <summary>
    /// Tells how the device list of <see cref="DeviceManager"/> has changed.
    /// </summary>
    public class DeviceListChangedEventArgs : EventArgs
    {
        /// <summary>
        /// CREATE is the only action; InitializeDeviceList raises it after replacing the whole
        /// list, so handlers rebuild rather than patch.
        /// </summary>
        public enum DeviceListChangedAction
        {
            CREATE
        }

        public DeviceListChangedEventArgs(DeviceListChangedAction changedAction)
        {
            ChangedAction = changedAction;
        }

        public DeviceListChangedAction ChangedAction { get; private set; }
    }

    public class AllDevicesInitializedEventArgs : EventArgs
    {
    }

    public class CurrentDeviceChangedEventArgs : EventArgs
    {
    }

    public class DeviceInitializationCompletedEventArgs : EventArgs
    {
    }

    public class DeviceUpdateCompletedEventArgs : EventArgs
    {
    }

    #endregion
}
