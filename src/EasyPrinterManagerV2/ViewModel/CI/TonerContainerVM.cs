/*
 * Holds one device's toner percentages and colour flag as bindable properties. InitializeVM copies
 * them from a TonerItem, and each setter raises PropertyChanged through ViewModelBase so bindings
 * refresh.
 */
using EasyPrinterManagerV2.Model.DeviceMgr;
using EasyPrinterManagerV2.ViewModel.Common;

namespace EasyPrinterManagerV2.ViewModel.CI
{
    /// <summary>
    /// View-model of a printer's toner levels, in percent.
    /// </summary>
    public class TonerContainerVM : ViewModelBase
    {
        #region Members
        private bool _isColorDevice;
        private double _blackTonerValue;
        private double _cyanTonerValue;
        private double _magentaTonerValue;
        private double _yellowTonerValue;
        #endregion

        #region Properties

        public bool IsColorDevice
        {
            get { return _isColorDevice; }
            // Notifies even when the value is unchanged, so every InitializeVM call raises
            // PropertyChanged for all five properties.
            set { _isColorDevice = value; OnPropertyChanged("IsColorDevice"); }
        }

        public double BlackTonerValue
        {
            get { return _blackTonerValue; }
            // Values are stored as given, without clamping to 0–100; Printers reads an absent
            // toner attribute as 0.
            set { _blackTonerValue = value; OnPropertyChanged("BlackTonerValue"); }
        }

        public double CyanTonerValue
        {
            get { return _cyanTonerValue; }
            set { _cyanTonerValue = value; OnPropertyChanged("CyanTonerValue"); }
        }

        public double MagentaTonerValue
        {
            get { return _magentaTonerValue; }
            set { _magentaTonerValue = value; OnPropertyChanged("MagentaTonerValue"); }
        }

        public double YellowTonerValue
        {
            get { return _yellowTonerValue; }
            set { _yellowTonerValue = value; OnPropertyChanged("YellowTonerValue"); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Copies the toner levels and whether the device prints in colour.
        /// </summary>
        public void InitializeVM(TonerItem tonerItem, bool isColor)
        {
            // tonerItem must not be null; Device.ReadPrinter builds its DeviceInfomation from
            // PrinterInfo.Toner, which Printers.Read always fills.
            IsColorDevice = isColor;
            BlackTonerValue = tonerItem.Black;
            // Mono devices keep their colour levels here too; only IsColorDevice marks them as
            // mono.
            CyanTonerValue = tonerItem.Cyan;
            MagentaTonerValue = tonerItem.Magenta;
            YellowTonerValue = tonerItem.Yellow;
        }

        #endregion
    }
}
