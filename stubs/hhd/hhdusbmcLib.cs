// Stand-in for the USB port-monitor COM component (the USB sibling of hhdspmc.dll), which needs
// Windows: Connect takes the port name, a file here, and each block sent to it is raised as
// OnPacketDown.
using System;
using hhdStubs;

namespace hhdusbmcLib
{
    public class Monitoring : PortFileMonitor, IMonitoring, _IMonitoringEvents_Event
    {
        public event _IMonitoringEvents_OnPacketDownEventHandler OnPacketDown;

        public void Connect(object pDevice, bool bHighPrecision = false, object bHeadersOnly = null)
        {
            Watch(pDevice);
        }

        protected override void Raise(byte[] bytes)
        {
            OnPacketDown?.Invoke(DateTime.Now, bytes);
        }
    }
}
