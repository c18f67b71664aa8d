/*
 * RegisterUpdater binds an updater's static Draw method; DrawEntities calls it.
 */
namespace SpriteEngine
{
    public delegate void EntityDrawer(EntityState state, EntityProperties props, Platform platform);
}
