/*
 * RegisterUpdater binds a type's static Destroy method to this signature.
 */
namespace SpriteEngine
{
    public delegate void EntityDestroyer(EntityState state, EntityProperties props, Platform platform);
}
