using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using EasyPrinterManagerV2.Model.DeviceMgr;
using OrderSupplies.ViwModel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OrderSupplies.Tests
{
    /// <summary>
    /// Builds a printers file for the printers stand-in and a running list over it.
    /// </summary>
    internal static class TestPrinters
    {
        /// <summary>
        /// Gamma is listed first, so the name order differs from the file's.
        /// </summary>
        public const string Three =
            "<Printers>" +
            "<Printer Port='USB003' Name='Gamma' Model='G3' Black='5' State='OFFLINE' />" +
            "<Printer Port='USB002' Name='Beta' Model='B2' Color='true' Black='80' Cyan='40' Magenta='90' Yellow='90' State='ONLINE' OrderSuppliesURL='https://beta.example.com/order' DRSRegistered='true' Image='printer.png' />" +
            "<Printer Port='USB001' Name='Alpha' Model='A1' Black='70' Cyan='5' State='ONLINE' OrderSuppliesURL='https://alpha.example.com/order' DRSRegistered='false' />" +
            "</Printers>";

        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "OrderSuppliesTests-" + Environment.ProcessId);

        static TestPrinters()
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllBytes(Path.Combine(Folder, "printer.png"), new byte[] { 1, 2, 3 });
            Write(Three);
            Printers.FilePath = Path.Combine(Folder, "printers.xml");
            // As in the program, the list view model is first read once the device list is built;
            // here its devices have also finished initializing, and sorting must still be enabled.
            DeviceManager.InitializeDeviceList(true);
            DeviceManager.InitializeDevicesInBackground();
            IEnumerator devices = DeviceManager.GetEnumerator();
            while (devices.MoveNext())
            {
                Device device = (Device)devices.Current;
                WaitFor(() => device.IsInitializationCompleted);
            }
            Assert.True(SpinWait.SpinUntil(() => OrdersupplyViewModel.Instance.IsSortButtonEnabled, 10000), "sorting stayed disabled");
        }

        /// <summary>
        /// Writes the printers file; the rename makes the change whole for a reader.
        /// </summary>
        public static void Write(string xml)
        {
            string path = Path.Combine(Folder, "printers.xml");
            if (xml == null)
            {
                File.Delete(path);
                return;
            }
            File.WriteAllText(path + ".new", xml);
            File.Move(path + ".new", path, true);
        }

        /// <summary>
        /// Builds the device list over the printers and waits until every device is initialized.
        /// </summary>
        public static OrdersupplyViewModel Load(string xml, string port)
        {
            Write(xml);
            OrdersupplyViewModel list = OrdersupplyViewModel.Instance;
            using (var done = new ManualResetEventSlim())
            {
                PropertyChangedEventHandler handler = (s, e) => { if (e.PropertyName == "IsSortButtonEnabled") done.Set(); };
                list.PropertyChanged += handler;
                DeviceManager.InitializeDeviceList(port, true);
                // The list view model was read after the first device list, so it builds no rows
                // on CREATE, and only the first row of the process started the initialization.
                list.CreateInitializedVM();
                DeviceManager.InitializeDevicesInBackground();
                Assert.True(done.Wait(10000), "the devices were not initialized");
                list.PropertyChanged -= handler;
            }
            return list;
        }

        public static OrdersupplyDeviceItemVM Row(string port)
        {
            return OrdersupplyViewModel.Instance.DeviceListItemsSource.Single(r => r.CommunicationPortName == port);
        }

        public static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(condition());
        }
    }
}
