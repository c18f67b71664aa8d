using SpriteEngine;

namespace SpriteGame
{
    // How to use:
    // 
    // Add "SpriteGame.SubtractionNpcUpdater" as an Entity Updater for Entities the're SubtractionNpcs, along with the SubtractionNpcProperties properties file.
    //
    public static class SubtractionNpcUpdater
    {
        //setup this entity when it gets created
        public static EntityState Initialize(EntityProperties props, EntityOverrides overrides, Platform platform)
        {
            SubtractionNpcOverrides npc_overrides = overrides as SubtractionNpcOverrides;
            SubtractionNpcState npc_state = new SubtractionNpcState();

            // Slot i holds the number attached to AnchorNames[i]: 0 is the left operand and 1 is
            // the right.
            npc_state.Inputs = new EntityReference[2];
            npc_state.AnchorNames = new string[2] { "LeftSide", "RightSide" };

            return npc_state;
        }

        //update this entity
        public static void Update(EntityState entity_state, EntityProperties props, Platform platform)
        {
            ContraptionNpcUpdater.AddEventSources(entity_state);

            SubtractionNpcState npc_state = entity_state as SubtractionNpcState;

            //move a number to the subtraction node
            for (int i = 0; i < npc_state.Inputs.Length; i++)
            {
                NumberNpcState num_state = npc_state.Inputs[i].GetEntityState() as NumberNpcState;
                if (num_state != null)
                {
                    // Every frame the attached number is re-parented and snapped to its side's
                    // anchor.
                    num_state.UpdateParent.CreateReference(npc_state.EntityIndex);
                    num_state.AttachedAnchor = npc_state.AnchorNames[i];
                }
            }

            //calculate
            if (npc_state.Inputs.Length == 2)
            {
                NumberNpcState first = npc_state.Inputs[0].GetEntityState() as NumberNpcState;
                NumberNpcState second = npc_state.Inputs[1].GetEntityState() as NumberNpcState;

                if (first != null && second != null)
                {
                    // Left minus right. For example, 3 on the left and 5 on the right give -2,
                    // which spawns "Negative2".
                    npc_state.Result = first.Props.Number - second.Props.Number;

                    //remember some things before deleting the entities
                    int spawn_x = npc_state.XPos;
                    int spawn_y = npc_state.YPos;
                    // The layer is read before the inputs are destroyed, so the result appears in
                    // the first operand's layer.
                    int spawn_layer_order = first.LayerOrder;

                    //destroy the 2 inputs
                    EntityManager.DestroyEntity(platform, first.EntityIndex);
                    EntityManager.DestroyEntity(platform, second.EntityIndex);
                    // Both slots are cleared so the next frame does not compute again from the
                    // destroyed entities.
                    npc_state.Inputs[0].DestroyReference();
                    npc_state.Inputs[1].DestroyReference();

                    //created a number namespace utility function to create all the numbers
                    NumberUtil.SpawnNumber(npc_state.Result, spawn_x, spawn_y, spawn_layer_order, platform);
                }
            }
        }
    }
}
