// Stand-in for the Spine runtime data types (Spine: ExposedList, SkeletonData, Animation, Skeleton, Slot, SlotData,
// Attachment, RegionAttachment, Bone, Event, EventData), written for this project; it is not Spine's code.
// A skeleton's animations (names, durations, timed events) and slots are plain data that the scene (host or test)
// puts into its SkeletonData, e.g. skeletonAnimation.Skeleton.Data.Animations.Add(new Spine.Animation("idle", 1f)).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Spine
{
    /// <summary>A list whose backing array is public (Items; only the first Count are used).</summary>
    public class ExposedList<T> : IEnumerable<T>
    {
        public T[] Items;
        public int Count;

        public ExposedList()
        {
            Items = new T[4];
        }

        public void Add(T item)
        {
            if (Count == Items.Length)
            {
                Array.Resize(ref Items, Count * 2);
            }
            Items[Count++] = item;
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
            {
                yield return Items[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>The setup data of a skeleton, shared by every skeleton made from it.</summary>
    public class SkeletonData
    {
        public ExposedList<Animation> Animations { get; } = new ExposedList<Animation>();

        /// <summary>The slots (with their setup attachment) that each skeleton of this data gets.</summary>
        public ExposedList<SlotData> Slots { get; } = new ExposedList<SlotData>();

        /// <summary>The animation with that name, or null.</summary>
        public Animation FindAnimation(string animationName)
        {
            foreach (Animation a in Animations)
            {
                if (a.Name == animationName)
                {
                    return a;
                }
            }
            return null;
        }
    }

    /// <summary>A named animation of Duration seconds; Events fire when playback passes their Time.</summary>
    public class Animation
    {
        public Animation(string name, float duration)
        {
            Name = name;
            Duration = duration;
        }

        public string Name { get; }
        public float Duration { get; set; }

        /// <summary>Timed events of the animation (stand-in data path).</summary>
        public List<Event> Events { get; } = new List<Event>();
    }

    /// <summary>One posed instance of a SkeletonData: colour (R, G, B, A, each 1 by default) and slots.</summary>
    public class Skeleton
    {
        readonly List<Slot> slots = new List<Slot>();

        /// <summary>The component that built this skeleton.</summary>
        internal object owner;

        public Skeleton(SkeletonData data)
        {
            Data = data;
        }

        public SkeletonData Data { get; }
        public float R { get; set; } = 1f;
        public float G { get; set; } = 1f;
        public float B { get; set; } = 1f;
        public float A { get; set; } = 1f;

        /// <summary>The slot with that name (made from Data.Slots on first use), or null.</summary>
        public Slot FindSlot(string slotName)
        {
            Slot slot = slots.Find(s => s.Data.Name == slotName);
            if (slot == null)
            {
                foreach (SlotData sd in Data.Slots)
                {
                    if (sd.Name == slotName)
                    {
                        slot = new Slot(sd);
                        slots.Add(slot);
                        break;
                    }
                }
            }
            return slot;
        }
    }

    /// <summary>Setup data of a slot: its name and the attachment it starts with.</summary>
    public class SlotData
    {
        public SlotData(string name, Attachment attachment = null)
        {
            Name = name;
            SetupAttachment = attachment;
        }

        public string Name { get; }
        public Attachment SetupAttachment { get; set; }
    }

    public class Slot
    {
        public Slot(SlotData data)
        {
            Data = data;
            Attachment = data.SetupAttachment;
        }

        public SlotData Data { get; }

        /// <summary>What the slot shows; null hides it.</summary>
        public Attachment Attachment { get; set; }

        /// <summary>The bone the slot hangs on.</summary>
        public Bone Bone { get; } = new Bone();
    }

    public abstract class Attachment
    {
        protected Attachment(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class RegionAttachment : Attachment
    {
        public RegionAttachment(string name) : base(name)
        {
        }

        /// <summary>Rotation in degrees.</summary>
        public float Rotation { get; set; }
    }

    public class Bone
    {
    }

    public class EventData
    {
        public EventData(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>An event key of an animation, fired through AnimationState.Event when playback passes Time.</summary>
    public class Event
    {
        public Event(float time, EventData data)
        {
            Time = time;
            Data = data;
        }

        public float Time { get; }
        public EventData Data { get; }
    }
}
