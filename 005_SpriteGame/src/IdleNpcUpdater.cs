/*
 * Sets up and runs an idle NPC. Initialize chooses the state's Dialog string, preferring a
 * dialogue file name over inline dialog text, and falls back to null when neither is given. Update
 * moves the NPC inside its state's move box only when EnableMovement is set, then always advances
 * its looping Idle-style animation.
 */
using SpriteEngine;

namespace SpriteGame
{
    public static class IdleNpcUpdater
    {
        /// <summary>
        /// Builds a fixed box from (25,6) to (35,53); the ends are derived from the start, so the
        /// box is always 10 wide and 47 tall.
        /// </summary>
        public static void GetMoveBox(out TestBox box)
        {
			box = new TestBox();
			box.StartX = 25;
			box.StartY = 6;
			box.EndX = box.StartX + 10;
			box.EndY = box.StartY + 47;
		}

        public static EntityState Initialize(EntityProperties props, EntityOverrides overrides, Platform platform)
        {
            IdleNpcOverrides idle_overrides = overrides as IdleNpcOverrides;
            IdleNpcState new_state = new IdleNpcState();
            new_state.Anim = "Idle";

            // dialog-only mode has precedence over old FPO style of dialog writing
            if ( idle_overrides.DialogueFile != null && idle_overrides.DialogueFile.Length > 0 )
            {
				new_state.Dialog = idle_overrides.DialogueFile;
			}
			else if ( idle_overrides.Dialog != null && idle_overrides.Dialog.Length > 0 )
			{
				// Inline dialog is packed into one string joined by '~', e.g. text "Hello",
				// portrait "p.png" and name "Guard" give "Hello~p.png~Guard"; a null portrait or
				// name becomes empty text in the concatenation.
				new_state.Dialog = idle_overrides.Dialog + "~" + idle_overrides.PortraitFile + "~" + idle_overrides.NpcName;
			}
			else
			{
				new_state.Dialog = null;
			}
			return new_state;
        }

        public static void Update(EntityState entity_state, EntityProperties props, Platform platform)
        {
            IdleNpcState npc_state = entity_state as IdleNpcState;
            if (npc_state.EnableMovement)
            {
                TestBox boundry;
                npc_state.GetMoveBox(out boundry);
                bool touched_ground;
				MoveUpdater.Move(npc_state, ref boundry, out touched_ground, 39);
			}

            // The animation advances every frame, including when movement is disabled.
            Animation.FrameAdvance(entity_state, npc_state.Anim, true, true);
        }
    }
}
