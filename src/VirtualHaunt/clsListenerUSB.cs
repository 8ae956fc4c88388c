/*
 * Watches USB packets through a Monitoring object and copies a 256-byte window of each DMX packet
 * into the channel array. After every packet, the form's rawData slot for this card gets a copy of
 * that array. OnPacketDown is attached before Connect. For the other card names nothing is
 * decoded, so the array is still copied out but stays unchanged.
 */
using hhdusbmcLib;
using System;

namespace VirtualHaunt
{
    class clsListenerUSB
    {
        /// <summary>
        /// Sets both the size of aryData and the number of bytes copied from each DMX packet.
        /// </summary>
        const int totalServos = 256;
        private int offset;
        private Monitoring monitor;
        private frmMain eventForm;
        private int numCard;
        private int[] aryData;
        private string curCard;
        private string curPort;

        public clsListenerUSB(frmMain eventForm, int numCard, string curCard, string curPort, int offset)
        {
            this.eventForm = eventForm;
            this.numCard = numCard;
            this.curCard = curCard;
            this.curPort = curPort;
            this.offset = offset;
            this.aryData = new int[totalServos];
            this.monitor = new Monitoring();
            this.monitor.OnPacketDown += monitor_OnPacketDown;
            this.monitor.Connect(curPort);
        }

        public void Close()
        {
            if (this.monitor.Connected)
            {
                this.monitor.Disconnect();
            }
        }

        public delegate void DumpDelegate(int[] data);

        private void Translate( Array array)
        {
            byte[] bArray = (byte[])array;

            // Ensure that reset packet is not included
            if (bArray[17] == 2)
            {
                // Packets whose byte 17 is not 2 never reach a decoder, but the caller still
                // copies the previous array out.
                switch (curCard)
                {
                    case "miniSSC":
                        break;
                    case "SV203":
                        break;
                    case "Parallax":
                        break;
                    case "Pololu":
                        break;
                    case "SSC32":
                        break;
                    case "DMX":
                        DMX(bArray);
                        break;
                }
            }
        }

        private void DumpInternal(int[] data)
        {
            // The clone keeps rawData separate from aryData, which the next packet overwrites.
            eventForm.rawData[numCard] = (int[])data.Clone();
        }

        /// <summary>
        /// The form's Invoke blocks this packet callback until DumpInternal has stored a copy of the
        /// data in rawData[numCard].
        /// </summary>
        private void monitor_OnPacketDown(DateTime time, Array array)
        {
            Translate(array);
            eventForm.Invoke(new DumpDelegate(this.DumpInternal), this.aryData);
        }

        private void DMX(byte[] bArray)
        {
            // With offset 20, packet bytes 20 to 275 become channels 0 to 255. A packet shorter
            // than offset+256 bytes throws IndexOutOfRangeException.
            for (var i= offset; i <=offset +totalServos-1; i++)
            {
                this.aryData[i - offset] = bArray[i];
            }
        }
    }

}
