namespace EasyPrinterManagerV2.Model.DeviceMgr
{
    /// <summary>
    /// The toner levels of a printer, in percent.
    /// </summary>
    public class TonerItem
    {
        #region Properties
        public double Black { get; set; }
        public double Cyan { get; set; }
        public double Magenta { get; set; }
        public double Yellow { get; set; }
        #endregion
    }
}
