using System.Collections.Generic;
using System.ServiceModel;

namespace Grassland.POSDevice.Common
{
    /// <summary>
    /// The kinds of device the POS device service lists.
    /// </summary>
    public enum POSDeviceType
    {
        Printer,
        CashDrawer,
    }

    /// <summary>
    /// The POS device service's contract, as the settings screen calls it over the "grasslandpos" endpoint.
    /// </summary>
    [ServiceContract]
    public interface IGrasslandPOSDeviceService
    {
        [OperationContract]
        List<string> RetrieveDevices(POSDeviceType type);

        [OperationContract]
        void SetCashDrawer(string name);

        [OperationContract]
        void SetPrinter(string name);

        [OperationContract]
        void OpenCashDrawer();
    }
}
