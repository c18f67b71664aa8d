/*
 * Shared movement state with sub-pixel and velocity fields, plus the zero NPC's state and its
 * empty overrides.
 */
namespace SpriteGame
{
    public class ZeroNpcOverrides : SpriteEngine.EntityOverrides
    {

    }

    public class MoveState : SpriteEngine.EntityState
    {
        public int SubPixelX { get; set; }
        public int SubPixelY { get; set; }

        public int XVelocity { get; set; }
        public int YVelocity { get; set; }

    }


    public class ZeroNpcState : MoveState
    {
        public float Alpha { get; set; }

        public int DelayFrames { get; set; }
        public int DelayEndsOnFrame { get; set; }


        public ZeroNpcProperties Props
        {
            get 
            { 
                // The asset is looked up through EntityPropsIndex on every access instead of being
                // stored, so callers always get the current asset's properties.
                SpriteEngine.EntityAsset asset = SpriteEngine.AssetManager.EntityAssets[EntityPropsIndex];
                return asset.Props as ZeroNpcProperties;
            }
        }

    }


}
