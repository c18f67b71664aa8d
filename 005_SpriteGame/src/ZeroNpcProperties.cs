/*
 * Holds two settable values, an integer DelayBeforeFade and a bool IsBlank, which default to 0 and
 * false.
 */
using SpriteEngine;

namespace SpriteGame
{
    public class ZeroNpcProperties : EntityProperties
    {
        private int m_delay_before_fade;
        public int DelayBeforeFade { get { return m_delay_before_fade; } set { m_delay_before_fade = value; } }

        private bool m_is_blank;
        public bool IsBlank { get { return m_is_blank; } set { m_is_blank = value; } }
    }
}
