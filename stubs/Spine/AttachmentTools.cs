// Stand-in for Spine's AttachmentTools module (plug-in not shipped here): clones attachments onto a sprite and combines skins; no texture packing.
using UnityEngine;

namespace Spine.Unity.Modules.AttachmentTools
{
    public static class AttachmentCloning
    {
        // A copy of the attachment whose region is the sprite, on a page rendered with sourceMaterial.
        public static Attachment GetRemappedClone(this Attachment o, Sprite sprite, Material sourceMaterial, bool premultiplyAlpha = true,
            bool cloneMeshAsLinked = true, bool useOriginalRegionSize = false)
        {
            if (o == null) return null;
            var c = o.Copy();
            var region = new AtlasRegion { name = sprite != null ? sprite.name : null, page = new AtlasPage { rendererObject = sourceMaterial } };
            if (c is RegionAttachment r) { r.RendererObject = region; r.SetUVs(0, 1, 1, 0, false); }
            else if (c is MeshAttachment m) { m.RendererObject = region; m.RegionU = 0; m.RegionV = 0; m.RegionU2 = 1; m.RegionV2 = 1; m.RegionRotate = false; m.UpdateUVs(); }
            return c;
        }
    }

    public static class SkinRepacking
    {
        // A new skin holding all of o's attachments; the "packed" texture and material are plain new objects.
        public static Skin GetRepackedSkin(this Skin o, string newName, Material materialPropertySource, out Material outputMaterial,
            out Texture2D outputTexture, int maxAtlasSize = 1024, int padding = 2, TextureFormat textureFormat = TextureFormat.RGBA32,
            bool mipmaps = false, bool useOriginalNonrenderables = true)
        {
            var skin = new Skin(newName);
            skin.Append(o);
            outputTexture = new Texture2D(maxAtlasSize, maxAtlasSize, textureFormat, mipmaps) { name = newName };
            outputMaterial = materialPropertySource != null ? new Material(materialPropertySource) : null;
            if (outputMaterial != null) { outputMaterial.name = newName; outputMaterial.mainTexture = outputTexture; }
            return skin;
        }
    }
}
