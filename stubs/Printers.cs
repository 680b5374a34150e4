// Stand-in for the printers attached to this computer, which are a device and can't be had here.
// It reads an XML file each time it is asked, so editing the file changes what the printers report:
// printers.xml beside the program, or the file that FilePath names. A missing or empty file means
// no printers. Each <Printer> has the attributes Port, Name, Model, Color, Black, Cyan, Magenta,
// Yellow, State (ONLINE or OFFLINE), OrderSuppliesURL, DRSRegistered (true, false or absent) and
// Image (a file beside the XML).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace EasyPrinterManagerV2.Model.DeviceMgr
{
    /// <summary>
    /// What one printer reports.
    /// </summary>
    public class PrinterInfo
    {
        public string Port { get; set; }
        public string Name { get; set; }
        public string Model { get; set; }
        public bool IsColor { get; set; }
        public TonerItem Toner { get; set; }
        public bool IsOnline { get; set; }
        public string OrderSuppliesURL { get; set; }
        public bool? IsDRSRegistered { get; set; }
        public byte[] Image { get; set; }
    }

    public static class Printers
    {
        /// <summary>
        /// The printers file; null means printers.xml beside the program.
        /// </summary>
        public static string FilePath { get; set; }

        /// <summary>
        /// Gets the ports of the printers, in the printers' name order.
        /// </summary>
        public static List<string> GetPorts()
        {
            return Read().OrderBy(p => p.Name).Select(p => p.Port).ToList();
        }

        /// <summary>
        /// Gets what the printer on the port reports, or null when no printer is listed there.
        /// </summary>
        public static PrinterInfo GetPrinter(string port)
        {
            return Read().FirstOrDefault(p => p.Port == port);
        }

        private static IEnumerable<PrinterInfo> Read()
        {
            string path = FilePath ?? Path.Combine(Path.GetDirectoryName(typeof(Printers).Assembly.Location), "printers.xml");
            if (!File.Exists(path) || new FileInfo(path).Length == 0)
            {
                return new PrinterInfo[0];
            }
            string folder = Path.GetDirectoryName(Path.GetFullPath(path));
            return XDocument.Load(path).Root.Elements("Printer").Select(x => new PrinterInfo
            {
                Port = (string)x.Attribute("Port"),
                Name = (string)x.Attribute("Name"),
                Model = (string)x.Attribute("Model"),
                IsColor = (bool?)x.Attribute("Color") ?? false,
                Toner = new TonerItem
                {
                    Black = (double?)x.Attribute("Black") ?? 0,
                    Cyan = (double?)x.Attribute("Cyan") ?? 0,
                    Magenta = (double?)x.Attribute("Magenta") ?? 0,
                    Yellow = (double?)x.Attribute("Yellow") ?? 0
                },
                IsOnline = (string)x.Attribute("State") != "OFFLINE",
                OrderSuppliesURL = (string)x.Attribute("OrderSuppliesURL"),
                IsDRSRegistered = (bool?)x.Attribute("DRSRegistered"),
                Image = ReadImage(folder, (string)x.Attribute("Image"))
            }).ToList();
        }

        private static byte[] ReadImage(string folder, string fileName)
        {
            string path = string.IsNullOrEmpty(fileName) ? null : Path.Combine(folder, fileName);
            if (path == null || !File.Exists(path))
            {
                return null;
            }
            return File.ReadAllBytes(path);
        }
    }
}
