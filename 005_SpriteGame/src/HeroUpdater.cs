/*
 * Runs the player character of a number puzzle. Each frame it moves the hero, then reads input or
 * cutscene control to walk, jump, pick up at most two numbers, drop them or insert them into
 * nearby contraption slots, and add the two carried numbers into a new one. Nearby pickups and
 * receivers arrive through EventHandler, which fills references on HeroState. Update clears those
 * references at the end of each frame, so they only hold what was reported between two updates.
 * Inserting into a slot and adding both create a checkpoint first.
 */
using System;
using LitJson;
using SpriteEngine;
using Sprite;

namespace SpriteGame
{
    public static class HeroUpdater
    {
        /// <summary>
        /// Every hero state field starts at its type default, so nothing is carried and Rising and
        /// HasGraceJump are false.
        /// </summary>
        public static EntityState Initialize(
            EntityProperties props,
            EntityOverrides overrides,
            Platform platform
        )
        {
            HeroState ret = new HeroState();
            HeroProperties hero_props = props as HeroProperties;

            return ret;
        }

        /// <summary>
        /// Order matters. Movement runs first with the computed gravity. UpdateAnims then reads
        /// input and the reach references gathered since the last frame. Last, the hero
        /// re-registers as a pickup receiver and the references are cleared, so the next round of
        /// events rebuilds them.
        /// </summary>
        public static void Update(EntityState entity_state, EntityProperties props, Platform platform)
        {
            HeroState hero_state = entity_state as HeroState;
            HeroProperties hero_props = props as HeroProperties;

            if (hero_state == null || hero_props == null)
                return;

            // Debug movement replaces physics and input handling for the whole frame, including
            // the receiver registration and reference clearing at the end.
            if (Globals.DebugMove)
            {
                DebugMove(hero_state, hero_props);
                return;
            }

            bool on_ground = false;

            int gravity = hero_props.Gravity;
            // While moving upward after jump was released, extra downward acceleration cuts the
            // jump short.
            if (hero_state.YVelocity < 0 && !hero_state.Rising)
            {
                // The division is done in integers before the square root. With JumpSpeed 40 and
                // Gravity 2, 80/2 = 40, sqrt gives 6. With JumpSpeedShort 16, (40-16)/6 = 4, so
                // gravity becomes 6. The result is 0, and nothing is added, only when JumpSpeed*2
                // is less than Gravity.
                int frames_to_reach_peak = (int)Math.Sqrt((double)((hero_props.JumpSpeed * 2) / hero_props.Gravity));
                if (frames_to_reach_peak > 0)
                {
                    int decel_speed = (hero_props.JumpSpeed - hero_props.JumpSpeedShort) / frames_to_reach_peak;
                    gravity += decel_speed;
                }
            }

            TestBox moveBox = new TestBox();
            hero_state.GetMoveBox(out moveBox);

            MoveUpdater.Move(hero_state, ref moveBox, out on_ground, gravity);

            UpdateAnims(hero_state, hero_props, platform, on_ground);

            int pos_x = moveBox.StartX + (moveBox.EndX - moveBox.StartX + 1) / 2;
            int pos_y = moveBox.StartY + (moveBox.EndY - moveBox.StartY + 1) / 2;

            // Registered every frame so number entities overlapping the HitBox report
            // CanBePickedUp to EventHandler before the next update.
            EventSystem.AddEventReceiverFromMetaData(hero_state, GlobalEvents.CanBePickedUp, SpriteFrameDataType.HitBox);
            // These references are cleared only after UpdateAnims has used them, so a number or
            // receiver stays in reach only while its event keeps arriving every frame.
            hero_state.AboutToPickupEntity.DestroyReference();

            hero_state.NearReceiver1.DestroyReference();
            hero_state.NearReceiver2.DestroyReference();
            hero_state.NearReceiver3.DestroyReference();
        }

        /// <summary>
        /// Releases the given carried number. For each receiver slot the hero is near, it
        /// checkpoints, detaches any number already in that slot and references the dropped number
        /// there instead. It then plays a random drop sound, detaches the number from the hero and
        /// clears whichever carry slot held it. Receiver N always uses Inputs[N-1].
        /// </summary>
        public static void DropNumber(NumberNpcState state, HeroState hero_state, Platform platform)
        {
            // The grounded animation branch checks PickingUp before Dropping, so PickingUp must be
            // cleared for the Drop animation to play.
            hero_state.Dropping = true;
            hero_state.PickingUp = false;
            ContraptionNpcState check_receiver_1 = hero_state.NearReceiver1.GetEntityState() as ContraptionNpcState;
            if (check_receiver_1 != null)
            {
                CheckpointSystem.CreateCheckpoint(platform);
                // A number already in the slot loses its update parent, and the slot reference is
                // cleared before the new number is referenced.
                NumberNpcState old_number = check_receiver_1.Inputs[0].GetEntityState() as NumberNpcState;
                if (old_number != null)
                {
                    old_number.UpdateParent.DestroyReference();
                    check_receiver_1.Inputs[0].DestroyReference();
                }
                check_receiver_1.Inputs[0].CreateReference(state.EntityIndex);
            }
            ContraptionNpcState check_receiver_2 = hero_state.NearReceiver2.GetEntityState() as ContraptionNpcState;
            if (check_receiver_2 != null)
            {
                CheckpointSystem.CreateCheckpoint(platform);
                NumberNpcState old_number = check_receiver_2.Inputs[1].GetEntityState() as NumberNpcState;
                if (old_number != null)
                {
                    old_number.UpdateParent.DestroyReference();
                    check_receiver_2.Inputs[1].DestroyReference();
                }
                check_receiver_2.Inputs[1].CreateReference(state.EntityIndex);
            }
            ContraptionNpcState check_receiver_3 = hero_state.NearReceiver3.GetEntityState() as ContraptionNpcState;
            if (check_receiver_3 != null)
            {
                CheckpointSystem.CreateCheckpoint(platform);
                NumberNpcState old_number = check_receiver_3.Inputs[2].GetEntityState() as NumberNpcState;
                if (old_number != null)
                {
                    old_number.UpdateParent.DestroyReference();
                    check_receiver_3.Inputs[2].DestroyReference();
                }
                check_receiver_3.Inputs[2].CreateReference(state.EntityIndex);
            }

            // Next(1, 4) yields 1, 2 or 3, which selects one of three drop sound events.
            int rand = (new System.Random()).Next(1, 4);

            EntityManager.TriggerEntityEvent("DropSound" + rand, -1, hero_state, platform);

            state.UpdateParent.DestroyReference();

            // Entity indices are compared so that only the carry slot holding this number is
            // cleared; a number in neither slot leaves both unchanged.
            if (state.EntityIndex == hero_state.CarryingEntityFirst.GetEntityIndex())
                hero_state.CarryingEntityFirst.DestroyReference();
            else if (state.EntityIndex == hero_state.CarryingEntitySecond.GetEntityIndex())
                hero_state.CarryingEntitySecond.DestroyReference();
        }

        /// <summary>
        /// Beyond animation, this does all per-frame hero control: it reads input or cutscene
        /// control, updates the UI button labels, performs pickup, drop, insert and add actions,
        /// sets walking and jumping velocities, and picks the animation.
        /// </summary>
        public static void UpdateAnims(HeroState hero_state, HeroProperties hero_props, Platform platform, bool on_ground)
        {
            int release_length = Animation.GetAnimationLength(hero_state, "Dash_Release");

            bool cutscene_controlled = CutsceneManager.IsHeroControlled();

            // During cutscenes only left and right come from the cutscene; crouch and jump are
            // forced off.
            bool input_right = cutscene_controlled ? CutsceneManager.HeroRight : Input.Right;
            bool input_left = cutscene_controlled ? CutsceneManager.HeroLeft : Input.Left;
            bool input_crouch = (!cutscene_controlled) && Input.Crouch;
            bool input_jump_press = (!cutscene_controlled) && Input.JumpPressed;
            bool input_jump = (!cutscene_controlled) && Input.Jump;

            // Once the puzzle is solved, the action presses are cleared so no more pickups, drops
            // or additions happen.
            if (Globals.FoundSolution)
            {
                Input.PickupPressed = false;
                Input.OperatorPressed = false;
                Input.DropPressed = false;
            }

            NumberNpcState carry_number_state = hero_state.CarryingEntityFirst.GetEntityState() as NumberNpcState;
            NumberNpcState carry_number_state_2 = hero_state.CarryingEntitySecond.GetEntityState() as NumberNpcState;
            NumberNpcState pickup_number_state = hero_state.AboutToPickupEntity.GetEntityState() as NumberNpcState;

            ContraptionNpcState near_receiver_1 = hero_state.NearReceiver1.GetEntityState() as ContraptionNpcState;
            ContraptionNpcState near_receiver_2 = hero_state.NearReceiver2.GetEntityState() as ContraptionNpcState;
            ContraptionNpcState near_receiver_3 = hero_state.NearReceiver3.GetEntityState() as ContraptionNpcState;

            // The hero counts as at a receiver if any of the three slot references resolved this
            // frame.
            bool show_insertable = (near_receiver_1 != null || near_receiver_2 != null || near_receiver_3 != null);

            // The pickup label shows the number in reach, or 0 if none, and is only refreshed
            // while a carry slot is free.
            if (carry_number_state == null || carry_number_state_2 == null)
                UIManager.SetButtonAction(UIManager.UIControllerButton.Pickup, UIManager.ButtonAction.Pickup, pickup_number_state != null ? pickup_number_state.Props.Number : 0);

            // The drop label uses the second carried number when both are held, otherwise the
            // first. It reads Insert near a receiver and Drop elsewhere, matching what the
            // DropPressed branch below acts on.
            UIManager.ButtonAction drop_action = UIManager.ButtonAction.Drop;
            int drop_number = 0;
            if (carry_number_state != null && carry_number_state_2 != null)
            {
                if (show_insertable)
                {
                    drop_action = UIManager.ButtonAction.Insert;
                    drop_number = carry_number_state_2.Props.Number;
                }
                else
                {
                    drop_action = UIManager.ButtonAction.Drop;
                    drop_number = carry_number_state_2.Props.Number;
                }
            }
            else if (carry_number_state != null)
            {
                if (show_insertable)
                {
                    drop_action = UIManager.ButtonAction.Insert;
                    drop_number = carry_number_state.Props.Number;
                }
                else
                {
                    drop_action = UIManager.ButtonAction.Drop;
                    drop_number = carry_number_state.Props.Number;
                }
            }

            UIManager.SetButtonAction(UIManager.UIControllerButton.Drop, drop_action, drop_number);

            int operator_number = 0;

            if (carry_number_state != null && carry_number_state_2 != null)
            {
                // The label packs both numbers as tens and units, so carrying 3 then 7 shows 37,
                // while the actual addition below spawns 10.
                operator_number = carry_number_state.Props.Number * 10 + carry_number_state_2.Props.Number;
                UIManager.SetButtonAction(UIManager.UIControllerButton.Operator, UIManager.ButtonAction.Add, operator_number);
            }
            else
                UIManager.SetButtonAction(UIManager.UIControllerButton.Operator, UIManager.ButtonAction.Add, 0);

            if (!cutscene_controlled)
            {
                // Only one action runs per frame: pickup takes precedence over drop, and drop over
                // the operator.
                if (Input.PickupPressed)
                {
                    hero_state.PickingUp = true;

                    if (pickup_number_state != null)
                    {
                        int rand = (new System.Random()).Next(1, 4);
                        EntityManager.TriggerEntityEvent("PickupSound" + rand, -1, hero_state, platform);

                        // With one number carried, the new one goes to the second slot at the
                        // Nose2 anchor. With both slots full, the second is dropped first;
                        // DropNumber clears PickingUp, so it is set again.
                        if (carry_number_state != null)
                        {
                            //drop the second and pick it up
                            if (carry_number_state_2 != null)
                            {
                                DropNumber(carry_number_state_2, hero_state, platform);
                                hero_state.PickingUp = true;
                            }
                            pickup_number_state.UpdateParent.CreateReference(hero_state.EntityIndex);
                            hero_state.CarryingEntitySecond.CreateReference(pickup_number_state.EntityIndex);
                            pickup_number_state.AttachedAnchor = "Nose2";
                        }
                        else
                        {
                            // An empty first slot takes the number at the Nose anchor, whether or
                            // not the second slot is filled.
                            pickup_number_state.UpdateParent.CreateReference(hero_state.EntityIndex);
                            hero_state.CarryingEntityFirst.CreateReference(pickup_number_state.EntityIndex);
                            pickup_number_state.AttachedAnchor = "Nose";
                        }
                    }
                    else
                    {
                        // With no number in reach, the press talks to a nearby NPC; the press is
                        // used up so the new dialog starts typing instead of showing whole.
                        object interact = InteractManager.FindInteract(hero_state.XPos, hero_state.YPos);
                        if (interact != null)
                        {
                            InteractManager.InteractWithObject(platform, interact);
                            Input.PickupPressed = false;
                        }
                    }
                }
                else if (Input.DropPressed)
                {
                    // Dropping is set even with empty hands, so the drop animation plays in every
                    // case.
                    hero_state.Dropping = true;
                    if (carry_number_state_2 != null)
                    {
                        DropNumber(carry_number_state_2, hero_state, platform);
                    }
                    else if (carry_number_state != null)
                    {
                        DropNumber(carry_number_state, hero_state, platform);
                    }
                    else
                    {
                        // With empty hands, Drop instead detaches the number from each nearby
                        // receiver slot and clears that slot's reference.
                        if (near_receiver_1 != null)
                        {
                            NumberNpcState old_num = near_receiver_1.Inputs[0].GetEntityState() as NumberNpcState;
                            if (old_num != null)
                            {
                                old_num.UpdateParent.DestroyReference();
                                near_receiver_1.Inputs[0].DestroyReference();
                            }
                        }
                        if (near_receiver_2 != null)
                        {
                            NumberNpcState old_num = near_receiver_2.Inputs[1].GetEntityState() as NumberNpcState;
                            if (old_num != null)
                            {
                                old_num.UpdateParent.DestroyReference();
                                near_receiver_2.Inputs[1].DestroyReference();
                            }
                        }
                        if (near_receiver_3 != null)
                        {
                            NumberNpcState old_num = near_receiver_3.Inputs[2].GetEntityState() as NumberNpcState;
                            if (old_num != null)
                            {
                                old_num.UpdateParent.DestroyReference();
                                near_receiver_3.Inputs[2].DestroyReference();
                            }
                        }
                    }
                }
                else if (Input.OperatorPressed)
                {
                    // Adding needs both slots full. It checkpoints, plays the sound, reads the
                    // first number's position and layer and the sum, destroys both carried
                    // numbers, and spawns the sum there. Carrying 3 and 7 spawns 10.
                    if (carry_number_state != null && carry_number_state_2 != null)
                    {
                        CheckpointSystem.CreateCheckpoint(platform);
                        EntityManager.TriggerEntityEvent("AddSound", -1, hero_state, platform);

                        int pos_x = carry_number_state.XPos;
                        int pos_y = carry_number_state.YPos;
                        int layer_order = carry_number_state.LayerOrder;
                        int number = carry_number_state.Props.Number + carry_number_state_2.Props.Number;

                        EntityManager.DestroyEntity(platform, carry_number_state.EntityIndex);
                        EntityManager.DestroyEntity(platform, carry_number_state_2.EntityIndex);

                        NumberUtil.SpawnNumber(number, pos_x, pos_y, layer_order, platform);
                    }
                }
            }

            // On the ground, velocity jumps straight to MoveSpeed in the held direction, or to
            // zero with no input.
            if (on_ground)
            {
                hero_state.AirborneFrames = 0;

                if (input_right)
                {
                    hero_state.XVelocity = hero_props.MoveSpeed;
                    hero_state.FlipX = false;
                }
                else if (input_left)
                {
                    hero_state.XVelocity = -hero_props.MoveSpeed;
                    hero_state.FlipX = true;
                }
                else
                {
                    hero_state.XVelocity = 0;
                }

                // Rising stays true until jump is released in the air, which keeps the short-jump
                // gravity in Update switched off.
                if (input_jump_press)
                {
                    hero_state.YVelocity = -hero_props.JumpSpeed;
                    hero_state.Rising = true;
                    hero_state.HasGraceJump = false;
                }

                // Pickup and drop animations clear their flag once FrameAdvance returns true. They
                // take priority over running, the win howl and idle.
                if (hero_state.PickingUp)
                {
                    if (Animation.FrameAdvance(hero_state, "PickUp", true, false))
                    {
                        hero_state.PickingUp = false;
                    }
                }
                else if (hero_state.Dropping)
                {
                    if (Animation.FrameAdvance(hero_state, "Drop", true, false))
                    {
                        hero_state.Dropping = false;
                    }
                }
                else if (Math.Abs(hero_state.XVelocity) > 0)
                {
                    Animation.FrameAdvance(hero_state, "Run", true, true);
                }
                else if (Globals.FoundSolution) //hack to do a "win condition" animation
                {
                    Animation.FrameAdvance(hero_state, "Howl", false, false);
                    // Howled makes the Howl event fire only once, while the animation keeps
                    // advancing every grounded idle frame.
                    if (!hero_state.Howled)
                    {
                        EntityManager.TriggerEntityEvent("Howl", -1, hero_state, platform);
                        hero_state.Howled = true;
                    }
                }
                else
                {
                    Animation.FrameAdvance(hero_state, "Stand_Idle", true, true);
                }
            }
            else
            {
                // In the air, the pickup animation is cancelled and AirborneFrames counts frames
                // since leaving the ground.
                hero_state.AirborneFrames += 1;

                hero_state.PickingUp = false;

                if (hero_state.Rising)
                {
                    if (!input_jump)
                    {
                        hero_state.Rising = false;
                    }
                }

                // The counter is incremented first, so a pending grace jump fires within airborne
                // frames 1 to 9. A jump from the ground clears the flag.
                if (hero_state.AirborneFrames < 10 && hero_state.HasGraceJump)
                {
                    hero_state.HasGraceJump = false;

                    hero_state.YVelocity = -hero_props.JumpSpeed;
                    hero_state.Rising = true;
                }

                // Input nudges velocity by AirControl per frame. Without input it decays toward
                // zero by AirControlNoInput, and Math.Min stops it crossing zero: velocity 5 with
                // decay 2 goes 5, 3, 1, 0.
                if (input_right)
                {
                    hero_state.XVelocity += hero_props.AirControl;
                }
                else if (input_left)
                {
                    hero_state.XVelocity -= hero_props.AirControl;
                }
                else
                {
                    if (hero_state.XVelocity > 0)
                    {
                        hero_state.XVelocity -= Math.Min(hero_props.AirControlNoInput, hero_state.XVelocity);
                    }
                    else
                    {
                        hero_state.XVelocity += Math.Min(hero_props.AirControlNoInput, -hero_state.XVelocity);
                    }
                }

                // Air speed is clamped to plus or minus MoveSpeed.
                if (hero_state.XVelocity > hero_props.MoveSpeed)
                {
                    hero_state.XVelocity = hero_props.MoveSpeed;
                }

                if (hero_state.XVelocity < -hero_props.MoveSpeed)
                {
                    hero_state.XVelocity = -hero_props.MoveSpeed;
                }

                // Positive YVelocity is downward, since a jump sets a negative value.
                if (hero_state.YVelocity > 0)
                {
                    Animation.FrameAdvance(hero_state, "Fall", true, true);
                }
                else
                {
                    Animation.FrameAdvance(hero_state, "Jump", false, true);
                }
            }

            //update direction if something went wrong
            if (input_right)
            {
                hero_state.FlipX = false;
            }
            else if (input_left)
            {
                hero_state.FlipX = true;
            }
        }

        /// <summary>
        /// Moves the position directly, bypassing MoveUpdater. Holding jump slows it from 3 to 1
        /// unit per frame, and Up or Crouch moves vertically.
        /// </summary>
        public static void DebugMove(HeroState hero_state, HeroProperties hero_props)
        {
            Animation.FrameAdvance(hero_state, "Stand_Idle", true, true);

            int move_speed = Input.Jump == true ? 1 : 3;

            if (Input.Right)
            {
                hero_state.FlipX = false;
                hero_state.XPos += move_speed;
            }
            else if (Input.Left)
            {
                hero_state.FlipX = true;
                hero_state.XPos -= move_speed;
            }
            if (Input.Up)
            {
                hero_state.YPos -= move_speed;
            }
            else if (Input.Crouch)
            {
                hero_state.YPos += move_speed;
            }
        }

        /// <summary>
        /// Collects what is in reach for the next UpdateAnims. A CanBePickedUp source becomes
        /// AboutToPickupEntity unless it is the number in the first carry slot, and each
        /// CanReceiveNumber event fills the matching NearReceiver reference.
        /// </summary>
        public static void EventHandler(int event_type, int receiver_type,
            int event_source, EntityState state, EntityProperties props, Platform platform)
        {
            HeroState hero_state = state as HeroState;

            if (event_type == GlobalEvents.CanBePickedUp)
            {
                NumberNpcState carry_number_state = hero_state.CarryingEntityFirst.GetEntityState() as NumberNpcState;
                if (carry_number_state != null)
                {
                    if (carry_number_state.EntityIndex == event_source)
                        return;
                }

                hero_state.AboutToPickupEntity.CreateReference(event_source);
            }
            if (event_type == GlobalEvents.CanReceiveNumber1)
            {
                hero_state.NearReceiver1.CreateReference(event_source);
            }
            if (event_type == GlobalEvents.CanReceiveNumber2)
            {
                hero_state.NearReceiver2.CreateReference(event_source);
            }
            if (event_type == GlobalEvents.CanReceiveNumber3)
            {
                hero_state.NearReceiver3.CreateReference(event_source);
            }
        }

        public static void Draw(EntityState state, EntityProperties props, Platform platform)
        {
            HeroState hero_state = state as HeroState;

            platform.SetShader(Shader.DefaultAlpha);
            EntityManager.DefaultDrawEntity(state, platform);
        }


    }
}
