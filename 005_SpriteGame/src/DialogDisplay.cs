/*
 * Dialog box display data: portrait texture, text lines, name, line height and position.
 */
using SpriteEngine;

namespace SpriteGame
{
    public struct DialogDisplay
    {
        public TextureAsset Portrait;
        public string[] Lines;
        public string Name;
        public int LineHeight;
        public int DisplayPos;
    }
}
