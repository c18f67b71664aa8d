/*
 * Holds hero movement tuning values as settable integer properties, with constructor defaults that
 * any caller may overwrite through the setters; the units of these numbers are not defined here.
 */
using SpriteEngine;

namespace SpriteGame
{
    public class HeroProperties : EntityProperties
    {
        public HeroProperties()
        {
            MoveSpeed = 400;
            JumpSpeed = 1700;
            // The short jump speed is set well below the full one (500 against 1700), so the two
            // values give distinct jump strengths.
            JumpSpeedShort = 500;
            Gravity = 50;
            AirControl = 10;
			AirControlNoInput = 20;
		}
		
        private int m_move_speed;
		public int MoveSpeed { get { return m_move_speed; } set { m_move_speed = value; } }
		
		private int m_jump_speed;
		public int JumpSpeed { get { return m_jump_speed; } set { m_jump_speed = value; } }
		
		private int m_jump_speed_short;
		public int JumpSpeedShort { get { return m_jump_speed_short; } set { m_jump_speed_short = value; } }
		
		private int m_gravity;
		public int Gravity { get { return m_gravity; } set { m_gravity = value; } }
		
		private int m_air_control;
		public int AirControl { get { return m_air_control; } set { m_air_control = value; } }
		
		private int m_air_control_no_input;
		public int AirControlNoInput { get { return m_air_control_no_input; } set { m_air_control_no_input = value; } }
	}
}
