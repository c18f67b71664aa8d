/*
 * Signature for an updater's static Initialize, which builds a new entity state.
 */
namespace SpriteEngine
{
    public delegate EntityState EntityStateInitializer(EntityProperties props, EntityOverrides overrides, Platform platform);
}
