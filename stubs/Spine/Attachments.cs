// Stand-in for the Spine runtime's attachments and atlas regions (plug-in not shipped here): they keep their values; nothing is drawn.
namespace Spine
{
    public enum TextureWrap { MirroredRepeat, ClampToEdge, Repeat }

    public class AtlasPage
    {
        public string name;
        public int width, height;
        public TextureWrap uWrap, vWrap;
        public object rendererObject;
    }

    public class AtlasRegion
    {
        public AtlasPage page;
        public string name;
        public int x, y, width, height, originalWidth, originalHeight;
        public float u, v, u2, v2, offsetX, offsetY;
        public bool rotate;
    }

    public abstract class Attachment
    {
        public string Name { get; }
        protected Attachment(string name) { Name = name; }
        internal abstract Attachment Copy();
        public override string ToString() => Name;
    }

    public class RegionAttachment : Attachment
    {
        public float x, y, rotation, scaleX = 1, scaleY = 1, width, height;
        public float[] offset = new float[8], uvs = new float[8];
        public string Path { get; set; }
        public object RendererObject { get; set; }
        public float X { get => x; set => x = value; }
        public float Y { get => y; set => y = value; }
        public float Rotation { get => rotation; set => rotation = value; }
        public float ScaleX { get => scaleX; set => scaleX = value; }
        public float ScaleY { get => scaleY; set => scaleY = value; }
        public float Width { get => width; set => width = value; }
        public float Height { get => height; set => height = value; }
        public float[] Offset => offset;
        public float[] UVs => uvs;
        public RegionAttachment(string name) : base(name) { }

        // Corner UVs of the region (rotated regions swap the corners).
        public void SetUVs(float u, float v, float u2, float v2, bool rotate) =>
            uvs = rotate ? new[] { u, v2, u, v, u2, v, u2, v2 } : new[] { u, v2, u2, v2, u2, v, u, v };

        internal override Attachment Copy()
        {
            var c = (RegionAttachment)MemberwiseClone();
            c.offset = (float[])offset.Clone(); c.uvs = (float[])uvs.Clone();
            return c;
        }
    }

    public class MeshAttachment : Attachment
    {
        public int[] triangles, Bones, Edges;
        public float[] Vertices, RegionUVs, UVs;
        public int WorldVerticesLength, HullLength;
        public float RegionU, RegionV, RegionU2, RegionV2;
        public bool RegionRotate;
        public string Path { get; set; }
        public object RendererObject { get; set; }
        public int[] Triangles { get => triangles; set => triangles = value; }
        public MeshAttachment(string name) : base(name) { }

        // Maps RegionUVs (0..1 within the region) into the region's rectangle on its page.
        public void UpdateUVs()
        {
            if (RegionUVs == null) { UVs = null; return; }
            float w = RegionU2 - RegionU, h = RegionV2 - RegionV;
            UVs = new float[RegionUVs.Length];
            for (int i = 0; i + 1 < RegionUVs.Length; i += 2)
            {
                if (RegionRotate) { UVs[i] = RegionU + RegionUVs[i + 1] * w; UVs[i + 1] = RegionV + h - RegionUVs[i] * h; }
                else { UVs[i] = RegionU + RegionUVs[i] * w; UVs[i + 1] = RegionV + RegionUVs[i + 1] * h; }
            }
        }

        /// <summary>
        /// Shares every array with the original here; the runtime's copy gives the clone its own
        /// region UV, UV and triangle arrays, and a linked mesh copies as a new linked mesh.
        /// </summary>
        internal override Attachment Copy() => (MeshAttachment)MemberwiseClone();
    }
}
