using System.Diagnostics;

namespace EasyPrinterManagerV2.Model.Common
{
    /// <summary>
    /// Opens addresses with the programs the system has for them.
    /// </summary>
    public static class AppLauncher
    {
        /// <summary>
        /// Opens the address, for example a web page, with the program the system has for it.
        /// </summary>
        public static void LaunchBestApp(this string address)
        {
            Process.Start(new ProcessStartInfo(address) { UseShellExecute = true });
        }
    }
}
