// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX.dll), which needs Windows: the maths types
// that VirtualHaunt calls, in Direct3D's convention (row vectors, the leftmost factor applies first).
using System;

namespace Microsoft.DirectX
{
    public struct Vector3
    {
        public float X, Y, Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }

    /// <summary>
    /// GraphicsStream holds no data in this stub; the real class is a Stream over graphics memory.
    /// </summary>
    public class GraphicsStream
    {
    }

    public struct Matrix
    {
        public float M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44;

        private Matrix(float[] m)
        {
            M11 = m[0]; M12 = m[1]; M13 = m[2]; M14 = m[3];
            M21 = m[4]; M22 = m[5]; M23 = m[6]; M24 = m[7];
            M31 = m[8]; M32 = m[9]; M33 = m[10]; M34 = m[11];
            M41 = m[12]; M42 = m[13]; M43 = m[14]; M44 = m[15];
        }

        private float[] ToArray()
        {
            return new[] { M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44 };
        }

        public static Matrix operator *(Matrix left, Matrix right)
        {
            float[] a = left.ToArray(), b = right.ToArray(), r = new float[16];
            for (var row = 0; row < 4; row++)
                for (var col = 0; col < 4; col++)
                    for (var k = 0; k < 4; k++)
                        r[row * 4 + col] += a[row * 4 + k] * b[k * 4 + col];
            return new Matrix(r);
        }

        public static Matrix Scaling(float x, float y, float z)
        {
            return new Matrix(new[] { x, 0, 0, 0, 0, y, 0, 0, 0, 0, z, 0, 0, 0, 0, 1f });
        }

        public static Matrix Translation(float x, float y, float z)
        {
            return new Matrix(new[] { 1f, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, x, y, z, 1 });
        }

        public static Matrix Translation(Vector3 v)
        {
            return Translation(v.X, v.Y, v.Z);
        }

        /// <summary>Rolls about Z, then pitches about X, then yaws about Y.</summary>
        public static Matrix RotationYawPitchRoll(float yaw, float pitch, float roll)
        {
            float cr = (float)Math.Cos(roll), sr = (float)Math.Sin(roll);
            float cp = (float)Math.Cos(pitch), sp = (float)Math.Sin(pitch);
            float cy = (float)Math.Cos(yaw), sy = (float)Math.Sin(yaw);
            var rollZ = new Matrix(new[] { cr, sr, 0, 0, -sr, cr, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1f });
            var pitchX = new Matrix(new[] { 1f, 0, 0, 0, 0, cp, sp, 0, 0, -sp, cp, 0, 0, 0, 0, 1 });
            var yawY = new Matrix(new[] { cy, 0, -sy, 0, 0, 1, 0, 0, sy, 0, cy, 0, 0, 0, 0, 1f });
            return rollZ * pitchX * yawY;
        }

        public static Matrix LookAtLH(Vector3 eye, Vector3 at, Vector3 up)
        {
            var z = Normalize(new Vector3(at.X - eye.X, at.Y - eye.Y, at.Z - eye.Z));
            var x = Normalize(Cross(up, z));
            var y = Cross(z, x);
            return new Matrix(new[] { x.X, y.X, z.X, 0, x.Y, y.Y, z.Y, 0, x.Z, y.Z, z.Z, 0,
                                      -Dot(x, eye), -Dot(y, eye), -Dot(z, eye), 1 });
        }

        public static Matrix PerspectiveFovLH(float fieldOfViewY, float aspectRatio, float znearPlane, float zfarPlane)
        {
            var yScale = 1 / (float)Math.Tan(fieldOfViewY / 2);
            var depth = zfarPlane / (zfarPlane - znearPlane);
            return new Matrix(new[] { yScale / aspectRatio, 0, 0, 0, 0, yScale, 0, 0, 0, 0, depth, 1,
                                      0, 0, -znearPlane * depth, 0 });
        }

        private static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }

        private static float Dot(Vector3 a, Vector3 b)
        {
            return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        }

        private static Vector3 Normalize(Vector3 v)
        {
            var length = (float)Math.Sqrt(Dot(v, v));
            return new Vector3(v.X / length, v.Y / length, v.Z / length);
        }
    }
}
