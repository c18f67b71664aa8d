/*
 * Signature for an updater's static InitializeOverrides, which fills overrides defaults from
 * props.
 */
namespace SpriteEngine
{
    public delegate void EntityOverridesInitializer(EntityOverrides overrides, EntityProperties props);
}
