/*
 * Checks unitSkeleton against a Device that records every DrawSubset. Frame starts a scene,
 * renders one skeleton and returns each recorded subset, world matrix and material. The tests read
 * angles back out of matrix entries: M23 of a pure X rotation is the sine of the pitch, and M11 of
 * a pure Y rotation is the cosine of the yaw.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Xunit;

namespace VirtualHaunt.Tests
{
    public class SkeletonTests
    {
        private readonly Device device = new Device(0, Microsoft.DirectX.Direct3D.DeviceType.Hardware, new Control(), CreateFlags.SoftwareVertexProcessing, new PresentParameters());

        /// <summary>
        /// Both vectors are zero, the colour is red (it shows up as the eye colour) and the last
        /// flag is true.
        /// </summary>
        private unitSkeleton NewSkeleton(float scale = 1, bool hasBody = true)
        {
            return new unitSkeleton(device, 0, new Vector3(), new Vector3(), scale, Color.Red, hasBody, true);
        }

        private (int Subset, Matrix World, Material Material)[] Frame(unitSkeleton skeleton)
        {
            // BeginScene empties Drawn, so each call returns only this render's draws.
            device.BeginScene();
            skeleton.Render();
            return device.Drawn.ToArray();
        }

        [Fact]
        public void MeshesLoadFromTheEmbeddedResourcesWithTheirColours()
        {
            var skeleton = NewSkeleton();
            var drawn = Frame(skeleton);

            // skull 3 subsets, two eyes of 3, body 1, two arms of upper, lower and hand
            Assert.Equal(16, drawn.Length);
            // Draws 0 to 2 are the skull, 3 to 5 one eye and 6 to 8 the other; the third subset of
            // each eye takes eyeColor.
            Assert.Equal(new[] { Color.AntiqueWhite, Color.Bisque, Color.Bisque }, drawn.Take(3).Select(d => d.Material.Diffuse));
            Assert.Equal(Color.Red, drawn[5].Material.Diffuse);
            skeleton.eyeColor = Color.Lime;
            Assert.Equal(Color.Lime, Frame(skeleton)[5].Material.Diffuse);

            // A missing resource throws a plain Exception whose message starts with the assembly
            // name.
            var ex = Assert.Throws<Exception>(() => new clsFunctions().GetEmbeddedFile("VirtualHaunt", "resource.missing.x"));
            Assert.StartsWith("VirtualHaunt: ", ex.Message);
        }

        [Fact]
        public void RenderAddsTheJawToSkullSubsetsZeroAndOneAndDrawsNoBodyWithoutOne()
        {
            var skeleton = NewSkeleton(hasBody: false);
            skeleton.Pitch = 0.4f;
            skeleton.JawPitch = 0.5f;
            var drawn = Frame(skeleton);

            // With Pitch 0.4 and JawPitch 0.5, the test expects skull pitch 0.2 on subset 2 and
            // 0.5 more on subsets 0 and 1: sin 0.7 against sin 0.2.
            Assert.Equal((float)Math.Sin(0.7), drawn[0].World.M23, 5);
            Assert.Equal((float)Math.Sin(0.7), drawn[1].World.M23, 5);
            Assert.Equal((float)Math.Sin(0.2), drawn[2].World.M23, 5);
            // Nine draws means skull and eyes only; without a body, the body and both arms (seven
            // draws) are left out.
            Assert.Equal(9, drawn.Length);
        }

        [Fact]
        public void EyesMirrorEachOtherAndScaleWithTheSkull()
        {
            var drawn = Frame(NewSkeleton(scale: 2));
            Matrix right = drawn[3].World, left = drawn[6].World;

            // Each eye's M11 equals the skull's at scale 2, so the eyes scale with it.
            Assert.Equal(drawn[0].World.M11, right.M11, 5);
            Assert.Equal(drawn[0].World.M11, left.M11, 5);
            // The eyes sit at x −0.5 and +0.5, with the same y and z.
            Assert.Equal(-0.5f, right.M41, 5);
            Assert.Equal(-right.M41, left.M41, 5);
            Assert.Equal(right.M42, left.M42, 5);
            Assert.Equal(right.M43, left.M43, 5);
        }

        [Fact]
        public void SettersKeepTheirRules()
        {
            var skeleton = NewSkeleton();
            skeleton.Yaw = 0.5f;
            skeleton.Yaw = 2;
            Assert.Equal(2, skeleton.Yaw);
            // The getter returns 2, but the frame is still drawn with yaw 0.5, so the value just
            // set does not reach the matrix.
            Assert.Equal((float)Math.Cos(0.5), Frame(skeleton)[2].World.M11, 5);

            // While hasBody is true, −15 is refused and the value stays 0, but −5 is accepted;
            // without a body, −15 is kept.
            skeleton.positionY = -15;
            Assert.Equal(0, skeleton.positionY);
            skeleton.positionY = -5;
            Assert.Equal(-5, skeleton.positionY);
            skeleton.hasBody = false;
            skeleton.positionY = -15;
            Assert.Equal(-15, skeleton.positionY);

            // staticYaw is wrapped by one turn, so 7 becomes 7 − 2π ≈ 0.717, and that angle is the
            // one drawn.
            skeleton.staticYaw = 7;
            Assert.Equal(7 - 6.2831855f, skeleton.staticYaw, 5);
            Assert.Equal((float)Math.Cos(7 - 6.2831855f), Frame(skeleton)[2].World.M11, 5);
        }
    }
}
