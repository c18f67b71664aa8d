/*
 * Square-root contraption overrides; no per-instance settings beyond the base.
 */
namespace SpriteGame
{
    public class SquareRootNpcOverrides : ContraptionNpcOverrides
    {

    }

}
