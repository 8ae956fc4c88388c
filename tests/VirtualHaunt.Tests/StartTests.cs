/*
 * Runs frmMain end to end. Showing it loads the settings and starts the listeners, an SSC32
 * command on the port sets the first skeleton's Yaw through its mapping, and closing the form
 * stops the listener from writing rawData.
 */
using System;
using Xunit;

namespace VirtualHaunt.Tests
{
    /// <summary>Runs the form on the test App.config: Card0 is SSC32 on test_start_port, Card1 sends nothing.</summary>
    public class StartTests
    {
        [Fact]
        public void ServoPositionsMoveTheSkeletonUntilTheFormCloses()
        {
            var form = new frmMain();
            form.Show();
            var skeleton = form.skeletons[0];

            // A position of 2500 must give Yaw exactly 1, so the configured mapping puts 2500 at
            // its max.
            Port.Append("test_start_port", "#0 P2500\r");
            Assert.True(Port.PumpUntil(() => skeleton.Yaw == 1));
            Assert.Equal((float)Math.Cos(1), form.device.Drawn[2].World.M11, 5);
            // Pitch stays 0: the command on channel 0 moved only Yaw.
            Assert.Equal(0, skeleton.Pitch);

            form.Close();
            form.rawData[0] = null;
            Port.Append("test_start_port", "#0 P500\r");
            Assert.False(Port.PumpUntil(() => form.rawData[0] != null, 300));
        }
    }
}
