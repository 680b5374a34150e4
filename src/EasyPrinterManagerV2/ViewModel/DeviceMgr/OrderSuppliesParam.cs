using System;
using System.Collections;
using EasyPrinterManagerV2.Model.DeviceMgr;

namespace EasyPrinterManagerV2.ViewModel.DeviceMgr
{
    /// <summary>
    /// Served by the running copy over IPC, so a second launch can hand it a device port.
    /// </summary>
    public class OrderSuppliesParam : MarshalByRefObject
    {
        /// <summary>
        /// Makes the device with the port the current device; an unknown port changes nothing.
        /// </summary>
        /// <param name="port">The communication port of the device</param>
        public void SetTargetDevice(string port)
        {
            Device target = null;
            lock (DeviceManager.DeviceListLock)
            {
                IEnumerator devices = DeviceManager.GetEnumerator();
                while (target == null && devices.MoveNext())
                {
                    Device device = (Device)devices.Current;
                    if (device.DeviceIdentifier.CommunicationPort == port)
                    {
                        target = device;
                    }
                }
            }
            if (target != null)
            {
                DeviceManager.SetCurrentDevice(target);
            }
        }
    }
}
