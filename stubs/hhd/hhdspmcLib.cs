// Stand-in for the serial port-monitor COM component (hhdspmc.dll), which needs Windows: Connect
// takes the port name, a file here, and each block written to it is raised as OnWrite.
using System;
using hhdStubs;

namespace hhdspmcLib
{
    public interface Device : IDevice
    {
    }

    public class Monitoring : PortFileMonitor, IMonitoring, _IMonitoringEvents_Event
    {
        public event _IMonitoringEvents_OnWriteEventHandler OnWrite;

        public void Connect(object pDevice, bool bVal = false)
        {
            Watch(pDevice);
        }

        protected override void Raise(byte[] bytes)
        {
            OnWrite?.Invoke(DateTime.Now, bytes);
        }
    }
}
