/*
 * Checks the device list from start to finish: each test loads printer data through TestPrinters,
 * then checks the rows, the current device, the offline message, sorting and live updates against
 * DeviceManager. Read from these assertions, TestPrinters.Three lists Alpha on USB001 (mono, black
 * 70), Beta on USB002 (colour 80/40/90/90, image bytes 1, 2, 3) and Gamma on USB003 (offline).
 */
using System;
using System.Linq;
using EasyPrinterManagerV2.Model.DeviceMgr;
using EasyPrinterManagerV2.ViewModel.DeviceMgr;
using OrderSupplies.ViwModel;
using Xunit;
using static EasyPrinterManagerV2.Model.DeviceMgr.DeviceConnectionStateMonitor;

namespace OrderSupplies.Tests
{
    public class DeviceListTests
    {
        /// <summary>
        /// Reads each row's port in display order, so order checks compare ports.
        /// </summary>
        private static string[] Ports(OrdersupplyViewModel list)
        {
            return list.DeviceListItemsSource.Select(r => r.CommunicationPortName).ToArray();
        }

        [Fact]
        public void ListShowsEachPrinterInNameOrderWithTheGivenPortSelected()
        {
            OrdersupplyViewModel list = TestPrinters.Load(TestPrinters.Three, "USB002");

            // Rows follow Printers.GetPorts, which sorts by name, so Alpha, Beta and Gamma give
            // USB001 to USB003.
            Assert.Equal(new[] { "USB001", "USB002", "USB003" }, Ports(list));
            Assert.Equal("USB002", DeviceManager.CurrentDevice.DeviceIdentifier.CommunicationPort);
            OrdersupplyDeviceItemVM beta = TestPrinters.Row("USB002");
            Assert.Same(beta, list.CurrentDeviceVM);
            Assert.Equal("Beta - USB002", beta.ModelNameAndPort);
            Assert.Equal(State.ONLINE, beta.DeviceState);
            Assert.Equal(new byte[] { 1, 2, 3 }, beta.DeviceImage.ToArray());
            Assert.True(beta.TonerContainer.IsColorDevice);
            Assert.Equal(new double[] { 80, 40, 90, 90 }, new[] { beta.TonerContainer.BlackTonerValue, beta.TonerContainer.CyanTonerValue, beta.TonerContainer.MagentaTonerValue, beta.TonerContainer.YellowTonerValue });
            Assert.False(TestPrinters.Row("USB001").TonerContainer.IsColorDevice);
            Assert.Equal(State.OFFLINE, TestPrinters.Row("USB003").DeviceState);
            Assert.False(list.IsOfflineMsgDisplayed);
        }

        [Fact]
        public void UnknownPortMakesTheFirstPrinterCurrentAndNoPrintersFileGivesNoRows()
        {
            // LPT9 matches no device, so InitializeDeviceList falls back to the first device,
            // Alpha.
            OrdersupplyViewModel list = TestPrinters.Load(TestPrinters.Three, "LPT9");
            Assert.Same(TestPrinters.Row("USB001"), list.CurrentDeviceVM);

            // With no printers listed, FirstOrDefault leaves CurrentDevice null, and the empty
            // list shows the offline message with sorting disabled.
            list = TestPrinters.Load(null, "USB001");
            Assert.Empty(list.DeviceListItemsSource);
            Assert.Null(DeviceManager.CurrentDevice);
            Assert.True(list.IsOfflineMsgDisplayed);
            Assert.False(list.IsSortButtonEnabled);
        }

        [Fact]
        public void SelectionFollowsTheDeviceManagerBothWays()
        {
            OrdersupplyViewModel list = TestPrinters.Load(TestPrinters.Three, "USB002");

            // Checks both directions: a selection set on the view model reaches DeviceManager, and
            // a DeviceManager change reaches the selection.
            list.CurrentDeviceVM = TestPrinters.Row("USB003");
            Assert.Same(TestPrinters.Row("USB003").DeviceModel, DeviceManager.CurrentDevice);

            DeviceManager.SetCurrentDevice(TestPrinters.Row("USB001").DeviceModel);
            Assert.Same(TestPrinters.Row("USB001"), list.CurrentDeviceVM);
        }

        [Fact]
        public void OfflineMessageShowsOnlyWhenEveryPrinterIsOffline()
        {
            // Replacing every 'ONLINE' with 'OFFLINE' takes all three printers offline.
            OrdersupplyViewModel list = TestPrinters.Load(TestPrinters.Three.Replace("'ONLINE'", "'OFFLINE'"), null);
            Assert.True(list.IsOfflineMsgDisplayed);
            Assert.False(list.IsSortButtonEnabled);

            list = TestPrinters.Load(TestPrinters.Three, null);
            Assert.False(list.IsOfflineMsgDisplayed);
            Assert.True(list.IsSortButtonEnabled);
        }

        [Fact]
        public void SortByTonerPutsTheEmptiestCartridgeFirstAndOfflinePrintersLast()
        {
            OrdersupplyViewModel list = TestPrinters.Load(TestPrinters.Three, "USB001");

            list.SortTonerAscendingCommand.Execute(null);

            // Beta's emptiest colour cartridge holds 40; mono Alpha counts its black (70) only.
            Assert.Equal(new[] { "USB002", "USB001", "USB003" }, Ports(list));
            // Sorting reorders the rows but keeps the selection on Alpha.
            Assert.Same(TestPrinters.Row("USB001"), list.CurrentDeviceVM);
        }

        [Fact]
        public void RowsSortByNameInTheDeviceManagersOrder()
        {
            OrdersupplyViewModel list = TestPrinters.Load(TestPrinters.Three, null);
            OrdersupplyDeviceItemVM[] rows = list.DeviceListItemsSource.Reverse().ToArray();

            // Array.Sort uses the rows' own comparison, which must order them by name; reversing
            // them first shows that the sort does the work.
            Array.Sort(rows);

            Assert.Equal(new[] { "Alpha - USB001", "Beta - USB002", "Gamma - USB003" }, rows.Select(r => r.ModelNameAndPort));
        }

        [Fact]
        public void RowShowsTheNewStateAndLevelsWhenThePrinterChanges()
        {
            TestPrinters.Load(TestPrinters.Three, null);
            OrdersupplyDeviceItemVM alpha = TestPrinters.Row("USB001");

            // Rewriting the file is enough because Printers reads it on each call; the monitor
            // checks every 2000 ms, sees Alpha go OFFLINE and calls Device.Update.
            TestPrinters.Write(TestPrinters.Three.Replace("Black='70' Cyan='5' State='ONLINE'", "Black='10' Cyan='5' State='OFFLINE'"));

            // The change arrives on the monitor's timer thread, so the test waits for it; black 10
            // shows the levels were read again, not only the state.
            TestPrinters.WaitFor(() => alpha.DeviceState == State.OFFLINE && alpha.TonerContainer.BlackTonerValue == 10);
        }

        [Fact]
        public void SecondLaunchPortSelectsItsPrinter()
        {
            OrdersupplyViewModel list = TestPrinters.Load(TestPrinters.Three, "USB001");
            OrderSuppliesParam param = new OrderSuppliesParam();

            param.SetTargetDevice("USB003");
            Assert.Equal("USB003", DeviceManager.CurrentDevice.DeviceIdentifier.CommunicationPort);
            Assert.Same(TestPrinters.Row("USB003"), list.CurrentDeviceVM);

            // An unknown port matches no device, so the current device stays USB003.
            param.SetTargetDevice("LPT9");
            Assert.Same(TestPrinters.Row("USB003"), list.CurrentDeviceVM);
        }
    }
}
