using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using EasyPrinterManagerV2.Model.Common;
using EasyPrinterManagerV2.Model.DeviceMgr;
using EasyPrinterManagerV2.ViewModel.Common;
using EasyPrinterManagerV2.ViewModel.DeviceMgr;
using Extensions.ObjectExtensions;

namespace OrderSupplies.ViwModel
{
    /// <summary>
    /// Holds all the required data for the order supplies device list
    /// </summary>
    public class OrdersupplyViewModel : ViewModelBase
    {
        #region Properties

        /// <summary>
        /// Set when there are no devices or when every device is OFFLINE. The sort buttons are
        /// disabled whenever this is set.
        /// </summary>
        public bool IsOfflineMsgDisplayed
        {
            get { return _isOfflineMsgDisplayed; }
            set { _isOfflineMsgDisplayed = value; base.OnPropertyChanged("IsOfflineMsgDisplayed"); }
        }

        public bool IsSortButtonEnabled
        {
            get { return _isSortButtonEnabled; }
            set { _isSortButtonEnabled = value; base.OnPropertyChanged("IsSortButtonEnabled"); }
        }

        public FlowDirection FlowDirectionType
        {
            get { return LocalizationHelper.GetFlowDirection(); }
        }

        public OrdersupplyDeviceItemVM CurrentDeviceVM
        {
            get { return _CurrentDeviceVM; }
            // Selecting a row also makes its device the DeviceManager's current device. Setting
            // null only clears the local selection.
            set
            {
                _CurrentDeviceVM = value;
                if (value != null)
                {
                    DeviceManager.SetCurrentDevice(value.DeviceModel);
                }
                base.OnPropertyChanged("CurrentDeviceVM");
            }
        }


        public ObservableCollection<OrdersupplyDeviceItemVM> DeviceListItemsSource
        {
            get { return _DeviceListItemsSource; }
            set { _DeviceListItemsSource = value; base.OnPropertyChanged("DeviceListItemsSource"); }
        }


        /// <summary>
        /// Gets the single instance of this view model.
        /// </summary>
        public static OrdersupplyViewModel Instance
        {
            get
            {
                // Created lazily on first access, and initialization runs at that moment. There is
                // no locking, so the first access is expected on one thread.
                if (_Instance == null)
                {
                    _Instance = new OrdersupplyViewModel();
                    _Instance.InitializeVM();
                }
                return _Instance;
            }
        }

        /// <summary>
        /// Command to sort Toner Ascending
        /// </summary>
        public ICommand SortTonerAscendingCommand
        {
            get
            {
                if (_SortTonerAscendingCommand == null)
                {
                    _SortTonerAscendingCommand = new BindedCommand(x => 
                        { 
                            SortTonerAscending(); 
                            return; 
                        },
                                                     x =>
                                                     {
                                                          return true;
                                                     });
                }

                return this._SortTonerAscendingCommand;
            }
        }

        /// <summary>
        /// Command to sort Name Ascending
        /// </summary>
        public ICommand SortNameAscendingCommand
        {
            get
            {
                if (_SortNameAscendingCommand == null)
                {
                    _SortNameAscendingCommand = new BindedCommand(x =>
                        {
                            SortNameAscending();
                            return; 
                        },
                                                     x =>
                                                     {
                                                         return true;
                                                     });
                }

                return this._SortNameAscendingCommand;
            }
        } 

        #endregion

        #region Members

        //All Device are in offline status,then enable this message visibility
        private bool _isOfflineMsgDisplayed;
        //Whether should enable sort button
        private bool _isSortButtonEnabled;

        private OrdersupplyDeviceItemVM _CurrentDeviceVM;

        private ObservableCollection<OrdersupplyDeviceItemVM> _DeviceListItemsSource;
        private static OrdersupplyViewModel _Instance;

        private BindedCommand _SortTonerAscendingCommand;
        private BindedCommand _SortNameAscendingCommand;

        
        #endregion

        #region Constructors
        /// <summary>
        /// Constructs an object of <see cref="OrdersupplyViewModel"/>.  
        /// </summary>
        private OrdersupplyViewModel()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Will initialize the view model with the devices in <see cref="DeviceManager"/>
        /// </summary>
        private void InitializeVM()
        {
            // Subscribed in both cases, because the offline message and the default sort depend on
            // this event. It comes before the rows are created, because the first row starts the
            // background initialization that raises AllDeviceInitialized.
            DeviceManager.AllDeviceInitialized += new AllDevicesInitializedEventHandler(DeviceManager_AllDeviceInitialized);

            // If the device list is already built, the rows are created now. Otherwise creation
            // waits for the list's CREATE notification.
            if (DeviceManager.IsDeviceListInitialized)
            {
                this.CreateInitializedVM();
            }
            else
            {
                DeviceManager.DeviceListChanged += new DeviceListChangedEventHandler(this.OnDeviceListChanged);
            }

            DeviceManager.CurrentDeviceChanged += new CurrentDeviceChangedEventHandler(DeviceManager_CurrentDeviceChanged);

        }

        void DeviceManager_CurrentDeviceChanged(object sender, CurrentDeviceChangedEventArgs e)
        {
            sender.AsExt<object, Device>(sourceDevice =>
                {
                    foreach (var deviceVM in this.DeviceListItemsSource)
                    {
                        // Rows are matched by communication port, not by object reference, so a
                        // replaced Device object still finds its row.
                        if (deviceVM.DeviceModel.DeviceIdentifier.CommunicationPort == sourceDevice.DeviceIdentifier.CommunicationPort)
                        {
                            this.CurrentDeviceVM = deviceVM;
                            break;
                        }
                    }
                }
            );
        }

        void DeviceManager_AllDeviceInitialized(object sender, AllDevicesInitializedEventArgs e)
        {
            // The empty check comes first, and IsAllDeviceOffline also returns true for an empty
            // list.
            IsOfflineMsgDisplayed = DeviceListItemsSource.Count == 0 || IsAllDeviceOffline();

            IsSortButtonEnabled = !IsOfflineMsgDisplayed;

            //Default sort by name
            SortNameAscending();
        }


        /// <summary>
        /// Read the device list in <see cref="DeviceManager"/> and create the view for them
        /// </summary>
        public void CreateInitializedVM()
        {
            // The device manager's list lock is held while the enumeration runs and the rows are
            // built.
            lock (DeviceManager.DeviceListLock)
            {
                ObservableCollection<OrdersupplyDeviceItemVM> deviceItems = new ObservableCollection<OrdersupplyDeviceItemVM>();
                
                IEnumerator deviceEnumerator = DeviceManager.GetEnumerator();
                while (deviceEnumerator.MoveNext())
                {
                    Device device = (Device)deviceEnumerator.Current;

                    OrdersupplyDeviceItemVM deviceItemVM = new OrdersupplyDeviceItemVM();
                    deviceItemVM.InitializeVM(device);
                    deviceItems.Add(deviceItemVM);
                }
                // A new collection is built and assigned in one step, so the binding swaps the
                // whole list at once.
                this.DeviceListItemsSource = deviceItems;


                foreach (OrdersupplyDeviceItemVM vm in DeviceListItemsSource)
                {
                    // The initial selection is matched by reference against the manager's current
                    // device.
                    if (DeviceManager.CurrentDevice == vm.DeviceModel)
                    {
                        this.CurrentDeviceVM = vm;
                        break;
                    }
                }

                // Only the empty case is decided here. The all-offline case waits for
                // AllDeviceInitialized, when the states are known.
                IsOfflineMsgDisplayed = DeviceListItemsSource.Count == 0;
            }
        }

        /// <summary>
        /// Receives device list changes from the device manager
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">Event data</param>
        public void OnDeviceListChanged(Object sender, DeviceListChangedEventArgs e)
        {
            //Only create VM when this is first time created according to device changed message
            if (e.ChangedAction == DeviceListChangedEventArgs.DeviceListChangedAction.CREATE)
            {
                CreateInitializedVM();    
            }     
        }

        /// <summary>
        /// Method to verify all the device in offline status or not
        /// </summary>
        private bool IsAllDeviceOffline()
        {
            // It starts true, so an empty list counts as all offline.
            bool bAllOffline = true;
            foreach (OrdersupplyDeviceItemVM vm in DeviceListItemsSource)
            {
                if (vm.DeviceState != DeviceConnectionStateMonitor.State.OFFLINE)
                {
                    bAllOffline = false;
                    break;
                }
            }
            return bAllOffline;
        }
        
        /// <summary>
        /// Method to sort Toner Ascending
        /// </summary>
        private void SortTonerAscending()
        {   
            // The selection is remembered by port because clearing the collection drops the
            // selected item.
            string oldPort = CurrentDeviceVM != null ? CurrentDeviceVM.CommunicationPortName : null;
            var originalItemSource = DeviceListItemsSource.ToArray<OrdersupplyDeviceItemVM>();

            // The sort runs on a copy, so the bound collection only changes through the Clear and
            // Add calls below.
            Array.Sort(originalItemSource, OrdersupplyDeviceItemVM.sortTonerAscending());
            DeviceListItemsSource.Clear();
            foreach (OrdersupplyDeviceItemVM model in originalItemSource)
            {
                DeviceListItemsSource.Add(model);
                // If several rows share the remembered port (or both have no port), the last one
                // in the new order becomes selected.
                if (model.CommunicationPortName == oldPort)
                {
                    CurrentDeviceVM = model;
                }
            }

        }

        /// <summary>
        /// Method to sort Model Name Ascending
        /// </summary>
        private void SortNameAscending()
        {
            string oldPort = CurrentDeviceVM != null ? CurrentDeviceVM.CommunicationPortName : null;
            var orgList = DeviceListItemsSource.ToArray<OrdersupplyDeviceItemVM>();

            // Uses CompareTo, which orders by the DeviceManager index.
            Array.Sort(orgList);

            // The rebuild is queued on the application dispatcher, because a WPF-bound collection
            // must be changed on its dispatcher thread, and this method is reached from a
            // DeviceManager event. oldPort and the sorted copy are captured before the queued work
            // runs.
            Application.Current.Dispatcher.BeginInvoke(new ThreadStart(() =>
                {
                    DeviceListItemsSource.Clear();
                    foreach (OrdersupplyDeviceItemVM model in orgList)
                    {
                        DeviceListItemsSource.Add(model);
                        if (model.CommunicationPortName == oldPort)
                        {
                            CurrentDeviceVM = model;
                        }
                    }
                }));
        }
        #endregion
    }
}
