/*
 * Per-device row view model for the order-supplies list. InitializeVM ties a row to a Device, and
 * whenever that device finishes initializing or updating, CreateInitializedVM copies its port,
 * model name, connection state, image and toner data into properties that raise change
 * notifications. The OrderSupplies label queries Amazon DRS registration on a background task and
 * notifies the binding once the result changes it. The nested toner comparer puts the lowest toner
 * first and offline devices last, while CompareTo follows the order held by DeviceManager. A
 * static flag shared by every row lets the first InitializeVM call start background device
 * initialization.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using EasyPrinterManagerV2.ViewModel.Common;
using EasyPrinterManagerV2.Model.Common;
using System.Diagnostics;
using EasyPrinterManagerV2.Model.DeviceMgr;
using System.Windows.Input;
using System.IO;
using System.Windows;
using EasyPrinterManagerV2.ViewModel.DeviceMgr;
using System.Security;
using EasyPrinterManagerV2.ViewModel.CI;

namespace OrderSupplies.ViwModel
{
    public class OrdersupplyDeviceItemVM : ViewModelBase, IComparable<OrdersupplyDeviceItemVM>
    {
        #region Members
        private DeviceConnectionStateMonitor.State _deviceState;
        /// <summary>
        /// Resource key for the OrderSupplies label; empty means DRS registration has not been
        /// found, and CreateInitializedVM resets it to empty so the next read queries again.
        /// </summary>
        private string _orderSupplies;
        /// <summary>
        /// Each read of OrderSupplies while the label is empty can start another task, so this lock
        /// makes those DRS queries run one at a time on this row.
        /// </summary>
        private readonly object _orderSuppliesTextlock = new object();
        private BindedCommand _runWebOrderSupplies;
        private string _shortModelName;
        private MemoryStream _deviceImage;
        private string _communicationPortName;

        private TonerContainerVM _tonerContainer;
        private bool _isDeviceInitialized;

        /// <summary>
        /// A public field rather than a property because the DRS call takes it by ref, which C#
        /// allows only for variables and fields.
        /// </summary>
        public Device DeviceModel;
        /// <summary>
        /// Static, so it is shared by all rows: only the InitializeVM call that finds it false
        /// starts the background initialization.
        /// </summary>
        private static bool IsBackgroundInitializationStarted;
        #endregion

        #region Properties

        public EasyPrinterManagerV2.Model.DeviceMgr.DeviceConnectionStateMonitor.State DeviceState
        {
            get { return _deviceState; }
            set { _deviceState = value; OnPropertyChanged("DeviceState"); }
        }

        public string OrderSupplies
        {
            get
            {
                if (AmazonDRSSupport.isAmazonDRSEnabled)
                {
                    // The query runs off the calling thread, so this read still returns the
                    // default label; when the task finds REGISTERED it raises OnPropertyChanged
                    // and the binding reads again, now getting the localized "Manage Supplies".
                    if (string.IsNullOrEmpty(_orderSupplies))
                    {
                        Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                lock (_orderSuppliesTextlock)
                                {
                                    // Buffer of 4096 characters handed to the DRS call; its
                                    // contents are not read here.
                                    StringBuilder deviceStatus = new StringBuilder(4096);
                                    EasyPrinterManagerV2.Model.Common.AmazonDRSSupport.AmazonDRSRegistration result = AmazonDRSSupport.GetAmazonDRSRegisteredInfo(ref DeviceModel, deviceStatus);
                                    if (result == EasyPrinterManagerV2.Model.Common.AmazonDRSSupport.AmazonDRSRegistration.REGISTERED)
                                    {
                                        _orderSupplies = "Manage Supplies";
                                        OnPropertyChanged("OrderSupplies");
                                    }
                                    if (result == EasyPrinterManagerV2.Model.Common.AmazonDRSSupport.AmazonDRSRegistration.NOTREGISTERED)
                                    {
                                        // A NOTREGISTERED result leaves the field empty, so every
                                        // later read starts another query.
                                        _orderSupplies = string.Empty;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                LOG.Debug(ex.Message);
                                LOG.Debug(ex.StackTrace);
                            }
                        });
                    }

                    // Checked after the task is started, so it reflects earlier query results: the
                    // first read gives "Order supplies", and the read triggered by the task's
                    // notification gives "Manage Supplies".
                    if (string.IsNullOrEmpty(_orderSupplies))
                    {
                        return LocalizationHelper.GetResource("Order supplies");
                    }
                    else
                    {
                        return LocalizationHelper.GetResource(_orderSupplies);
                    }
                }
                else
                {
                    return LocalizationHelper.GetResource("Order supplies");
                }
            }
        }

        public ICommand RunWebOrderSupplies
        {
            get
            {
                // Created once on first read and reused by later bindings.
                if (_runWebOrderSupplies == null)
                {
                    _runWebOrderSupplies = new BindedCommand(x =>
                    {
                        // Acts on DeviceManager.CurrentDevice, not on this row's DeviceModel, and
                        // does nothing when there is no current device or it has no device
                        // information.
                        if (DeviceManager.CurrentDevice != null && DeviceManager.CurrentDevice.DeviceInfomation != null)
                        {
                            DeviceManager.CurrentDevice.DeviceInfomation.GetOrderSuppliesURL().LaunchBestApp();
                            AMCU.AMPV_EPM_INCREMENT("EPMOrderSuppliesLink");
                        }
                        return;
                    },
                                                     x =>
                                                     {
                                                         // The command can always run; the checks inside the
                                                         // execute action guard the missing-device case.
                                                         return true;
                                                     });
                }

                return this._runWebOrderSupplies;
            }
        }

        /// <summary>
        /// Gets or sets the short model name of the device
        /// </summary>
        public string ShortModelName
        {
            get
            {
                // An unset name reads as the localized "Printer", and a set name is also passed
                // through localization.
                if (string.IsNullOrEmpty(_shortModelName))
                {
                    return LocalizationHelper.GetResource("Printer");
                }
                else
                {
                    return LocalizationHelper.GetResource(_shortModelName);
                }
            }
            set
            {
                // An empty value is stored as "Printer", so the field never holds an empty name
                // after a set.
                if (string.IsNullOrEmpty(value))
                {
                    _shortModelName = "Printer";
                }
                else
                {
                    _shortModelName = value;
                }
                OnPropertyChanged("ShortModelName");
                // ModelNameAndPort is built from this name, so its binding is refreshed here too.
                OnPropertyChanged("ModelNameAndPort");
            }
        }

        /// <summary>
        /// Gets or sets the device image of the device.
        /// </summary>
        public MemoryStream DeviceImage
        {
            get { return _deviceImage; }
            set { _deviceImage = value; OnPropertyChanged("DeviceImage"); }
        }


        /// <summary>
        /// Gets the device model name and its communication port.
        /// </summary>
        public string ModelNameAndPort
        {
            get
            {
                // With no port only the name is shown; with the name "Printer" and the port
                // "USB001" the result is "Printer - USB001".
                if (string.IsNullOrEmpty(CommunicationPortName))
                {
                    return string.Format("{0}", ShortModelName);
                }
                else
                {
                    return string.Format("{0} - {1}", ShortModelName, CommunicationPortName);
                }
            }
        }

        /// <summary>
        /// Gets or sets the communication port name.
        /// </summary>
        public string CommunicationPortName
        {
            get { return _communicationPortName; }
            // Does not notify ModelNameAndPort; CreateInitializedVM sets the port before the name
            // so the name's notification covers it.
            set { _communicationPortName = value; OnPropertyChanged("CommunicationPortName"); }
        }

        /// <summary>
        ///  Gets or sets the device toner container like toner value and device color
        /// </summary>
        public TonerContainerVM TonerContainer
        {
            get { return _tonerContainer; }
            set { _tonerContainer = value; OnPropertyChanged("TonerContainer"); }
        }

        public bool IsDeviceInitialized
        {
            get { return _isDeviceInitialized; }
            set { _isDeviceInitialized = value; OnPropertyChanged("IsDeviceInitialized"); }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor to create <see cref="OrdersupplyDeviceItemVM"/> objects
        /// </summary>
        public OrdersupplyDeviceItemVM()
        {
        }

        #endregion


        #region Methods

        /// <summary>
        /// Initialize the view model with given device model
        /// </summary>
        /// <param name="device"></param>
        public void InitializeVM(Device device)
        {
            LOG.Debug(@"{0} InitializeVM() is called.", GetType().ToString());

            try
            {
                // Background initialization is started before this row's device is checked, so it
                // may complete this device later and raise the events subscribed below.
                if (IsBackgroundInitializationStarted == false)
                {
                    IsBackgroundInitializationStarted = true;
                    //To update the device capability if it is not updated for current device 
                    DeviceManager.InitializeDevicesInBackground();
                }
                this.DeviceModel = device;
                // A device that is already initialized is shown at once; otherwise the row is
                // filled when the initialization event arrives.
                if (DeviceModel.IsInitializationCompleted == true)
                {
                    CreateInitializedVM();
                }
                else
                {
                    DeviceModel.DeviceInitializationCompletedEvent += new DeviceInitializationEventHandler(DeviceModel_DeviceInitializationCompletedEvent);
                }
                // Subscribed in both cases, so every later device update rebuilds the row's data.
                DeviceModel.DeviceUpdateCompleteEvent += new DeviceUpdateEventHandler(DeviceModel_DeviceUpdateCompleteEvent);
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        void DeviceModel_DeviceUpdateCompleteEvent(object sender, DeviceUpdateCompletedEventArgs e)
        {
            LOG.Debug(@"{0} DeviceModel_DeviceUpdateCompleteEvent() is called.", GetType().ToString());

            try
            {
                // Rebuilds the whole row, including a new toner container and a reset
                // OrderSupplies label.
                CreateInitializedVM();
            }
            catch (Exception exc)
            {
                LOG.Error(exc);
            }
        }

        void DeviceModel_DeviceInitializationCompletedEvent(object sender, DeviceInitializationCompletedEventArgs e)
        {
            LOG.Debug(@"{0} DeviceModel_DeviceInitializationCompletedEvent() is called.", GetType().ToString());

            try
            {
                CreateInitializedVM();
            }
            catch (Exception exc)
            {
                LOG.Error(exc);
            }
        }

        public void CreateInitializedVM()
        {
            LOG.Debug(@"{0} CreateInitializedVM() is called.", GetType().ToString());

            try
            {
                // Set before ShortModelName so the ModelNameAndPort notification raised by that
                // setter sees the new port.
                this.CommunicationPortName = DeviceModel.DeviceIdentifier.CommunicationPort;

                // Prefers the reported device name and falls back to the MDL value of the
                // capability data.
                if (DeviceModel.Capability.CapabilityData.IsDeviceNameAvailable)
                {
                    ShortModelName = DeviceModel.Capability.CapabilityData.DeviceName;
                }
                else
                {
                    ShortModelName = DeviceModel.Capability.CapabilityData.MDL;
                }
                this.IsDeviceInitialized = this.DeviceModel.IsInitializationCompleted;
                this.DeviceState = this.DeviceModel.ConnectionStateMonitor.CurrentState;

                if (DeviceModel.DeviceInfomation.DeviceImage != null)
                {
                    // Wraps the device's image bytes in a new stream for the view to bind to.
                    this.DeviceImage = new MemoryStream(DeviceModel.DeviceInfomation.DeviceImage);
                }
                else
                {
                    this.DeviceImage = null;
                }
                // A new toner container replaces the old one on every rebuild, so bindings receive
                // fresh values through the TonerContainer notification.
                TonerContainer = new TonerContainerVM();
                TonerContainer.InitializeVM(DeviceModel.DeviceInfomation.GetTonerItem(), DeviceModel.Capability.CapabilityData.IsColor);
                // Clearing the label makes the next OrderSupplies read query DRS registration
                // again.
                _orderSupplies = "";
            }
            catch (Exception e)
            {
                // Properties set before a failing step keep their new values; the rest keep their
                // old ones.
                LOG.Error(e);
            }
        }
        
        //Get IComparer to Sort TonerLevel Ascending 
        public static System.Collections.IComparer sortTonerAscending()
        {
            // Non-generic comparer, as Array.Sort takes it in the list view model's toner sort.
            return new sortTonerAscendingHelper();
        }

        private class sortTonerAscendingHelper : System.Collections.IComparer
        {
            int System.Collections.IComparer.Compare(object a, object b)
            {
                // Casts with no type check: a non-row object throws, while nulls pass through to
                // the checks below.
                OrdersupplyDeviceItemVM deviceModelA = (OrdersupplyDeviceItemVM)a;
                OrdersupplyDeviceItemVM deviceModelB = (OrdersupplyDeviceItemVM)b;
                double tonerLevelA = 0;
                double tonerLevelB = 0;
                // Nulls come first, offline devices last, and two offline devices count as equal
                // whatever their toner.
                if ((deviceModelA == null) && (deviceModelB == null))
                {
                    return 0;
                }
                if (deviceModelA == null)
                {
                    return -1;
                }
                if (deviceModelB == null)
                {
                    return 1;
                }
                if (deviceModelA.DeviceState == DeviceConnectionStateMonitor.State.OFFLINE &&
                    deviceModelB.DeviceState == DeviceConnectionStateMonitor.State.OFFLINE)
                {
                    return 0;
                }
                if (deviceModelA.DeviceState == DeviceConnectionStateMonitor.State.OFFLINE)
                {
                    return 1;
                }
                if (deviceModelB.DeviceState == DeviceConnectionStateMonitor.State.OFFLINE)
                {
                    return -1;
                }

                // A color device is ranked by its lowest cartridge: black 80, cyan 30, magenta 50
                // and yellow 60 give 30; a mono device uses black alone.
                if (deviceModelA.TonerContainer.IsColorDevice)
                {
                    double minToner1 = Math.Min(deviceModelA.TonerContainer.BlackTonerValue, deviceModelA.TonerContainer.CyanTonerValue);
                    double minToner2 = Math.Min(deviceModelA.TonerContainer.MagentaTonerValue, deviceModelA.TonerContainer.YellowTonerValue);
                    tonerLevelA = Math.Min(minToner1, minToner2);
                }
                else
                {
                    tonerLevelA = deviceModelA.TonerContainer.BlackTonerValue;
                }

                if (deviceModelB.TonerContainer.IsColorDevice)
                {
                    double minToner1 = Math.Min(deviceModelB.TonerContainer.BlackTonerValue, deviceModelB.TonerContainer.CyanTonerValue);
                    double minToner2 = Math.Min(deviceModelB.TonerContainer.MagentaTonerValue, deviceModelB.TonerContainer.YellowTonerValue);
                    tonerLevelB = Math.Min(minToner1, minToner2);
                }
                else
                {
                    tonerLevelB = deviceModelB.TonerContainer.BlackTonerValue;
                } 
                // The lower level sorts first, so the devices closest to running out lead the
                // list.
                if (tonerLevelA > tonerLevelB)
                    return 1;
                else if (tonerLevelA < tonerLevelB)
                    return -1;
                else
                    return 0;
            }
        }
        
        /// <summary>
        /// Compares the current instance with another object of the same type and returns an integer that indicates whether the current instance precedes, follows, or occurs in the same position in the sort order as the other object.
        /// </summary>
        /// <param name="other">An object to compare with this instance.</param>
        /// <returns>A 32-bit signed integer that indicates whether the current instance precedes, follows, or occurs in the same position in the sort order as the other object.</returns>
        public int CompareTo(OrdersupplyDeviceItemVM other)
        {
            // With no devices in DeviceManager every pair compares equal, so sorting keeps no
            // particular order.
            if (DeviceManager.DeviceCount == 0)
            {
                return 0;
            }

            // Rows follow DeviceManager's list order: indexes 2 and 5 give -1, so the first row
            // sorts ahead.
            int index1 = DeviceManager.GetIndex(this.DeviceModel);
            int index2 = DeviceManager.GetIndex(other.DeviceModel);

            if (index1 < index2)
            {
                return -1;
            }
            else if (index1 == index2)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }

        #endregion
    }
}
