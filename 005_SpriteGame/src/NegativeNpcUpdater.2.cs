using SpriteEngine;

namespace SpriteGame
{
    // How to use:
    // 
    // Add "SpriteGame.NegativeNpcUpdater" as an Entity Updater for Entities that you want to be specifically a NegativeNpc, along with the NegativeNpcProperties properties file.
    //
    public static class NegativeNpcUpdater
    {
        /// <summary>
        /// Event sources are added again every update because EventSystem.FrameInit resets event
        /// data each frame.
        /// </summary>
        public static void AddEventSources(EntityState state)
        {

            //gather events like character touched
            EventSystem.AddEventSourceFromMetaData(state, GlobalEvents.CanBeNegated, SpriteFrameDataType.HitBox);

            EventSystem.AddEventSourceFromMetaData(state, GlobalEvents.CanBeSuckedIn, SpriteFrameDataType.Damage1);
        }

        public static EntityState Initialize(EntityProperties props, EntityOverrides overrides, Platform platform)
        {
            NegativeNpcOverrides npc_overrides = overrides as NegativeNpcOverrides;
            NegativeNpcState npc_state = new NegativeNpcState();

            NegativeNpcProperties npc_props = props as NegativeNpcProperties;

            // The vortex is created on the first update rather than here, since Initialize returns
            // the state before the entity has an index to tie the vortex to.
            npc_state.VortexSpawned = false;

            return npc_state;
        }

        //update this entity
        public static void Update(EntityState entity_state, EntityProperties props, Platform platform)
        {
            AddEventSources(entity_state);

            NegativeNpcState npc_state = entity_state as NegativeNpcState;
            NegativeNpcProperties npc_props = props as NegativeNpcProperties;

            //create a vortex for this negative
            if (!npc_state.VortexSpawned)
            {
                EntityState vortex = EntityManager.CreateEntity("Vortex", npc_state.XPos, npc_state.YPos, npc_state.LayerOrder, null, platform);
                // The vortex's update parent is this negative, so its lifetime follows the
                // negative.
                vortex.UpdateParent.CreateReference(npc_state.EntityIndex); //tie entity lifetime together
                npc_state.VortexSpawned = true;
            }

            TestBox move_box = new TestBox();
            npc_state.GetMoveBox(out move_box);

            bool on_ground;
            // Gravity is 39/128 of a pixel per frame, added to the Y velocity each frame.
            MoveUpdater.Move(npc_state, ref move_box, out on_ground, 39);

            //step animations
            Animation.FrameAdvance(entity_state, "Idle", true, true);
        }
    }
}
