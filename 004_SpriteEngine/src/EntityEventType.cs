/*
 * Event kinds: PlaySound loads a .wav, CreateEntity an .entity asset.
 */
namespace SpriteEngine
{
    public enum EntityEventType
    {
        PlaySound = 0,
        CreateEntity = 1
    }
}
