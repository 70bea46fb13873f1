/*
 * Swaps the textures shown in Spine skeleton slots at runtime. For a slot holding a region or mesh
 * attachment, it builds a copy of that attachment backed by a new atlas region and a
 * Sprites/Default material that wraps the texture, and stores that material under the slot's name.
 * Later swaps on the same slot only change that material's main texture. A null texture destroys
 * the stored material and restores the setup-pose attachment. Preload finds the skeleton from a
 * SkeletonAnimation or SkeletonAnimator, and the swap methods call it again beforehand.
 */
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using Spine.Unity.Modules;
using UnityEngine;

public class SpineAttachmentChange : MonoBehaviour
{
    private Skeleton skeleton;
    private MeshRenderer render;
    /// <summary>
    /// This fallback texture is used when a slot is given null and has no stored material yet.
    /// </summary>
    private Texture2D TextureNone;
    //新创建的材质
    private Dictionary<string, Material> m_slotDict = new Dictionary<string, Material>();

    void Awake()
    {

    }

    void Start()
    {
        Preload();
    }

    void Preload()
    {
        // The skeleton lookup runs only while the field is null, and SkeletonAnimation is tried
        // before SkeletonAnimator. With neither component present the skeleton stays null, so the
        // swap methods need one of them.
        if (skeleton == null)
        {
            var anim = GetComponent<SkeletonAnimation>();
            if (anim != null)
            {
                skeleton = anim.skeleton;
            }
            else
            {
                var animator = GetComponent<SkeletonAnimator>();
                if (animator != null)
                {
                    skeleton = animator.skeleton;
                }
            }
        }
        // The fallback texture and the renderer are fetched again on every Preload call, unlike
        // the skeleton.
        TextureNone = Resources.Load("UI/Cloth/none") as Texture2D;
        render = GetComponent<MeshRenderer>();
    }

    /// <summary>
    /// 换衣服
    /// </summary>
    /// <param name="slotNameList">插槽名字列</param>
    /// <param name="spriteList">贴图列表</param>
    public void ChangeTexture(List<string> slotNameList, List<Sprite> spriteList)
    {
        Preload();
        // The lists are paired by index, so spriteList needs at least as many entries as
        // slotNameList. A null sprite passes null on to the single-slot overload.
        for (int i = 0; i < slotNameList.Count; i++)
        {
            if (spriteList[i] != null)
            {
                ChangeTexture(slotNameList[i], spriteList[i].texture);
            }
            else
            {
                ChangeTexture(slotNameList[i], null);
            }
        }
    }

    /// <summary>
    /// 换贴图
    /// </summary>
    /// <param name="slotName"></param>
    /// <param name="texture"></param>
    /// <returns></returns>
    public void ChangeTexture(string slotName, Texture2D texture)
    {
        if (skeleton == null)
        {
            Preload();
        }
        Slot slot = skeleton.FindSlot(slotName);
        if (slot == null)
        {
            return;
        }
        // A null texture with a stored material undoes the swap. With no stored material it falls
        // through carrying the none texture, so a fresh slot gets the fallback texture.
        if(texture == null)
        {
            //使用 none 作为它的贴图
            texture = TextureNone;
            Material oldTexture = null;
            if(m_slotDict.ContainsKey(slot.Data.Name))
            {
                m_slotDict.TryGetValue(slot.Data.Name, out oldTexture);
                //销毁老的材质
                Destroy(oldTexture);
                m_slotDict.Remove(slot.Data.Name);
                // Because the material is destroyed and the key removed, the next non-null swap on
                // this slot builds a new attachment again.
                slot.SetAttachmentToSetupPose();
                return;
            }
        }
        Material oldMaterial = null;
        // Keys are slot data names, so a slot swapped twice keeps one material. Swapping slot A to
        // T1 and then to T2 creates one material and later only sets its texture to T2.
        if (m_slotDict.ContainsKey(slot.Data.Name))
        {
            //修改材质的贴图
            m_slotDict.TryGetValue(slot.Data.Name, out oldMaterial);
            oldMaterial.mainTexture = texture;
            return;
        }

        Material material = null;
        // Slots whose attachment is empty or neither a region nor a mesh are left unchanged, and
        // nothing is stored for them.
        if (slot.Attachment is RegionAttachment)
        {
            material = CreateRegionAttachmentByTexture(slot, texture);
        }
        else if (slot.Attachment is MeshAttachment)
        {
            material = CreateMeshAttachmentByTexture(slot, texture);
        }
    }

    /// <summary>
    /// 创建新的regionattachment
    /// </summary>
    /// <param name="slot"></param>
    /// <param name="texture"></param>
    /// <returns></returns>
    private Material CreateRegionAttachmentByTexture(Slot slot, Texture2D texture)
    {
        if (slot == null)
        {
            return null;
        }
        RegionAttachment attachment = slot.Attachment as RegionAttachment;
        if (attachment == null || texture == null)
        {
            return null;
        }

        // The copy takes size, offset, position, rotation and scale from the current attachment,
        // so the new art sits where the old art was.
        RegionAttachment regionAttachment = new RegionAttachment(attachment.Name);
        regionAttachment.RendererObject = CreateRegion(texture);
        regionAttachment.Width = attachment.Width;
        regionAttachment.Height = attachment.Height;
        regionAttachment.offset = attachment.offset;
        regionAttachment.Path = attachment.Path;
        regionAttachment.X = attachment.X;
        regionAttachment.y = attachment.Y;
        regionAttachment.Rotation = attachment.Rotation;
        regionAttachment.ScaleX = attachment.ScaleX;
        regionAttachment.ScaleY = attachment.ScaleY;
        // The UVs span the whole texture, unrotated, so the texture is drawn as one full image.
        regionAttachment.SetUVs(0, 1, 1, 0, false);
        Material material = new Material(Shader.Find("Sprites/Default"));
        material.mainTexture = texture;
        // Matching the renderer's render queue keeps the swapped part in the same draw order as
        // the rest of the skeleton.
        material.renderQueue = render.material.renderQueue;
        (regionAttachment.RendererObject as AtlasRegion).page.rendererObject = material;
        slot.Attachment = regionAttachment;
        // Add throws on a duplicate key, and ChangeTexture only reaches here when the slot name
        // has no entry.
        m_slotDict.Add(slot.Data.Name, material);
        return material;
    }

    /// <summary>
    /// 创建新的meshattachment
    /// </summary>
    /// <param name="slot"></param>
    /// <param name="texture"></param>
    /// <returns></returns>
    private Material CreateMeshAttachmentByTexture(Slot slot, Texture2D texture)
    {
        if (slot == null)
        {
            return null;
        }
        MeshAttachment attachment = slot.Attachment as MeshAttachment;
        if (attachment == null || texture == null)
        {
            return null;
        }
        MeshAttachment meshAttachment = new MeshAttachment(attachment.Name);
        meshAttachment.RendererObject = CreateRegion(texture);
        // Bones, triangles, vertices and region UVs are shared with the old mesh. The region
        // bounds are set to the full texture, and UpdateUVs then computes the final UVs from them.
        meshAttachment.Path = attachment.Path;
        meshAttachment.Bones = attachment.Bones;
        meshAttachment.Edges = attachment.Edges;
        meshAttachment.Triangles = attachment.triangles;
        meshAttachment.Vertices = attachment.Vertices;
        meshAttachment.WorldVerticesLength = attachment.WorldVerticesLength;
        meshAttachment.HullLength = attachment.HullLength;
        meshAttachment.RegionRotate = false;
        meshAttachment.RegionU = 0;
        meshAttachment.RegionV = 1;
        meshAttachment.RegionU2 = 1;
        meshAttachment.RegionV2 = 0;
        meshAttachment.RegionUVs = attachment.RegionUVs;
        meshAttachment.UpdateUVs();
        Material material = new Material(Shader.Find("Sprites/Default"));
        material.mainTexture = texture;
        material.renderQueue = render.material.renderQueue;
        (meshAttachment.RendererObject as AtlasRegion).page.rendererObject = material;
        slot.Attachment = meshAttachment;
        m_slotDict.Add(slot.Data.Name, material);
        return material;
    }

    private AtlasRegion CreateRegion(Texture2D texture)
    {
        AtlasRegion region = new AtlasRegion();
        // The region covers the whole texture with no trimming, so its original size equals its
        // size.
        region.width = texture.width;
        region.height = texture.height;
        region.originalWidth = texture.width;
        region.originalHeight = texture.height;
        region.rotate = false;
        region.page = new AtlasPage();
        region.page.name = texture.name;
        region.page.width = texture.width;
        region.page.height = texture.height;
        region.page.uWrap = TextureWrap.ClampToEdge;
        region.page.vWrap = TextureWrap.ClampToEdge;
        return region;
    }

    /// <summary>
    /// 更新渲染顺序
    /// </summary>
    /// <param name="renderQueue"></param>
    public void UpdateRenderQuene(int renderQueue)
    {
        // The renderer is fetched here instead of using the cached field, so this works before
        // Preload has run.
        var renderer = GetComponent<MeshRenderer>();
        renderer.material.renderQueue = renderQueue;
        foreach (var item in m_slotDict)
        {
            item.Value.renderQueue = renderQueue;
        }
    }


}
