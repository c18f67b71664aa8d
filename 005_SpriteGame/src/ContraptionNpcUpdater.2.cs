/*
 * Hooks a contraption entity into the engine. It registers three receiver event sources from
 * sprite frame metadata and creates an empty ContraptionNpcState. Update only casts the state.
 */
using LitJson;
using SpriteEngine;

namespace SpriteGame
{
    public static class ContraptionNpcUpdater
    {
        public static void AddEventSources(EntityState state)
        {
            // The hero's EventHandler maps CanReceiveNumber1, 2 and 3 to NearReceiver1, 2 and 3.
            // DropNumber then uses those as Inputs[0], [1] and [2].
            EventSystem.AddEventSourceFromMetaData(state, GlobalEvents.CanReceiveNumber1, SpriteFrameDataType.HitBox);
            EventSystem.AddEventSourceFromMetaData(state, GlobalEvents.CanReceiveNumber2, SpriteFrameDataType.Damage1);
            EventSystem.AddEventSourceFromMetaData(state, GlobalEvents.CanReceiveNumber3, SpriteFrameDataType.Damage2);
        }

        public static EntityState Initialize(
            EntityProperties props,
            EntityOverrides overrides,
            Platform platform
        )
        {
            ContraptionNpcOverrides sub_area_overrides = overrides as ContraptionNpcOverrides;

            ContraptionNpcState ret = new ContraptionNpcState();

            return ret;
        }

        public static void Update(EntityState entity_state, EntityProperties props, Platform platform)
        {
            ContraptionNpcState state = entity_state as ContraptionNpcState;
        }
    }
}
