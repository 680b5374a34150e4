using System.Globalization;
using System.Resources;
using System.Windows;

namespace EasyPrinterManagerV2.ViewModel.Common
{
    /// <summary>
    /// Gives the texts of Strings.resx and the reading direction for the current UI culture.
    /// </summary>
    public static class LocalizationHelper
    {
        #region Members
        private static readonly ResourceManager Strings = new ResourceManager("OrderSupplies.Strings", typeof(LocalizationHelper).Assembly);
        #endregion

        #region Methods

        /// <summary>
        /// Gets the text for the key in the current UI culture. A key with no entry gives the key
        /// itself, so a model name shows as it is.
        /// </summary>
        /// <param name="key">The resource key</param>
        public static string GetResource(string key)
        {
            return Strings.GetString(key, CultureInfo.CurrentUICulture) ?? key;
        }

        /// <summary>
        /// Gets the flow direction of the current UI culture.
        /// </summary>
        public static FlowDirection GetFlowDirection()
        {
            if (CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft)
            {
                return FlowDirection.RightToLeft;
            }
            return FlowDirection.LeftToRight;
        }

        #endregion
    }
}
