// Stand-in for Managed DirectX 1.1 Direct3D (Microsoft.DirectX.Direct3D.dll), a renderer that needs
// Windows and Direct3D 9. The device keeps what it is given, Clear paints its control with the
// colour, and each DrawSubset is recorded in Drawn (emptied by BeginScene), its only output.
// Mesh.FromStream reads the counts, face colours and normals of a text .x file.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Microsoft.DirectX.Direct3D
{
    public enum DeviceType { Hardware, Reference, Software }
    public enum CreateFlags { SoftwareVertexProcessing, HardwareVertexProcessing }
    public enum SwapEffect { Discard, Flip, Copy }
    public enum DepthFormat { D16 }
    public enum LightType { Point, Spot, Directional }
    public enum MeshFlags { Managed }
    public enum CleanType { BackFacing }

    [Flags]
    public enum ClearFlags { Target = 1, ZBuffer = 2 }

    [Flags]
    public enum VertexFormats { None = 0, Position = 2, Normal = 16 }

    public class PresentParameters
    {
        public bool Windowed;
        public SwapEffect SwapEffect;
        public bool EnableAutoDepthStencil;
        public DepthFormat AutoDepthStencilFormat;
    }

    public class Transforms
    {
        public Matrix World, View, Projection;
    }

    public class Light
    {
        public LightType Type;
        public Color Diffuse;
        public Vector3 Direction;
        public bool Enabled;
    }

    public struct Material
    {
        public Color Diffuse;
    }

    public struct ExtendedMaterial
    {
        public Material Material3D;
    }

    public class Texture
    {
    }

    public class Device : IDisposable
    {
        private readonly Control _control;
        private readonly Texture[] _textures = new Texture[8];

        /// <summary>
        /// Adapter, device type, flags and present parameters are all ignored here. The real
        /// constructor creates a Direct3D device and throws when it cannot.
        /// </summary>
        public Device(int adapter, DeviceType deviceType, Control renderWindow, CreateFlags behaviorFlags, params PresentParameters[] presentationParameters)
        {
            _control = renderWindow;
            Lights = Enumerable.Range(0, 8).Select(i => new Light()).ToArray();
        }

        public Transforms Transform { get; } = new Transforms();
        public Light[] Lights { get; }
        public Material Material { get; set; }

        /// <summary>Subset, World and Material of each DrawSubset since the last BeginScene.</summary>
        public List<(int Subset, Matrix World, Material Material)> Drawn { get; } = new List<(int, Matrix, Material)>();

        public void SetTexture(int stage, Texture texture)
        {
            _textures[stage] = texture;
        }

        /// <summary>
        /// Flags, depth and stencil are ignored, so no depth buffer is cleared, unlike Direct3D.
        /// </summary>
        public void Clear(ClearFlags flags, Color color, float zdepth, int stencil)
        {
            using (var graphics = _control.CreateGraphics())
            {
                graphics.Clear(color);
            }
        }

        public void BeginScene()
        {
            Drawn.Clear();
        }

        public void EndScene()
        {
        }

        /// <summary>
        /// Present does nothing here, whereas Direct3D shows the back buffer in the window.
        /// </summary>
        public void Present()
        {
        }

        public void Dispose()
        {
        }
    }

    public class Mesh : IDisposable
    {
        private readonly Device _device;

        private Mesh(Device device, int vertices, int faces, VertexFormats format)
        {
            _device = device;
            NumberVertices = vertices;
            NumberFaces = faces;
            VertexFormat = format;
        }

        public int NumberVertices { get; }
        public int NumberFaces { get; }
        public VertexFormats VertexFormat { get; }

        /// <summary>
        /// Reads a text .x file: the first Mesh's vertex count, then its face count after the
        /// vertices, one material per Material block with its face colour as Diffuse, and
        /// MeshNormals.
        /// </summary>
        public static Mesh FromStream(Stream stream, MeshFlags options, Device device, out GraphicsStream adjacency, out ExtendedMaterial[] materials)
        {
            var text = new StreamReader(stream).ReadToEnd();
            const string number = @"-?\d+(?:\.\d+)?";
            var counts = Regex.Matches(text.Substring(Regex.Match(text, @"\bMesh\b[^{]*\{").Index), number);
            var vertices = int.Parse(counts[0].Value);
            var faces = int.Parse(counts[1 + vertices * 3].Value);
            materials = Regex.Matches(text, @"\bMaterial\b[^{]*\{\s*(" + number + @")\s*;\s*(" + number + @")\s*;\s*(" + number + @")\s*;\s*(" + number + ")")
                .Cast<Match>()
                .Select(m => new ExtendedMaterial { Material3D = new Material { Diffuse = Color.FromArgb(
                    Channel(m.Groups[4].Value), Channel(m.Groups[1].Value), Channel(m.Groups[2].Value), Channel(m.Groups[3].Value)) } })
                .ToArray();
            // The adjacency returned here holds no data, unlike Direct3D's real face adjacency.
            adjacency = new GraphicsStream();
            var format = VertexFormats.Position | (text.Contains("MeshNormals") ? VertexFormats.Normal : VertexFormats.None);
            return new Mesh(device, vertices, faces, format);
        }

        private static int Channel(string value)
        {
            return (int)Math.Round(float.Parse(value, CultureInfo.InvariantCulture) * 255);
        }

        /// <summary>
        /// Clean only copies the counts and the format; Direct3D rebuilds the mesh and may add
        /// vertices.
        /// </summary>
        public static Mesh Clean(CleanType cleanType, Mesh mesh, GraphicsStream adjacency, GraphicsStream adjacencyOut)
        {
            return new Mesh(mesh._device, mesh.NumberVertices, mesh.NumberFaces, mesh.VertexFormat);
        }

        public Mesh Clone(MeshFlags options, VertexFormats vertexFormat, Device device)
        {
            return new Mesh(device, NumberVertices, NumberFaces, vertexFormat);
        }

        /// <summary>
        /// ComputeNormals does nothing here, unlike Direct3D, which fills in the vertex normals
        /// from the faces.
        /// </summary>
        public void ComputeNormals()
        {
        }

        public void DrawSubset(int attributeID)
        {
            _device.Drawn.Add((attributeID, _device.Transform.World, _device.Material));
        }

        public void Dispose()
        {
        }
    }
}
