/*
 * Signature for an updater's static EventHandler, called by TriggerEntityEvent.
 */
namespace SpriteEngine
{
    public delegate void EntityEventHandler(int source_event_type, int receiver_type, int event_source, EntityState state, EntityProperties props, Platform platform);
}
