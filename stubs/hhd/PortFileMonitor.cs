// Stand-in for what the serial and USB port-monitor COM components (hhdspmc.dll and its USB
// sibling) share; they need Windows. The port named at Connect is a file here, created empty if
// missing, and each block of bytes appended to it from then on is reported as written to the port.
using System.IO;
using System.Threading;

namespace hhdStubs
{
    public abstract class PortFileMonitor
    {
        private volatile bool _connected;

        public bool Connected
        {
            get { return _connected; }
        }

        /// <summary>Polls the file from where it ends now, about every 20 ms, on a background thread.</summary>
        protected void Watch(object pDevice)
        {
            var path = (string)pDevice;
            long position;
            using (var file = Open(path))
            {
                position = file.Length;
            }
            _connected = true;
            new Thread(() =>
            {
                while (_connected)
                {
                    Thread.Sleep(20);
                    byte[] bytes;
                    using (var file = Open(path))
                    {
                        if (file.Length <= position)
                        {
                            continue;
                        }
                        file.Position = position;
                        bytes = new BinaryReader(file).ReadBytes((int)(file.Length - position));
                    }
                    position += bytes.Length;
                    if (_connected)
                    {
                        Raise(bytes);
                    }
                }
            }) { IsBackground = true }.Start();
        }

        private static FileStream Open(string path)
        {
            return new FileStream(path, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite);
        }

        protected abstract void Raise(byte[] bytes);

        public void Disconnect()
        {
            _connected = false;
        }
    }
}
