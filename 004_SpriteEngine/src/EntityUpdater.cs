/*
 * Signature for an updater's static Update, run per entity by UpdateEntities.
 */
namespace SpriteEngine
{
    public delegate void EntityUpdater(EntityState state, EntityProperties props, Platform platform);
}
