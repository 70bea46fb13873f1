// Stand-in for the Spine runtime's skeleton model (SkeletonData, Skeleton, Slot, Skin, Animation; plug-in not shipped here): plain data, no bones or drawing.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class SlotData
    {
        public int Index { get; }
        public string Name { get; }
        public string AttachmentName { get; set; }   // setup-pose attachment
        public SlotData(int index, string name) { Index = index; Name = name; }
    }

    public class Animation
    {
        public string name;
        public float duration;
        public string Name => name;
        public float Duration { get => duration; set => duration = value; }
        public Animation(string name, float duration) { this.name = name; this.duration = duration; }
    }

    public class SkeletonData
    {
        public string Name { get; set; }
        public List<SlotData> Slots { get; } = new List<SlotData>();
        public List<Skin> Skins { get; } = new List<Skin>();
        public Skin DefaultSkin { get; set; }
        public List<Animation> Animations { get; } = new List<Animation>();

        // Made from nothing: an empty "default" skin, no slots; animations appear on demand.
        public SkeletonData() { DefaultSkin = new Skin("default"); Skins.Add(DefaultSkin); }

        /// <summary>
        /// A null name gives null here; the runtime's FindSkin, FindSlot and FindSlotIndex throw
        /// ArgumentNullException for it.
        /// </summary>
        public Skin FindSkin(string skinName) => Skins.Find(s => s.Name == skinName);
        public SlotData FindSlot(string slotName) => Slots.Find(s => s.Name == slotName);
        public int FindSlotIndex(string slotName) => Slots.FindIndex(s => s.Name == slotName);

        // No animation data ships: an unknown name creates its animation with a default Duration of 1 s (settable).
        public Animation FindAnimation(string animationName)
        {
            // The runtime throws ArgumentNullException for a null name and gives null for an
            // unknown one.
            if (animationName == null) return null;
            var a = Animations.Find(x => x.name == animationName);
            if (a == null) { a = new Animation(animationName, 1f); Animations.Add(a); }
            return a;
        }
    }

    public class Skin
    {
        public string Name { get; }
        public Dictionary<(int slotIndex, string name), Attachment> Attachments { get; } = new Dictionary<(int, string), Attachment>();
        public Skin(string name) { Name = name ?? throw new ArgumentNullException(nameof(name)); }

        public void SetAttachment(int slotIndex, string name, Attachment attachment) => Attachments[(slotIndex, name)] = attachment;
        public Attachment GetAttachment(int slotIndex, string name) => Attachments.TryGetValue((slotIndex, name), out var a) ? a : null;
        public void FindNamesForSlot(int slotIndex, List<string> names)
        {
            foreach (var k in Attachments.Keys) if (k.slotIndex == slotIndex) names.Add(k.name);
        }
        // Copies source's attachments in, replacing those with the same slot and name.
        public void Append(Skin source)
        {
            if (source == null) return;
            foreach (var kv in source.Attachments) Attachments[kv.Key] = kv.Value;
        }
        public override string ToString() => Name;
    }

    public class Slot
    {
        public Attachment attachment;
        public SlotData Data { get; }
        public Skeleton Skeleton { get; }
        public Attachment Attachment { get => attachment; set => attachment = value; }
        public Slot(SlotData data, Skeleton skeleton) { Data = data; Skeleton = skeleton; SetToSetupPose(); }

        public void SetToSetupPose() => SetAttachmentToSetupPose();
        public void SetAttachmentToSetupPose() =>
            attachment = Data.AttachmentName == null ? null : Skeleton.GetAttachment(Data.Index, Data.AttachmentName);
        public override string ToString() => Data.Name;
    }

    public class Skeleton
    {
        public bool flipX, flipY;
        public SkeletonData Data { get; }
        public List<Slot> Slots { get; } = new List<Slot>();
        public Skin Skin { get; set; }
        public bool FlipX { get => flipX; set => flipX = value; }
        public bool FlipY { get => flipY; set => flipY = value; }

        public Skeleton(SkeletonData data)
        {
            Data = data ?? throw new ArgumentNullException(nameof(data));
            foreach (var sd in data.Slots) Slots.Add(new Slot(sd, this));
        }

        public Slot FindSlot(string slotName) => Slots.Find(s => s.Data.Name == slotName);
        public int FindSlotIndex(string slotName) => Data.FindSlotIndex(slotName);

        // The data holds no real skins, so an unknown name gets an empty skin of that name.
        public void SetSkin(string skinName)
        {
            var skin = Data.FindSkin(skinName);
            // The runtime throws ArgumentException for a skin name it can't find.
            if (skin == null) { skin = new Skin(skinName); Data.Skins.Add(skin); }
            SetSkin(skin);
        }
        // Slots showing an attachment take the new skin's attachment of the same name, if it has one.
        public void SetSkin(Skin newSkin)
        {
            if (newSkin != null)
                foreach (var slot in Slots)
                {
                    // The lookup key here is the attachment's own Name; with a skin already set,
                    // the runtime replaces only the attachments that came from the old skin,
                    // matched by their key in it.
                    string name = slot.attachment?.Name ?? (Skin == null ? slot.Data.AttachmentName : null);
                    var a = name == null ? null : newSkin.GetAttachment(slot.Data.Index, name);
                    if (a != null) slot.attachment = a;
                }
            Skin = newSkin;
        }

        public Attachment GetAttachment(string slotName, string attachmentName) => GetAttachment(FindSlotIndex(slotName), attachmentName);
        public Attachment GetAttachment(int slotIndex, string attachmentName) =>
            Skin?.GetAttachment(slotIndex, attachmentName) ?? Data.DefaultSkin?.GetAttachment(slotIndex, attachmentName);

        public void SetAttachment(string slotName, string attachmentName)
        {
            var slot = FindSlot(slotName) ?? throw new ArgumentException("Slot not found: " + slotName);
            Attachment a = null;
            if (attachmentName != null)
                a = GetAttachment(slot.Data.Index, attachmentName) ?? throw new ArgumentException("Attachment not found: " + attachmentName + ", for slot: " + slotName);
            slot.attachment = a;
        }

        public void SetSlotsToSetupPose() { foreach (var s in Slots) s.SetToSetupPose(); }
        /// <summary>
        /// Only slot attachments are reset here; the runtime also resets bones, constraints, slot
        /// colours and draw order.
        /// </summary>
        public void SetToSetupPose() => SetSlotsToSetupPose();
    }
}
