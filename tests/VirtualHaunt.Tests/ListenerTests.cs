/*
 * Drives clsListener and clsListenerUSB through a temporary file used as the port. Each test
 * appends a packet, pumps the form's messages until rawData[0] is filled, and checks the decoded
 * channel positions. Reading form.Handle in the constructor creates the window, and rawData gets
 * the single slot that the listeners write as card 0.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace VirtualHaunt.Tests
{
    public class ListenerTests
    {
        private readonly frmMain form = new frmMain();
        private readonly string port = Path.GetTempFileName();

        public ListenerTests()
        {
            var handle = form.Handle;
            form.rawData = new int[1][];
        }

        private int[] Receive(byte[] packet)
        {
            // Slot 0 is cleared first, so a non-null value proves this packet was handled. The
            // assert fails after PumpUntil's default 5 seconds.
            form.rawData[0] = null;
            Port.Append(port, packet);
            Assert.True(Port.PumpUntil(() => form.rawData[0] != null));
            return form.rawData[0];
        }

        /// <summary>
        /// Each case is a card model, the raw bytes and the expected channel/position pairs. For
        /// example, Pololu's expected 6000 equals 46 × 128 + 112, Parallax's 500 equals 244 + 1 ×
        /// 256, and the SSC32 packet carries two commands.
        /// </summary>
        [Theory]
        [InlineData("miniSSC", new byte[] { 255, 5, 128 }, new[] { 5, 128 })]
        [InlineData("SV203", new byte[] { (byte)'B', (byte)'D', (byte)'1', (byte)' ', (byte)'S', (byte)'V', (byte)'3', (byte)' ', (byte)'M', (byte)'1', (byte)'0', (byte)'0', 13 }, new[] { 2, 99 })]
        [InlineData("Parallax", new byte[] { (byte)'!', (byte)'S', (byte)'C', 4, 0, 244, 1, 13, 0, 0, 0 }, new[] { 4, 500 })]
        [InlineData("Pololu", new byte[] { 128, 1, 4, 3, 46, 112 }, new[] { 3, 6000 })]
        [InlineData("SSC32", new byte[] { (byte)'#', (byte)'5', (byte)' ', (byte)'P', (byte)'1', (byte)'5', (byte)'0', (byte)'0', 13,
                                          (byte)'#', (byte)'6', (byte)' ', (byte)'P', (byte)'1', (byte)'0', (byte)'0', (byte)'0', 13 }, new[] { 5, 1500, 6, 1000 })]
        public void SerialCardsAreDecodedIntoTheirChannels(string card, byte[] packet, int[] channelsAndPositions)
        {
            var listener = new clsListener(form, 0, card, port);
            var data = Receive(packet);
            listener.Close();

            // Only the listed channels are checked; the other entries of the array are not.
            for (var i = 0; i < channelsAndPositions.Length; i += 2)
            {
                Assert.Equal(channelsAndPositions[i + 1], data[channelsAndPositions[i]]);
            }
        }

        [Fact]
        public void DmxIsCopiedFromTheOffset()
        {
            var listener = new clsListenerUSB(form, 0, "DMX", port, 20);
            var packet = new byte[276];
            // A 2 at byte 17 gets the packet decoded, while the 1 in the next test gets it
            // skipped.
            packet[17] = 2;
            for (var i = 0; i < 256; i++)
            {
                // Channels 0 to 255 must receive 255 down to 0, read from offset 20 onward.
                packet[20 + i] = (byte)(255 - i);
            }
            var data = Receive(packet);
            listener.Close();

            Assert.Equal(Enumerable.Range(0, 256).Select(i => 255 - i), data);
        }

        [Fact]
        public void SkippedPacketsChangeNothingAndCloseStopsTheListener()
        {
            var parallax = new clsListener(form, 0, "Parallax", port);
            // A skipped packet still fills the slot, but with an array of zeros.
            Assert.All(Receive(new byte[] { (byte)'!', (byte)'S', (byte)'C', 83, 0, 244, 1, 13, 0, 0, 0 }), p => Assert.Equal(0, p));
            parallax.Close();

            var usb = new clsListenerUSB(form, 0, "DMX", port, 0);
            var packet = Enumerable.Repeat((byte)7, 256).ToArray();
            packet[17] = 1;
            Assert.All(Receive(packet), p => Assert.Equal(0, p));
            usb.Close();

            // A listener of type DMX does not decode the miniSSC bytes that the miniSSC case
            // decodes.
            var dmx = new clsListener(form, 0, "DMX", port);
            Assert.All(Receive(new byte[] { 255, 5, 128 }), p => Assert.Equal(0, p));
            dmx.Close();

            // After Close, an appended packet must not reach the slot within 300 ms.
            form.rawData[0] = null;
            Port.Append(port, new byte[] { 255, 5, 128 });
            Assert.False(Port.PumpUntil(() => form.rawData[0] != null, 300));
        }
    }
}
