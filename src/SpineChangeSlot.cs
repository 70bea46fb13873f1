/*
 * Switches Spine slots to named attachments already stored in the skeleton's skins, instead of
 * supplying new textures. Start and Preload share the same skeleton lookup. ChangeTexture calls
 * Preload first, so it also works before Start has run. Unknown slots are ignored.
 */
using Spine.Unity;
using UnityEngine;
using Spine;
using System.Collections.Generic;

public class SpineChangeSlot : MonoBehaviour {
    Skeleton skeleton = null;

    void Start()
    {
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
    }

    void Preload()
    {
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
    }

    /// <summary>
    /// 换衣服
    /// </summary>
    /// <param name="slotNameList">插槽名字列</param>
    /// <param name="attachmentNameList">附件名字列表</param>
    public void ChangeTexture(List<string> slotNameList, List<string> attachmentNameList)
    {
        Preload();
        // The names are paired by index, so attachmentNameList needs at least as many entries as
        // slotNameList.
        for (int i = 0; i < slotNameList.Count; i++)
        {
            ChangeTexture(slotNameList[i], attachmentNameList[i]);
        }
    }

    /// <summary>
    /// 换贴图
    /// </summary>
    /// <param name="slotName"></param>
    /// <param name="attachmentName"></param>
    /// <returns></returns>
    public void ChangeTexture(string slotName, string attachmentName)
    {
        Preload();
        var currentSkin = skeleton.Data.DefaultSkin;//默认皮肤
        // The active skin is used when set; an attachment it lacks, or a skeleton with no skin,
        // falls back to the data's default skin.
        var defaultSkin = skeleton.Skin ?? currentSkin;
        Slot slot = skeleton.FindSlot(slotName);
        if (slot == null)
        {
            return;
        }
        // Skins key attachments by slot index and attachment name, so the slot's index is looked
        // up from its name before the skin lookups.
        var slotIndex = skeleton.FindSlotIndex(slotName);
        var attachment = defaultSkin.GetAttachment(slotIndex, attachmentName) ?? currentSkin?.GetAttachment(slotIndex, attachmentName);
        if (attachment != null)
        {
            slot.attachment = attachment;
        }
        else
        {
            // A name found in neither skin restores the slot's setup-pose attachment instead of
            // keeping the previous one.
            slot.SetAttachmentToSetupPose();
        }
    }
}
