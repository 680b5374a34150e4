using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OrderSupplies
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Selects the row that the focus enters, so its order-supplies link acts on its own
        /// device, which the selection makes current.
        /// </summary>
        private void DeviceItem_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            ((ListBoxItem)sender).IsSelected = true;
        }
    }
}
