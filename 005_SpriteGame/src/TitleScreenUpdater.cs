/*
 * Title screen entity. Initialize hides the UI and marks a cutscene active, so the hero counts as
 * scripted. Update waits for any of five buttons, then sets FoundSolution and fades out both the
 * screen and the music. Draw renders the entity and a start prompt at its "TextAnchor" anchor.
 */
namespace SpriteGame
{
    public static class TitleScreenUpdater
    {

        public static SpriteEngine.EntityState Initialize(SpriteEngine.EntityProperties props, SpriteEngine.EntityOverrides overrides, SpriteEngine.Platform platform)
        {
            SpriteEngine.EntityState state = new SpriteEngine.EntityState();
            Globals.DisableUI = true;
            CutsceneManager.CutsceneActive = true;
            return state;
        }



        public static void Update(SpriteEngine.EntityState entity_state, SpriteEngine.EntityProperties props, SpriteEngine.Platform platform)
        {
            if (Input.JumpPressed || Input.PickupPressed || Input.DropPressed || Input.OperatorPressed || Input.ResetPressed)
            {
                Globals.FoundSolution = true;
                UIManager.FadeOut(5.0f);
                SpriteEngine.MusicManager.FadeOut();

            }
        }

        public static void Draw(SpriteEngine.EntityState state, SpriteEngine.EntityProperties props, SpriteEngine.Platform platform)
        {
            platform.SetShader(SpriteEngine.Shader.DefaultAlpha);
            SpriteEngine.EntityManager.DefaultDrawEntity(state, platform);

            int x = state.XPos;
            int y = state.YPos;

            // x and y are preset to the entity position and passed by ref, so the lookup can
            // replace them with the anchor's point.
            state.GetAnchorPosition("TextAnchor", ref x, ref y);



            // Subtracting the camera position turns world coordinates into screen coordinates; the
            // text is then shifted 7 pixels toward smaller y.
            platform.DrawText(x - Globals.CameraX, y - Globals.CameraY - 7, 1.0f, 1.0f, 1.0f, 1.0f, "Press Any Button To Start", SpriteEngine.FontType.Goal);

            platform.SetShader(SpriteEngine.Shader.DefaultAlpha);
        }
    }
}
