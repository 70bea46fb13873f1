/*
 * Builds a custom Spine skin from sprites. For each named slot it clones the first attachment the
 * template skin holds for that slot, remaps the clone onto the given sprite and stores it in a
 * skin kept across calls. That skin is appended over the default skin. The result is repacked into
 * one runtime texture and material, exposed in public fields, and applied to the skeleton. Preload
 * takes the skeleton and the first material of the first atlas asset.
 */
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using Spine.Unity.Modules;
using Spine.Unity.Modules.AttachmentTools;
using UnityEngine;

public class SpineMixAndMatch : MonoBehaviour
{
    private Skeleton skeleton;
    private Material sourceMaterial;
    [SpineSkin("", "", true, false)]
    public string templateAttachmentsSkin = "default";
    private Sprite SpriteNone;
    public Texture2D runtimeAtlas;
    public Material runtimeMaterial;
    private Skin customSkin;

    void Awake()
    {

    }

    void Start()
    {
        Preload();
    }

    void Preload()
    {
        if (skeleton == null)
        {
            var anim = GetComponent<SkeletonAnimation>();
            if (anim != null)
            {
                skeleton = anim.skeleton;
                sourceMaterial = anim.SkeletonDataAsset.atlasAssets[0].materials[0];
            }
            else
            {
                var animator = GetComponent<SkeletonAnimator>();
                if (animator != null)
                {
                    skeleton = animator.skeleton;
                    sourceMaterial = animator.SkeletonDataAsset.atlasAssets[0].materials[0];
                }
            }
            // The none sprite is loaded only on the first lookup, while the skeleton is still
            // null.
            SpriteNone = Resources.Load<Sprite>("none");
        }
    }

    /// <summary>
    /// 换衣服
    /// </summary>
    /// <param name="slotNameList">插槽名字列</param>
    /// <param name="spriteList">贴图列表</param>
    public void ChangeTexture(List<string> slotNameList, List<Sprite> spriteList)
    {
        Preload();
        //如果customSkin在此之前已经存在，则沿用
        customSkin = customSkin == null ? new Skin("custom skin") : customSkin;

        //基础的自定义皮肤
        Skin templateAttachmentsSkin = skeleton.Data.FindSkin(this.templateAttachmentsSkin);
        for (int i = 0; i < slotNameList.Count; i++)
        {
            string slotName = slotNameList[i];
            Slot slot = skeleton.FindSlot(slotName);
            //找到对应的贴图
            Sprite part = spriteList[i];
            // Unknown slot names are skipped, and a null sprite is replaced by the none sprite.
            if (slot == null)
            {
                continue;
            }
            if (part == null)
            {
                part = SpriteNone;
            }
            var slotIndex = skeleton.FindSlotIndex(slotName);
            var keyList = new List<string>();
            // Only the first name the template lists for the slot is used, so the template needs
            // at least one attachment for every slot listed.
            templateAttachmentsSkin.FindNamesForSlot(slotIndex, keyList);
            var templateAttachment = templateAttachmentsSkin.GetAttachment(slotIndex, keyList[0]);
            var attachmentToAdd = templateAttachment.GetRemappedClone(part, sourceMaterial, premultiplyAlpha: true);
            customSkin.SetAttachment(slotIndex, keyList[0], attachmentToAdd);
        }

        //合并默认皮肤和自定义皮肤
        var finalSkin = new Skin("repacked skin");
        finalSkin.Append(skeleton.Data.DefaultSkin);
        // Appending the custom skin after the default skin lets custom attachments replace default
        // ones with the same slot and name.
        finalSkin.Append(customSkin);

        //创建
        finalSkin = finalSkin.GetRepackedSkin("repacked skin", sourceMaterial,
            out runtimeMaterial, out runtimeAtlas, 1024, 2, TextureFormat.RGBA32, false);
        skeleton.SetSkin(finalSkin);
        // Setup pose is reapplied so every slot shows the repacked skin's attachment right away.
        skeleton.SetSlotsToSetupPose();
        // This lets Unity free assets that nothing references after the new skin is applied.
        Resources.UnloadUnusedAssets();
    }
}
