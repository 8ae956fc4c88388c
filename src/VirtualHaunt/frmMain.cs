/*
 * Builds a Direct3D scene from appSettings. Each SkeletonN entry makes a unitSkeleton, and each
 * SkeletonN.Property entry ties one of its float properties to a channel of a card, with a raw min
 * and max. Each CardN entry starts a listener that fills rawData[N]: clsListenerUSB when the
 * entry's first value is USB, clsListener otherwise. A 30 ms timer then copies the latest raw
 * values onto the mapped properties and draws the enabled skeletons. Closing stops the timer
 * before closing the listeners and disposing the skeletons and the device, so no tick renders into
 * disposed objects.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace VirtualHaunt
{
    public class frmMain : Form
    {
        /// <summary>
        /// The last positions each card sent, one slot per card, filled by the listeners on this
        /// form's thread.
        /// </summary>
        public int[][] rawData;

        internal Device device;
        internal readonly List<unitSkeleton> skeletons = new List<unitSkeleton>();
        /// <summary>
        /// Close methods of the listeners that OnLoad starts, called in the same order when the
        /// form closes.
        /// </summary>
        private readonly List<Action> closeListeners = new List<Action>();
        private readonly List<Mapping> mappings = new List<Mapping>();
        /// <summary>
        /// A Windows Forms timer, so RenderFrame runs on the UI thread and reads rawData on the
        /// same thread the listeners write it on.
        /// </summary>
        private readonly Timer timer = new Timer { Interval = 30 };

        /// <summary>Moves a float property of a skeleton from one channel of a card.</summary>
        private class Mapping
        {
            public unitSkeleton Skeleton;
            public PropertyInfo Property;
            /// <summary>
            /// Card indexes rawData, and Channel indexes that card's array.
            /// </summary>
            public int Card, Channel;
            /// <summary>
            /// Raw Min maps to -1 and raw Max to +1; values outside Min..Max are not clamped.
            /// </summary>
            public float Min, Max;
        }

        public frmMain()
        {
            Text = "VirtualHaunt";
            ClientSize = new Size(640, 480);
            timer.Tick += (sender, e) => RenderFrame();
        }

        /// <summary>
        /// Empty entries are dropped, so repeated spaces do not shift the field positions.
        /// </summary>
        private static string[] Values(string setting)
        {
            return setting.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Invariant culture makes a dot the decimal separator whatever the machine's locale; text
        /// that is not a number throws FormatException.
        /// </summary>
        private static float Number(string value)
        {
            return float.Parse(value, CultureInfo.InvariantCulture);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            var settings = ConfigurationManager.AppSettings;

            // Renders into this form's window with a 16-bit depth buffer.
            device = new Device(0, Microsoft.DirectX.Direct3D.DeviceType.Hardware, this, CreateFlags.SoftwareVertexProcessing,
                                new PresentParameters { Windowed = true, SwapEffect = SwapEffect.Discard, EnableAutoDepthStencil = true, AutoDepthStencilFormat = DepthFormat.D16 });
            // Camera 10 units back on -Z, looking at the origin with Y up. The projection has a
            // 45° vertical field of view, an aspect ratio from the client area (640/480 ≈ 1.33)
            // and a depth range of 1 to 100.
            device.Transform.View = Matrix.LookAtLH(new Vector3(0, 0, -10), new Vector3(0, 0, 0), new Vector3(0, 1, 0));
            device.Transform.Projection = Matrix.PerspectiveFovLH((float)Math.PI / 4, (float)ClientSize.Width / ClientSize.Height, 1f, 100f);
            // One white directional light, shining forward along +Z and tilted downward.
            device.Lights[0].Type = LightType.Directional;
            device.Lights[0].Diffuse = Color.White;
            device.Lights[0].Direction = new Vector3(0, -0.5f, 1);
            device.Lights[0].Enabled = true;

            // Reads Skeleton0, Skeleton1 and so on up to the first missing index, so a gap ends
            // the list. Each entry has ten space-separated fields: two vectors of three floats, a
            // scale, a colour name, hasBody and one more boolean.
            for (var n = 0; settings["Skeleton" + n] != null; n++)
            {
                var v = Values(settings["Skeleton" + n]);
                var skeleton = new unitSkeleton(device, n, new Vector3(Number(v[0]), Number(v[1]), Number(v[2])),
                                                new Vector3(Number(v[3]), Number(v[4]), Number(v[5])), Number(v[6]),
                                                Color.FromName(v[7]), bool.Parse(v[8]), bool.Parse(v[9]));
                skeletons.Add(skeleton);
                // Any public float property of unitSkeleton can be driven. For example,
                // Skeleton0.Yaw = "0 0 500 2500" ties Yaw to card 0, channel 0, with a raw 500
                // giving -1 and a raw 2500 giving +1.
                foreach (var property in typeof(unitSkeleton).GetProperties().Where(p => p.PropertyType == typeof(float)))
                {
                    var mapping = settings["Skeleton" + n + "." + property.Name];
                    if (mapping != null)
                    {
                        var m = Values(mapping);
                        mappings.Add(new Mapping { Skeleton = skeleton, Property = property, Card = int.Parse(m[0]), Channel = int.Parse(m[1]),
                                                   Min = Number(m[2]), Max = Number(m[3]) });
                    }
                }
            }

            // CardN entries are counted first, so rawData has one slot per card before any
            // listener can write into it.
            var cards = 0;
            while (settings["Card" + cards] != null)
            {
                cards++;
            }
            rawData = new int[cards][];
            for (var n = 0; n < cards; n++)
            {
                var v = Values(settings["Card" + n]);
                // A card entry is its type, then a card model and a port; USB entries add an
                // integer offset as a fourth field.
                if (v[0] == "USB")
                {
                    // Only each listener's Close delegate is kept, and that delegate keeps the
                    // listener object reachable.
                    closeListeners.Add(new clsListenerUSB(this, n, v[1], v[2], int.Parse(v[3])).Close);
                }
                else
                {
                    closeListeners.Add(new clsListener(this, n, v[1], v[2]).Close);
                }
            }
            // The timer starts only after the mappings and rawData exist, because RenderFrame
            // indexes both.
            timer.Start();
        }

        /// <summary>
        /// Sets each mapped property from its card's last positions, min giving -1 and max +1, then
        /// draws every enabled skeleton.
        /// </summary>
        private void RenderFrame()
        {
            foreach (var m in mappings)
            {
                var data = rawData[m.Card];
                if (data != null)
                {
                    // With Min 500 and Max 2500, a raw 1500 gives (1000 / 2000) × 2 − 1 = 0, and a
                    // raw 2500 gives 1.
                    m.Property.SetValue(m.Skeleton, (data[m.Channel] - m.Min) / (m.Max - m.Min) * 2 - 1);
                }
            }
            // Colour and depth (1 = far) are reset every frame before drawing.
            device.Clear(ClearFlags.Target | ClearFlags.ZBuffer, Color.MidnightBlue, 1f, 0);
            device.BeginScene();
            // Disabled skeletons still have their properties updated but are not drawn.
            foreach (var skeleton in skeletons.Where(s => s.enabled))
            {
                skeleton.Render();
            }
            device.EndScene();
            device.Present();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The timer stops first so no tick renders while the listeners, skeletons and device
            // are torn down.
            timer.Stop();
            closeListeners.ForEach(close => close());
            skeletons.ForEach(skeleton => skeleton.Dispose());
            // device is still null if the form closes before OnLoad has run.
            device?.Dispose();
            base.OnFormClosing(e);
        }
    }
}
