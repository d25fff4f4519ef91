// Stand-in for the Spine runtime's skeleton model (SkeletonData, Skeleton, Bone, Slot, Skin and
// their setup data). Of a skeleton file only the size is read (SkeletonDataAsset): slots, skins and
// animations are found by name and made blank on first request; colours and bone scales are kept and copied as Spine does.
using System.Collections.Generic;

namespace Spine
{
	public class SkeletonData
	{
		/// <summary>Length given to an animation first asked for by name (its keys are unknown here).</summary>
		public const float DefaultDuration = 1f;

		public ExposedList<BoneData> bones = new ExposedList<BoneData>();
		public ExposedList<SlotData> slots = new ExposedList<SlotData>();
		public ExposedList<Skin> skins = new ExposedList<Skin>();
		public float Width;
		public float Height;

		public ExposedList<Animation> Animations { get; private set; }

		public SkeletonData()
		{
			Animations = new ExposedList<Animation>();
		}

		public Animation FindAnimation(string name)
		{
			foreach (Animation animation in Animations)
			{
				if (animation.name == name)
				{
					return animation;
				}
			}
			Animation made = new Animation(name, DefaultDuration);
			Animations.Add(made);
			return made;
		}

		public int FindSlotIndex(string name)
		{
			for (int i = 0; i < slots.Count; i++)
			{
				if (slots.Items[i].Name == name)
				{
					return i;
				}
			}
			slots.Add(new SlotData(name));
			return slots.Count - 1;
		}

		public Skin FindSkin(string name)
		{
			foreach (Skin skin in skins)
			{
				if (skin.Name == name)
				{
					return skin;
				}
			}
			Skin made = new Skin(name);
			skins.Add(made);
			return made;
		}
	}

	public class Skeleton
	{
		public SkeletonData data;

		public SkeletonData Data
		{
			get { return data; }
		}

		public ExposedList<Bone> Bones { get; private set; }

		public ExposedList<Slot> Slots { get; private set; }

		public Skin Skin { get; private set; }

		public Skeleton(SkeletonData data)
		{
			this.data = data;
			Bones = new ExposedList<Bone>();
			foreach (BoneData bone in data.bones)
			{
				Bones.Add(new Bone(bone));
			}
			Slots = new ExposedList<Slot>();
			AddMissingSlots();
		}

		/// <summary>Slots follow the data's order, so an index is the same in the data, the skeleton and the skins.</summary>
		void AddMissingSlots()
		{
			while (Slots.Count < data.slots.Count)
			{
				Slots.Add(new Slot(data.slots.Items[Slots.Count]));
			}
		}

		public int FindSlotIndex(string slotName)
		{
			int index = data.FindSlotIndex(slotName);
			AddMissingSlots();
			return index;
		}

		public void SetSkin(string skinName)
		{
			Skin = data.FindSkin(skinName);
		}

		public void SetToSetupPose()
		{
			foreach (Bone bone in Bones)
			{
				bone.ScaleX = bone.Data.ScaleX;
				bone.ScaleY = bone.Data.ScaleY;
			}
			SetSlotsToSetupPose();
		}

		/// <summary>
		/// Copies each slot's setup colour onto the live slot. The slots here hold no attachments, so
		/// resetAttachments changes nothing further.
		/// </summary>
		public void SetSlotsToSetupPose(bool resetAttachments = true)
		{
			foreach (Slot slot in Slots)
			{
				slot.r = slot.data.r;
				slot.g = slot.data.g;
				slot.b = slot.data.b;
				slot.a = slot.data.a;
			}
		}

		/// <summary>Nothing is drawn by this stand-in, so there are no world transforms to work out.</summary>
		public void UpdateWorldTransform()
		{
		}
	}

	public class BoneData
	{
		public string Name { get; private set; }
		public float ScaleX = 1f;
		public float ScaleY = 1f;

		public BoneData(string name)
		{
			Name = name;
		}
	}

	public class Bone
	{
		public BoneData Data { get; private set; }
		public float ScaleX { get; set; }
		public float ScaleY { get; set; }

		public Bone(BoneData data)
		{
			Data = data;
			ScaleX = data.ScaleX;
			ScaleY = data.ScaleY;
		}
	}

	public class SlotData
	{
		public float r = 1f;
		public float g = 1f;
		public float b = 1f;
		public float a = 1f;

		public string Name { get; private set; }
		public float R { get { return r; } set { r = value; } }
		public float G { get { return g; } set { g = value; } }
		public float B { get { return b; } set { b = value; } }
		public float A { get { return a; } set { a = value; } }

		public SlotData(string name)
		{
			Name = name;
		}
	}

	public class Slot
	{
		public SlotData data;
		public float r;
		public float g;
		public float b;
		public float a;

		public SlotData Data
		{
			get { return data; }
		}

		public Slot(SlotData data)
		{
			this.data = data;
			r = data.r;
			g = data.g;
			b = data.b;
			a = data.a;
		}
	}

	public class Skin
	{
		readonly Dictionary<KeyValuePair<int, string>, Attachment> attachments = new Dictionary<KeyValuePair<int, string>, Attachment>();

		public string Name { get; private set; }

		public Skin(string name)
		{
			Name = name;
		}

		public void AddAttachment(int slotIndex, string name, Attachment attachment)
		{
			attachments[new KeyValuePair<int, string>(slotIndex, name)] = attachment;
		}

		public void FindNamesForSlot(int slotIndex, List<string> names)
		{
			foreach (KeyValuePair<int, string> key in attachments.Keys)
			{
				if (key.Key == slotIndex)
				{
					names.Add(key.Value);
				}
			}
		}

		public Attachment GetAttachment(int slotIndex, string name)
		{
			Attachment attachment;
			attachments.TryGetValue(new KeyValuePair<int, string>(slotIndex, name), out attachment);
			return attachment;
		}
	}
}
