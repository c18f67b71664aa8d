/*
 * Drives number NPCs and their merging with negatives. Initialize picks a random frame for the
 * first direction switch and a facing of -1 or 1. Update has two modes: while a holder exists the
 * number snaps to the holder's anchor, and while free it stays in permitted space, moves,
 * registers for pickup events and either drifts toward a negative or hops in its facing direction
 * at intervals. EventHandler stores references to the entities that raise CanBeSuckedIn and
 * CanBeNegated; Update reads the first, and a negation immediately spawns the summed number and a
 * blast before destroying both entities.
 */
using System;
using SpriteEngine;

namespace SpriteGame
{
	/// <summary>
	/// Carries an X and Y offset pair on top of the base entity state.
	/// </summary>
	class AttachedEffectState : EntityState
	{
		private int m_offset_x;
		public int OffsetX { get { return m_offset_x; } set { m_offset_x = value; } }

		private int m_offset_y;
		public int OffsetY { get { return m_offset_y; } set { m_offset_y = value; } }
	}

    public static class NumberNpcUpdater
    {
        public static EntityState Initialize(EntityProperties props, EntityOverrides overrides, Platform platform)
        {
            NumberNpcOverrides number_overrides = overrides as NumberNpcOverrides;
            NumberNpcState new_state = new NumberNpcState();
            NumberNpcProperties number_props = props as NumberNpcProperties;

            new_state.DirectionSwitchFrame = Globals.Rand.Next( number_props.MinRange, number_props.MaxRange );
            // Combined with DelayFrames starting at 0, this holds off the first hop until more
            // than 75 grounded frames have passed.
            new_state.InitialFrameDelay = 75;
            new_state.DelayFrames = 0;

            // A null overrides object or an InitialDirection of 0 both fall through to a random
            // facing.
            if ( number_overrides != null && number_overrides.InitialDirection != 0 )
            {
                new_state.DirectionFacing = number_overrides.InitialDirection;
            }
            else
            {
                new_state.DirectionFacing = Globals.Rand.Next() % 2 == 0 ? -1 : 1;
            }

            return new_state;
        }

        public static void Update(EntityState entity_state, EntityProperties props, Platform platform)
        {
            NumberNpcState number_state = entity_state as NumberNpcState;
            NumberNpcProperties number_props = props as NumberNpcProperties;

            // A non-null parent state means the number is currently being held.
            EntityState updateParentState = number_state.UpdateParent.GetEntityState();
            TestBox boundary = new TestBox();
            number_state.GetMoveBox(out boundary);
            if ( updateParentState != null )
            {
				// While held, the last position that passes the movement check is saved, so a
				// later drop into forbidden space can snap back there.
				if ( MoveUpdater.CheckMovement( number_state.XPos, number_state.YPos, ref boundary, number_state ) )
				{
					// save off our last position
					number_state.LastGoodX = number_state.XPos;
					number_state.LastGoodY = number_state.YPos;
				}

				// offset so the holder's updater uses the correct data
				int tempX = number_state.XPos;
				int tempY = number_state.YPos;
				// GetAnchorPosition works on copies so the number's own position changes only
				// through the two assignments below, each shifted 20 pixels up and left.
				updateParentState.GetAnchorPosition( number_state.AttachedAnchor, ref tempX, ref tempY );
				number_state.XPos = tempX - 20;
				number_state.YPos = tempY - 20; // offset to account for larger sprite

            }
            else
            {
				// make sure we're in a permitted area
				if ( !MoveUpdater.CheckMovement( number_state.XPos, number_state.YPos, ref boundary, number_state ) )
				{
					// A free number found in a forbidden spot returns to the last saved good
					// position before moving.
					number_state.XPos = number_state.LastGoodX;
					number_state.YPos = number_state.LastGoodY;
				}
				
				bool touched_ground;
				MoveUpdater.Move( number_state, ref boundary, out touched_ground, 39 );

				// Registered every free frame so others can detect that this number can be picked
				// up.
				EventSystem.AddEventSource( number_state, (int)GlobalEvents.CanBePickedUp, ref boundary );
				
				Animation.FrameAdvance( entity_state, "Idle", true, true );

				// This is null when nothing is pulling the number or the referenced entity is not
				// a NegativeNpcState.
				NegativeNpcState tNegativeState = number_state.BeingSuckedTowards.GetEntityState() as NegativeNpcState;

				if ( touched_ground )
				{
					// Land fires once per landing, only after at least one airborne frame, and the
					// counter resets so the next landing fires again.
					if ( number_state.AirbornFrames > 0 )
					{
						EntityManager.TriggerEntityEvent( "Land", -1, number_state, platform );
						number_state.AirbornFrames = 0;
					}
				}
				else
				{
					++number_state.AirbornFrames;
				}

				// action!
				if ( tNegativeState != null )
				{
					Console.WriteLine( "sucked towards negative!" );

					// pull me in
					double x_dist = tNegativeState.XPos - number_state.XPos;
					double y_dist = tNegativeState.YPos - number_state.YPos;

					double distance = Math.Sqrt( x_dist * x_dist + y_dist * y_dist );

					if ( touched_ground )
					{
						// Each grounded frame while being pulled, the number is launched upward,
						// which keeps it moving toward the negative.
						number_state.YVelocity = -200;
					}

					// Pull falls off with distance: with x_dist 30, y_dist 40 (distance 50) and
					// PullStrength 1000, the pull is 30/2500*1000 = 12, added to XVelocity and
					// truncated toward zero; only X is pulled.
					double x_pull = ( x_dist / ( distance * distance ) ) * tNegativeState.Props.PullStrength;

					number_state.XVelocity += (int)x_pull;
				}
				else
				{
					if ( touched_ground )
					{
						// Without a pull, grounded numbers stop horizontally and count idle,
						// direction and delay frames; airborne ones keep their velocity.
						number_state.XVelocity = 0;
						number_state.IdleFrames += 1;
						number_state.FramesInOneDirection += 1;
						number_state.DelayFrames += 1;
						// The switch happens when the counter exactly reaches the random target,
						// after which a new target is drawn.
						if ( number_state.FramesInOneDirection == number_state.DirectionSwitchFrame )
						{
							number_state.DirectionFacing *= -1;
							number_state.FramesInOneDirection = 0;
							number_state.DirectionSwitchFrame = Globals.Rand.Next( number_props.MinRange, number_props.MaxRange );
						}

						// DelayFrames is never reset here, so the initial delay only gates the
						// first hop; afterwards hops need only IdleLength to be exceeded.
						if ( number_state.IdleFrames > number_props.IdleLength && number_state.DelayFrames > number_state.InitialFrameDelay )
						{
							number_state.XVelocity = number_props.XMovingVelocity * number_state.DirectionFacing;
							number_state.YVelocity = number_props.YMovingVelocity;
							number_state.IdleFrames = 0;
						}
					}
				}

				EventSystem.AddEventReceiver( number_state, (int)GlobalEvents.Pickup, ref boundary );
			}
		}
		
		public static void EventHandler( int event_type, int receiver_type, int event_source, EntityState state, EntityProperties props, Platform platform )
		{
            NumberNpcState number_state = state as NumberNpcState;

			// being sucked
			if ( event_type == (int)GlobalEvents.CanBeSuckedIn )
			{
				// Only the reference is stored; Update reads it on the next free frame to apply
				// the pull.
				number_state.BeingSuckedTowards.CreateReference( event_source );
			}
			
			if( event_type == (int)GlobalEvents.CanBeNegated )
			{
				number_state.TouchingNegative.CreateReference( event_source );

				NegativeNpcState negative_state = number_state.TouchingNegative.GetEntityState() as NegativeNpcState;

				int new_number;
				// The two Number values are added, so a 5 meeting a negative whose Number is -3
				// gives 2.
				new_number = number_state.Props.Number + negative_state.Props.Number;

				// spawn new number that embodies both, at the negative's position
				NumberUtil.SpawnNumber( new_number, (int)(negative_state.XPos ), (int)(negative_state.YPos ), negative_state.LayerOrder, platform);

				// spawn the blast effect entity
				EntityState blast;
				// The blast is placed one layer above the negative so it draws over the new
				// number.
				blast = EntityManager.CreateEntity( "NegativeBlast", (int)(negative_state.XPos ), (int)(negative_state.YPos), negative_state.LayerOrder + 1, null, platform );
				EntityManager.TriggerEntityEvent("ZapSound", -1, blast, platform);
				
				// destroy these guys!!!
				EntityManager.DestroyEntity( platform, negative_state.EntityIndex );
				EntityManager.DestroyEntity( platform, number_state.EntityIndex );
			}
		}
    }
}
