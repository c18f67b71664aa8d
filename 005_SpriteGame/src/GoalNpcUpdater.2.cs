/*
 * Draws the goal panel: the sprite through EntityManager.DefaultDrawEntity, then "Numbers Left:"
 * with Globals.CurrentNumbersList and "Goal:" with Globals.SolutionList, both filled each frame by
 * GameMain.UpdateGame. Initialize returns a fresh GoalNpcState and Update only casts the state, so
 * everything shown comes from Globals.
 */
using SpriteEngine;

namespace SpriteGame
{
    // How to use:
    // 
    // Add "SpriteGame.GoalNpcUpdater" as an Entity Updater for Entities the're GoalNpcs, along with the GoalNpcProperties properties file.
    //
    public static class GoalNpcUpdater
    {
        public static EntityState Initialize(EntityProperties props, EntityOverrides overrides, Platform platform)
        {
            GoalNpcState state = new GoalNpcState();

            return state;
        }

        //update this entity
        public static void Update(EntityState entity_state, EntityProperties props, Platform platform)
        {
            GoalNpcState state = entity_state as GoalNpcState;
        }

        public static void Draw(EntityState state, EntityProperties props, Platform platform)
        {
            //remember to draw custom drawing shaders before you call DefaultDrawEntity
            GoalNpcState goal_state = state as GoalNpcState;
            GoalNpcProperties goal_props = props as GoalNpcProperties;

            platform.SetShader(Shader.Default);
            EntityManager.DefaultDrawEntity(state, platform);

            int anchor_x = goal_state.XPos;
            int anchor_y = goal_state.YPos;
            // Starts from the entity position; GetAnchorPosition takes both coordinates by ref for
            // the "TextAnchor" anchor.
            goal_state.GetAnchorPosition("TextAnchor", ref anchor_x, ref anchor_y);

            platform.DrawText(anchor_x - Globals.CameraX, anchor_y - Globals.CameraY - 7, 1.0f, 1.0f, 1.0f, 1.0f, "Numbers Left:", FontType.Goal);
            if (Globals.CurrentNumbersList != null)
            {
                // Each number sits 50 units right of the previous one, starting 120 right of the
                // anchor; the third (i = 2) goes at anchor_x + 220, and zero entries use their
                // entity's alpha.
                for (int i = 0; i < Globals.CurrentNumbersList.Count; i++)
                {
                    UIManager.DrawNumber(platform, anchor_x + 120 + (50 * i), anchor_y - 7, Globals.CurrentNumbersList[i].Value, Globals.CurrentNumbersList[i].Alpha);
                }
            }

            //draw the solution numbers
            platform.DrawText(anchor_x - Globals.CameraX + 72, anchor_y - Globals.CameraY + 20, 1.0f, 1.0f, 1.0f, 1.0f, "Goal:", FontType.Goal);
            if (Globals.SolutionList != null)
            {
                // An empty goal list prints "(Clear all numbers)" instead, and the loop below then
                // draws nothing.
                if (Globals.SolutionList.Count == 0)
                {
                    platform.DrawText(anchor_x - Globals.CameraX + 120, anchor_y - Globals.CameraY + 20, 1.0f, 1.0f, 1.0f, 1.0f, "(Clear all numbers)", FontType.Goal);
                }

                for (int i = 0; i < Globals.SolutionList.Count; i++)
                {
                    UIManager.DrawNumber(platform, anchor_x + 120 + (50 * i), anchor_y + 20, Globals.SolutionList[i], 1.0f);
                }
            }
                      
            // Resets the shader to default again after the text and numbers.
            platform.SetShader(Shader.Default);
        }
    }
}
