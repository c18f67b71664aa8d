/*
 * Objects with a Destroy(platform) call and a read-only IsDead flag.
 */
namespace SpriteEngine
{
    public interface SpriteObject
    {
        void Destroy(Platform platform);

        bool IsDead { get; }
    }
}
