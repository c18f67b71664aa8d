/*
 * Collects world-space event boxes for one frame and matches sources against receivers by box
 * overlap. FrameInit empties both lists. Entities then add boxes, either directly or from the
 * sprite metadata of their current animation frame. ProcessEvents tests every source against every
 * receiver and passes each overlapping pair to EntityManager.TriggerEntityEvent. Boxes are stored
 * already offset by the entity position, and metadata boxes are mirrored inside the frame first
 * when the entity is flipped. Both lists are public static state shared by all callers.
 */
namespace SpriteEngine
{
    public static class EventSystem
    {
        /// <summary>
        /// Must run once per frame before any boxes are added, because ProcessEvents walks every
        /// entry that is still in the lists.
        /// </summary>
        public static void FrameInit()
        {
            EventSources.Clear();
            EventReceivers.Clear();
        }

        public static void ProcessEvents(Platform platform)
        {
            // The counts are read once at the start, so a source or receiver added while this pass
            // is running is not tested until the next call.
            int source_count = EventSources.Count;
            int receiver_count = EventReceivers.Count;

            // o^2
            for (int i = 0; i < source_count; ++i)
            {
                // Every pair is tested, so the cost grows with sources times receivers, and a
                // source and a receiver from the same entity are tested against each other too.
                for (int j = 0; j < receiver_count; ++j)
                {
                    // got to love branch-free collision detection..
                    bool no_coll = (EventSources[i].Box.StartX > EventReceivers[j].Box.EndX) |
                                   (EventSources[i].Box.StartY > EventReceivers[j].Box.EndY) |
                                   (EventSources[i].Box.EndX < EventReceivers[j].Box.StartX) |
                                   (EventSources[i].Box.EndY < EventReceivers[j].Box.StartY);

                    // Boxes are inclusive: only strict comparisons mark a miss, so a source ending
                    // at x 10 and a receiver starting at x 10 count as overlapping.
                    if (no_coll)
                    {
                        continue;
                    }

                    // do something
                    EntityManager.TriggerEntityEvent(EventSources[i].Type, EventReceivers[j].Type, EventSources[i].Source, EntityManager.Entities[EventReceivers[j].Source], platform);
                }
            }
        }

        /// <summary>
        /// Takes a box relative to the entity and stores it shifted by XPos and YPos, so
        /// ProcessEvents compares world positions.
        /// </summary>
        public static void AddEventSource(EntityState state, int type, ref TestBox box)
        {
            EventSource new_event = new EventSource();
            new_event.Source = state.EntityIndex;
            new_event.Type = type;
            new_event.Box = box;
            new_event.Box.StartX += state.XPos;
            new_event.Box.StartY += state.YPos;
            new_event.Box.EndX += state.XPos;
            new_event.Box.EndY += state.YPos;
            EventSources.Add(new_event);
        }

        /// <summary>
        /// Adds one source for each box attached to the entity's current animation frame for the
        /// given data type. Nothing is added when GetBoxListForEntity returns null.
        /// </summary>
        public static void AddEventSourceFromMetaData(EntityState state, int type, SpriteFrameDataType frame_data_type)
        {
            System.Collections.Generic.List<Sprite.SpriteFrameDataBox> data_list = GetBoxListForEntity(state, frame_data_type);
            if (data_list == null)
            {
                return;
            }

            int data_count = data_list.Count;
            for (int i = 0; i < data_count; ++i)
            {
                EventSource new_event = new EventSource();
                new_event.Source = state.EntityIndex;
                new_event.Type = type;
                new_event.Box.StartX = data_list[i].StartX;
                new_event.Box.StartY = data_list[i].StartY;
                new_event.Box.EndX = data_list[i].EndX;
                new_event.Box.EndY = data_list[i].EndY;

                // Mirroring has to happen before the position offset, because FlipBox works in
                // frame-local coordinates that run from 0 to the frame width or height.
                FlipBox(ref new_event.Box, state.FrameWidth, state.FrameHeight, state.FlipX, state.FlipY);

                new_event.Box.StartX += state.XPos;
                new_event.Box.StartY += state.YPos;
                new_event.Box.EndX += state.XPos;
                new_event.Box.EndY += state.YPos;
                EventSources.Add(new_event);
            }
        }

        /// <summary>
        /// Receiver counterpart of AddEventSource; for example, a box from 0 to 15 on an entity at
        /// x 100 is stored as 100 to 115.
        /// </summary>
        public static void AddEventReceiver(EntityState state, int type, ref TestBox box)
        {
            EventReceiver new_event = new EventReceiver();
            new_event.Source = state.EntityIndex;
            new_event.Type = type;
            new_event.Box = box;
            new_event.Box.StartX += state.XPos;
            new_event.Box.StartY += state.YPos;
            new_event.Box.EndX += state.XPos;
            new_event.Box.EndY += state.YPos;
            EventReceivers.Add(new_event);
        }

        /// <summary>
        /// Receiver counterpart of AddEventSourceFromMetaData, with the same order: flip first,
        /// then offset.
        /// </summary>
        public static void AddEventReceiverFromMetaData(EntityState state, int type, SpriteFrameDataType frame_data_type)
        {
            System.Collections.Generic.List<Sprite.SpriteFrameDataBox> data_list = GetBoxListForEntity(state, frame_data_type);
            if (data_list == null)
            {
                return;
            }

            int data_count = data_list.Count;
            for (int i = 0; i < data_count; ++i)
            {
                EventReceiver new_event = new EventReceiver();
                new_event.Source = state.EntityIndex;
                new_event.Type = type;
                new_event.Box.StartX = data_list[i].StartX;
                new_event.Box.StartY = data_list[i].StartY;
                new_event.Box.EndX = data_list[i].EndX;
                new_event.Box.EndY = data_list[i].EndY;

                FlipBox(ref new_event.Box, state.FrameWidth, state.FrameHeight, state.FlipX, state.FlipY);

                new_event.Box.StartX += state.XPos;
                new_event.Box.StartY += state.YPos;
                new_event.Box.EndX += state.XPos;
                new_event.Box.EndY += state.YPos;
                EventReceivers.Add(new_event);
            }
        }

        /// <summary>
        /// Goes from the entity's props to its sprite asset, then to the frame at AnimFrame in the
        /// current animation, and asks the sprite for the boxes stored under that frame's hash.
        /// Callers treat a null result as no boxes.
        /// </summary>
        public static System.Collections.Generic.List<Sprite.SpriteFrameDataBox> GetBoxListForEntity(EntityState state, SpriteFrameDataType frame_data_type)
        {
            int entity_props_index = state.EntityPropsIndex;
            int sprite_asset_index = AssetManager.EntityAssets[entity_props_index].SpriteIndex;
            SpriteAsset sprite_asset = AssetManager.SpriteAssets[sprite_asset_index];
            int anim_index = state.AnimIndex;
            // An AnimIndex of -1 marks an entity with no valid animation, so there is no frame to
            // read.
            if (anim_index == -1)
            {
                return null;
            }

            TextureFrame[] frames = sprite_asset.GetAnim(anim_index);
            int num_frames = frames.Length;

            // An AnimFrame at or past the frame count returns null instead of indexing out of
            // range.
            if (!(state.AnimFrame < num_frames))
            {
                return null;
            }

            long frame_hash = frames[state.AnimFrame].FrameHash;
            System.Collections.Generic.List<Sprite.SpriteFrameDataBox> data_list = sprite_asset.GetMetaDataBoxList(frame_hash, frame_data_type);
            return data_list;
        }

        /// <summary>
        /// Mirrors an inclusive box inside the frame; for example with frame_width 32, x range 2-5
        /// becomes 26-29.
        /// </summary>
        public static void FlipBox(ref TestBox box, int frame_width, int frame_height, bool flip_x, bool flip_y)
        {
            if (flip_x)
            {
                // new_x is held in a local because StartX is still needed to compute the new EndX.
                int new_x = frame_width - (box.EndX + 1);
                box.EndX = frame_width - (box.StartX + 1);
                box.StartX = new_x;
            }

            if (flip_y)
            {
                int new_y = frame_height - (box.EndY + 1);
                box.EndY = frame_height - (box.StartY + 1);
                box.StartY = new_y;
            }
        }

        /// <summary>
        /// Shared per-frame lists whose entries stay until FrameInit clears them.
        /// </summary>
        public static System.Collections.Generic.List<EventSource> EventSources = new System.Collections.Generic.List<EventSource>();
        public static System.Collections.Generic.List<EventReceiver> EventReceivers = new System.Collections.Generic.List<EventReceiver>();
    }
}
