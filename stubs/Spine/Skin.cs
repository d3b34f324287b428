// Stand-in for Spine's Skin (spine-csharp): attachments keyed by slot index and name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Spine
{
    public class Skin
    {
        internal readonly string name;
        private readonly Dictionary<(int slotIndex, string name), Attachment> attachments = new Dictionary<(int, string), Attachment>();

        public Skin(string name)
        {
            if (name == null) throw new ArgumentNullException("name", "name cannot be null.");
            this.name = name;
        }

        /// <summary>Adds or replaces the attachment for the slot index (from <see cref="SkeletonData.AddSlot"/>) and name.</summary>
        public void SetAttachment(int slotIndex, string name, Attachment attachment)
        {
            if (attachment == null) throw new ArgumentNullException("attachment", "attachment cannot be null.");
            attachments[(slotIndex, name)] = attachment;
        }

        /// <summary>Copies every attachment of the other skin into this one; an attachment already in the same slot under the same name is replaced.</summary>
        public void AddSkin(Skin skin)
        {
            foreach (var entry in skin.attachments.ToArray())
                SetAttachment(entry.Key.slotIndex, entry.Key.name, entry.Value);
        }

        /// <returns>May be null.</returns>
        internal Attachment GetAttachment(int slotIndex, string name)
        {
            attachments.TryGetValue((slotIndex, name), out Attachment attachment);
            return attachment;
        }

        /// <summary>Each slot that shows an attachment of the old skin gets this skin's attachment of the same name, if there is one.</summary>
        internal void AttachAll(Skeleton skeleton, Skin oldSkin)
        {
            foreach (var entry in oldSkin.attachments)
            {
                Slot slot = skeleton.slots[entry.Key.slotIndex];
                if (slot.attachment == entry.Value)
                {
                    Attachment attachment = GetAttachment(entry.Key.slotIndex, entry.Key.name);
                    if (attachment != null) slot.attachment = attachment;
                }
            }
        }
    }
}
