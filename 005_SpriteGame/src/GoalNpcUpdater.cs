/*
 * Declares an empty overrides type and a state type carrying one Goal string.
 */
using SpriteEngine;

namespace SpriteGame
{
    public class GoalNpcOverrides : EntityOverrides
    {
    }

    public class GoalNpcState : EntityState
    {
        private string m_goal;
        public string Goal { get { return m_goal; } set { m_goal = value; } }
    }
}
