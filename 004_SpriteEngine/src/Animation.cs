namespace SpriteEngine
{
    public static class Animation
    {
        // increments the animation on an entity, 
        // most entities have a property file referencing a sprite
        // sprite files reference a texture atlas of the separate 
        // textures we wish to animate.
        // use this to step through the texture atlas

        //  returns true when the animation has hit the end of loop
        public static bool FrameAdvance(EntityState entity_state, string anim, bool loop, bool hold_at_marked_frames)
        {
            int entity_props_index = entity_state.EntityPropsIndex;
            int sprite_asset_index = AssetManager.EntityAssets[entity_props_index].SpriteIndex;
            int anim_index = AssetManager.SpriteAssets[sprite_asset_index].GetAnimIndex(anim);
            if (anim_index == -1)
            {
                // bad animation in code. just set the animation frame to the first frame and return
                entity_state.AnimIndex = -1;
                entity_state.AnimFrame = 0;
                entity_state.AnimFrameDelay = 0;
                entity_state.FrameWidth = 0;
                entity_state.FrameHeight = 0;
                return false;
            }

            if (anim_index != entity_state.AnimIndex)
            {
                // we have a different animation, reset the animation properties
                entity_state.AnimIndex = anim_index;
                entity_state.AnimFrame = 0;
                entity_state.AnimFrameDelay = 0;
                entity_state.FrameWidth = 0;
                entity_state.FrameHeight = 0;
                return false;
            }

            // now we need to advance the current active animation
            TextureFrame[] frames = AssetManager.SpriteAssets[sprite_asset_index].GetAnim(anim_index);

            // next frame
            ++entity_state.AnimFrameDelay;

            bool loop_hit = false;

            // if we have an animation to advance to this frame
            if (entity_state.AnimFrameDelay >= frames[entity_state.AnimFrame].FrameDelay)
            {
                // check to see if we are at the end of this loop
                if ((entity_state.AnimFrame + 1) >= frames.Length)
                {
                    loop_hit = true;
                    // Without looping the last frame is kept, and loop_hit is reported as true on
                    // every later call.
                    if (loop)
                    {
                        // Searches back from the last frame for the nearest marked loop frame, and
                        // falls back to frame 0.
                        for (int i = entity_state.AnimFrame; i >= 0; --i)
                        {
                            if (AssetManager.SpriteAssets[sprite_asset_index].IsLoopFrame(anim_index, i))
                            {
                                entity_state.AnimFrame = i;
                                entity_state.AnimFrameDelay = 0;
                                entity_state.FrameWidth = frames[entity_state.AnimFrame].FrameWidth;
                                entity_state.FrameHeight = frames[entity_state.AnimFrame].FrameHeight;
                                return true;
                            }
                        }
                        // didnt find a loop frame, refault to the first frame or loop
                        entity_state.AnimFrame = 0;
                        entity_state.AnimFrameDelay = 0;
                        entity_state.FrameWidth = frames[entity_state.AnimFrame].FrameWidth;
                        entity_state.FrameHeight = frames[entity_state.AnimFrame].FrameHeight;
                        return true;
                    }
                }
                else
                {
                    // A hold frame returns false without moving on, and the delay keeps counting
                    // up, so the frame advances on the first call made without
                    // hold_at_marked_frames.
                    if (hold_at_marked_frames && AssetManager.SpriteAssets[sprite_asset_index].IsHoldFrame(anim_index, entity_state.AnimFrame))
                    {
                        // hold, when the controller calls again then we'll proceed past this frame
                        return false;
                    }
                    // advance the next frame
                    ++entity_state.AnimFrame;
                    entity_state.AnimFrameDelay = 0;
                }

            }

            entity_state.FrameWidth = frames[entity_state.AnimFrame].FrameWidth;
            entity_state.FrameHeight = frames[entity_state.AnimFrame].FrameHeight;

            return loop_hit;
        }

        /// <summary>
        /// Total ticks of one pass through the animation; 0 for an unknown name.
        /// </summary>
        public static int GetAnimationLength(EntityState entity_state, string anim)
        {
            int entity_props_index = entity_state.EntityPropsIndex;
            int sprite_asset_index = AssetManager.EntityAssets[entity_props_index].SpriteIndex;
            int anim_index = AssetManager.SpriteAssets[sprite_asset_index].GetAnimIndex(anim);
            if (anim_index == -1)
            {
                return 0;
            }

            TextureFrame[] frames = AssetManager.SpriteAssets[sprite_asset_index].GetAnim(anim_index);
            int frame_count = frames.Length;
            int anim_length = 0;
            for (int i = 0; i < frame_count; ++i)
            {
                // The modulo only shifts which frame is read first; every frame's delay is still
                // summed once.
                anim_length += frames[(i + 1) % frame_count].FrameDelay;
            }
            return anim_length;
        }

        /// <summary>
        /// Returns -1 when the animation is unknown or has no marked loop frame.
        /// </summary>
        public static int FindFirstLoopFrame(EntityState entity_state, string anim)
        {
            int entity_props_index = entity_state.EntityPropsIndex;
            int sprite_asset_index = AssetManager.EntityAssets[entity_props_index].SpriteIndex;
            int anim_index = AssetManager.SpriteAssets[sprite_asset_index].GetAnimIndex(anim);
            if (anim_index == -1)
            {
                return -1;
            }

            TextureFrame[] frames = AssetManager.SpriteAssets[sprite_asset_index].GetAnim(anim_index);
            int frame_count = frames.Length;
            for (int i = 0; i < frame_count; ++i)
            {
                if (AssetManager.SpriteAssets[sprite_asset_index].IsLoopFrame(anim_index, i))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
