using System;
using System.Linq;
using System.Threading;
using System.Windows;
using OrderSupplies.ViwModel;
using EasyPrinterManagerV2.ViewModel.DeviceMgr;
using EasyPrinterManagerV2.ViewModel.CI;
using EasyPrinterManagerV2.ViewModel.Common;
using System.Reflection;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using System.Diagnostics;
using System.Windows.Threading;
using EasyPrinterManagerV2.Model.DeviceMgr;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting;
using System.Runtime.InteropServices;

namespace OrderSupplies
{
    /// <summary>   
    /// Interaction logic for App.xaml    
    /// </summary>     
    public partial class App : Application
    {
        #region Members
        /// <summary>
        /// The argument prefix that carries a device port. It is matched against the upper-cased
        /// argument.
        /// </summary>
        const string PortCommand = "/PORT:";

        /// <summary>
        /// Held in a static field so the named semaphore's handle stays open for the life of the
        /// process. The semaphore is only used to detect an earlier instance.
        /// </summary>
        private static Semaphore singleInstanceWatcher;
        private static bool createdNew;
        #endregion

        protected override void OnStartup(StartupEventArgs e)
        {
            // The name is the assembly name, so createdNew is true only in the first running copy.
            singleInstanceWatcher = new Semaphore(0, 1, System.Reflection.Assembly.GetExecutingAssembly().GetName().Name, out createdNew);

            //Need to increase maximum allowed HTTP connections.
            System.Net.ServicePointManager.DefaultConnectionLimit = int.MaxValue;

            //Covers Copy and Send Order Supplies Email
            InitiateSSLTrust();
            
            //check the command line arg to see if we should switch to new device or just launch app
            //the device is passed preceded by '/PORT:'
            //so we always need to see if the command line arg contains '/PORT:' and if so strip it out
            string cmdArg = string.Empty;
            //we only expect one command line argument at a time so we will be looking at args[0] for command line entry
            if (e.Args.Length > 0)
            {
                if (!string.IsNullOrEmpty(e.Args[0]))
                    cmdArg = e.Args[0].ToUpper();
            }

            if (createdNew)
            {
                EasyPrinterManagerV2.Model.Common.AMCU.AMPV_EPM_INCREMENT("EPMOrderSuppliesLaunch");
                StartIPCServer();

                this.Dispatcher.UnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(Dispatcher_UnhandledException);
                //This instance was launched with a device port
                if (!string.IsNullOrEmpty(cmdArg) && cmdArg.Contains(PortCommand))
                {
                    // The port is cut from the raw argument, so its original case is kept. For
                    // example, "/PORT:USB001" gives "USB001".
                    string deviceID = e.Args[0].Substring(PortCommand.Length, e.Args[0].Length - PortCommand.Length);
                    DeviceManager.InitializeDeviceList(deviceID, true);
                }
                else
                {
                    DeviceManager.InitializeDeviceList(true);
                }
                // Only the first instance reaches the base startup.
                base.OnStartup(e);
            }
            else
            {
                //This instance was launched with a device port
                if(!string.IsNullOrEmpty(cmdArg) && cmdArg.Contains(PortCommand))
                {
                   string deviceId = e.Args[0].Substring(PortCommand.Length, e.Args[0].Length - PortCommand.Length);
                    StartIPCClient(deviceId);
                }
                // This is not the first instance of the program

                // Search for another instance of this program
                Process thisProcess = Process.GetCurrentProcess();
                // The first other process with the same name is brought forward. If it has no main
                // window, its handle is zero.
                foreach (Process p in Process.GetProcessesByName(thisProcess.ProcessName))
                {
                    if (p.Id != thisProcess.Id)
                    {
                        // We successfully found another instance
                        // Make other instance visible
                        NativeMethods.SetForegroundWindow(p.MainWindowHandle);
                        NativeMethods.ShowWindow(p.MainWindowHandle, WindowShowStyle.Restore);
                        break;
                    }
                }

                // Now that we have dealt with the other instance,
                // this instance must exit
                Environment.Exit(-2);
            }
        }

      
        public static void InitiateSSLTrust()
        {
            try
            {
                // Connections are accepted only when certificate validation reports no policy
                // errors. Any chain or name error rejects the connection.
                System.Net.ServicePointManager.ServerCertificateValidationCallback =
                    new RemoteCertificateValidationCallback(
                        delegate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
                        { return sslPolicyErrors == SslPolicyErrors.None; }
                    );
            }
            catch (Exception)
            {
            }
        }
        #region Remoting
        
        /// <summary>
        /// Registers the IPC server channel and OrderSuppliesParam as a well-known singleton, so a
        /// later launch can hand this instance a port through StartIPCClient.
        /// </summary>
        public void StartIPCServer()
        {
            try
            {
                IpcServerChannel serverChannel = new IpcServerChannel("EPMOrderSupplies");
                ChannelServices.RegisterChannel(serverChannel, false);
                RemotingConfiguration.RegisterWellKnownServiceType(typeof(OrderSuppliesParam), "orderSuppliesParam", WellKnownObjectMode.Singleton);
            }
            catch (Exception ex)
            {
                EasyPrinterManagerV2.Model.Common.LOG.Error(ex);
            }
        }

        /// <summary>
        /// Registers the IPC client channel and the well-known type, so the new OrderSuppliesParam
        /// is a proxy to the first instance's object. The call then hands it the port.
        /// </summary>
        public void StartIPCClient(string param)
        {
            try
            {
                IpcClientChannel clientChannel = new IpcClientChannel();
                ChannelServices.RegisterChannel(clientChannel, false);
                RemotingConfiguration.RegisterWellKnownClientType(typeof(OrderSuppliesParam), @"ipc://EPMOrderSupplies/orderSuppliesParam");
                OrderSuppliesParam deviceParam = new OrderSuppliesParam();
                deviceParam.SetTargetDevice(param);
            }
            catch (Exception ex)
            {
                EasyPrinterManagerV2.Model.Common.LOG.Error(ex);
            }
        }
        #endregion Remoting
        protected void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            System.Windows.MessageBox.Show(e.Exception.Message + e.Exception.StackTrace);
            // Marking the exception handled keeps the application running after the message is
            // shown.
            e.Handled = true;
        }

        /// <summary>
        /// The values match the Win32 ShowWindow commands. Maximize is an alias of ShowMaximized.
        /// </summary>
        internal enum WindowShowStyle : uint
        {
            Hide = 0,
            ShowNormal = 1,
            ShowMinimized = 2,
            ShowMaximized = 3,
            Maximize = 3,
            ShowNormalNoActivate = 4,
            Show = 5,
            Minimize = 6,
            ShowMinNoActivate = 7,
            ShowNoActivate = 8,
            Restore = 9,
            ShowDefault = 10,
            ForceMinimized = 11
        }

        private static class NativeMethods
        {
            [DllImport("user32.dll")]
            internal static extern bool SetForegroundWindow(IntPtr hWnd);

            [DllImport("user32.dll")]
            internal static extern bool ShowWindow(IntPtr hWnd, WindowShowStyle nCmdShow);
        }
    }
}
