using System;

namespace SpriteEngine
{
    /// <summary>
    /// Pairs integer Source and Type values with a TestBox area.
    /// </summary>
    public struct EventReceiver
    {
        public int Source;
        public int Type;
        public TestBox Box;
    }
}
