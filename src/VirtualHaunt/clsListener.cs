/*
 * Watches serial writes on one port through a Monitoring object and turns each written packet into
 * positions in a 256-entry channel array. The curCard name picks the decoder. After every packet,
 * the array is copied into the form's rawData slot for this card. aryData lives across packets, so
 * a channel that a packet does not mention keeps its last value. The constructor attaches OnWrite
 * before Connect; Close disconnects only while connected.
 */
using hhdspmcLib;
using System;
using System.Windows.Forms;

namespace VirtualHaunt
{
    class clsListener
    {
        private Monitoring monitor;
        private frmMain eventForm;
        private int numCard;
        private int[] aryData;
        /// <summary>
        /// Names without a decoder, and "DMX", leave aryData unchanged, but it is still copied out
        /// after each packet.
        /// </summary>
        private string curCard;    // Parallax, Pololu, SSC32, DMX, SV203, miniSSC

        public clsListener(frmMain eventForm, int numCard, string curCard, string port)
        {
            this.eventForm = eventForm;
            this.numCard = numCard;
            this.curCard = curCard;
            // 256 entries cover every byte-valued channel index used by MiniSSC, Parallax and
            // Pololu. The text decoders parse numbers that may fall outside this range.
            this.aryData = new int[256];
            this.monitor = new Monitoring();
            this.monitor.OnWrite += monitor_OnWrite;
            this.monitor.Connect(port);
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
            // Throws InvalidCastException if the monitor delivers anything other than a byte
            // array.
            byte[] bArray = (byte[])array;

            switch (curCard)
            {
                case "miniSSC":
                    MiniSSC(bArray);
                    break;
                case "SV203":
                    SV203(bArray);
                    break;
                case "Parallax":
                    Parallax(bArray);
                    break;
                case "Pololu":
                    Pololu(bArray);
                    break;
                case "SSC32":
                    SSC32(bArray);
                    break;
                case "DMX":
                    break;
            }
        }

        private void DumpInternal(int[] data)
        {
            // The clone keeps the stored snapshot from changing when later packets update aryData.
            eventForm.rawData[numCard] = (int[])data.Clone();
        }

        /// <summary>
        /// Invoke runs DumpInternal on the form's thread and blocks this callback until it returns.
        /// It stores a copy, so the array in rawData is only touched on that thread.
        /// </summary>
        private void monitor_OnWrite(DateTime time, Array array)
        {
            Translate(array);
            eventForm.Invoke(new DumpDelegate(this.DumpInternal), this.aryData);
            Console.WriteLine("Got it SERIAL");
        }

        private void MiniSSC(byte[] bArray)
        {
            // Reads 3-byte frames, skips the first byte of each, and uses the second as channel
            // and the third as position. Bytes xx 05 7F set aryData[5] = 127. Integer division
            // drops any trailing partial frame.
            for (var i = 0; i < (bArray.Length / 3); i++)
            {
                aryData[bArray[i * 3 + 1]] = bArray[i * 3 + 2];
            }
        }

        private void SV203(byte[] bArray)
        {
            string strNum = "";
            string strPos = "";
            int lastOp = 0;

            // Skips the first six bytes, then parses digit text. Before byte 77, digits build the
            // channel; byte 77 switches to the position, and the byte right after it is read as
            // the first position digit. Byte 13 stores the pair and skips the six bytes after it.
            // Channel "3" and position "101" give aryData[2] = 100, because both are reduced by
            // one. Non-digit text makes int.Parse throw.
            for (var i = 6; i <= bArray.Length - 1; i++)
            {
                if (bArray[i] == 77)
                {
                    i = i + 1;
                    lastOp = lastOp + 1;
                }
                else if (bArray[i] == 13)
                {
                    i = i + 6;
                    lastOp = lastOp + 1;
                }

                switch (lastOp)
                {
                    case 0:
                        strNum = strNum + (Convert.ToChar(bArray[i])).ToString();
                        break;
                    case 1:
                        strPos = strPos + (Convert.ToChar(bArray[i])).ToString();
                        break;
                    case 2:
                        aryData[int.Parse(strNum) - 1] = int.Parse(strPos) - 1;
                        lastOp = 0;
                        strNum = "";
                        strPos = "";
                        break;
                }
            }
        }

        private void Parallax(byte[] bArray)
        {
            // Packets whose byte 3 is 83 are ignored. Otherwise, 11-byte frames hold the channel
            // at offset 3 and a little-endian position at offsets 5 (low) and 6 (high): 0xF4, 0x01
            // gives 500.
            if (bArray[3] != 83)
            {
                for (var i = 0; i < (bArray.Length / 11); i++)
                {
                    this.aryData[bArray[i * 11 + 3]] = bArray[i * 11 + 6] * 256 + bArray[i * 11 + 5];
                }
            }
        }

        private void Pololu(byte[] bArray)
        {
            // Decodes only packets whose byte 2 is 4. Each 6-byte frame holds the channel at
            // offset 3 and a position of byte4*128 + byte5: 0x0B, 0x38 gives 11*128+56 = 1464.
            if (bArray[2] == 4)
            {
                for (var i = 0; i < (bArray.Length / 6); i++)
                {
                    this.aryData[bArray[i * 6 + 3]] = bArray[i * 6 + 4] * 128 + bArray[i * 6 + 5];
                }
            }
        }

        private void SSC32(byte[] bArray)
        {
            var strNum = "";
            var strPos = "";
            var lastOp = 0;

            // Starts at index 1, then collects channel digits until byte 32. The space and the one
            // byte after it are skipped, and position digits follow. Byte 13 stores the pair, and
            // the byte after it is skipped. A skipped byte, "5", a space, a skipped byte, "1500"
            // and then 13 give aryData[5] = 1500, with no offset applied.
            for (var i = 1; i <= bArray.Length - 1; i++)
            {
                if (bArray[i] == 32)
                {
                    i = i + 2;
                    lastOp = lastOp + 1;
                }
                else if (bArray[i] == 13)
                {
                    i = i + 1;
                    lastOp = lastOp + 1;
                }

                switch (lastOp)
                {
                    case 0:
                        strNum = strNum + (Convert.ToChar(bArray[i])).ToString();
                        break;
                    case 1:
                        strPos = strPos + (Convert.ToChar(bArray[i])).ToString();
                        break;
                    case 2:
                        aryData[int.Parse(strNum)] = int.Parse(strPos);
                        lastOp = 0;
                        strNum = "";
                        strPos = "";
                        break;
                }
            }
        }
    }

}
