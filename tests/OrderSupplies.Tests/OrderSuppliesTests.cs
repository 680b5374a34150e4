/*
 * Tests the order-supplies rows of the printers list built from the three-printer file. One test
 * expects a row's link text to read "Manage Supplies" only while the DRS flag is on and the
 * printer is registered. The other expects running a row's order command to open that printer's
 * URL and add one click to the counter. Global state (the DRS flag and PATH) is saved first and
 * restored in finally blocks, so later tests see the original values.
 */
using System;
using System.IO;
using System.Threading;
using EasyPrinterManagerV2.Model.Common;
using OrderSupplies.ViwModel;
using Xunit;

namespace OrderSupplies.Tests
{
    public class OrderSuppliesTests
    {
        [Fact]
        public void LinkTextFollowsTheRegistrationWhileTheServiceIsOn()
        {
            TestPrinters.Load(TestPrinters.Three, null);
            OrdersupplyDeviceItemVM alpha = TestPrinters.Row("USB001");
            OrdersupplyDeviceItemVM beta = TestPrinters.Row("USB002");
            bool alphaChanged = false;
            // Alpha is not DRS-registered, so enabling the service must raise no OrderSupplies
            // change for it; this flag records any such event.
            alpha.PropertyChanged += (s, e) => alphaChanged |= e.PropertyName == "OrderSupplies";
            bool enabled = AmazonDRSSupport.isAmazonDRSEnabled;
            try
            {
                AmazonDRSSupport.isAmazonDRSEnabled = true;
                using (var betaChanged = new ManualResetEventSlim())
                {
                    beta.PropertyChanged += (s, e) => { if (e.PropertyName == "OrderSupplies") betaChanged.Set(); };
                    // Beta's first read races its lookup, so only its change is awaited.
                    Assert.Equal("Order supplies", alpha.OrderSupplies);
                    Assert.NotNull(beta.OrderSupplies);

                    // Beta's text is expected to change after the flag is set. Waiting up to ten
                    // seconds for that event keeps the later equality check from racing it.
                    Assert.True(betaChanged.Wait(10000));
                }
                Assert.Equal("Manage Supplies", beta.OrderSupplies);
                Assert.False(alphaChanged);
                Assert.Equal("Order supplies", alpha.OrderSupplies);

                // Turning the service off is expected to return beta to the plain text at once,
                // with no wait.
                AmazonDRSSupport.isAmazonDRSEnabled = false;
                Assert.Equal("Order supplies", beta.OrderSupplies);
            }
            finally
            {
                AmazonDRSSupport.isAmazonDRSEnabled = enabled;
            }
        }

        [Fact]
        public void OrderLinkOpensTheCurrentPrintersPageAndCountsTheClick()
        {
            OrdersupplyViewModel list = TestPrinters.Load(TestPrinters.Three, "USB001");
            string bin = Path.Combine(TestPrinters.Folder, "bin");
            string opened = Path.Combine(TestPrinters.Folder, "opened.txt");
            Directory.CreateDirectory(bin);
            // The script records the URL it is launched with. It writes to a temporary name and
            // renames it, so WaitFor never sees a half-written file.
            File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" > '" + opened + ".new' && mv '" + opened + ".new' '" + opened + "'\n");
            File.SetUnixFileMode(Path.Combine(bin, "xdg-open"), UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
            try
            {
                int clicks = AMCU.GetCount("EPMOrderSuppliesLink");
                list.CurrentDeviceVM = TestPrinters.Row("USB002");

                TestPrinters.Row("USB002").RunWebOrderSupplies.Execute(null);

                TestPrinters.WaitFor(() => File.Exists(opened));
                // The trailing newline comes from echo in the script.
                Assert.Equal("https://beta.example.com/order\n", File.ReadAllText(opened));
                Assert.Equal(clicks + 1, AMCU.GetCount("EPMOrderSuppliesLink"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }
    }
}
