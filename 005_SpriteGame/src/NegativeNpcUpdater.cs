/*
 * Declares an empty overrides type and a movable state that records whether its vortex was spawned
 * and looks up its typed properties from the entity asset table on every Props read.
 */
using SpriteEngine;

namespace SpriteGame
{
    public class NegativeNpcOverrides : EntityOverrides
    {
    }

    public class NegativeNpcState : MoveState
    {
        private bool m_vortex_spawned;
        public NegativeNpcProperties Props
        {
            get
            {
                EntityAsset entity_asset = AssetManager.EntityAssets[EntityPropsIndex];
                return entity_asset.Props as NegativeNpcProperties;
            }
        }

        public bool VortexSpawned { get { return m_vortex_spawned; } set { m_vortex_spawned = value; } }
    }
}
