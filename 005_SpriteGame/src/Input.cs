/*
 * Static input flags read by the hero updater; each control has a held flag and a Pressed flag.
 * HeroUpdater clears PickupPressed, DropPressed and OperatorPressed itself once a solution is
 * found, and clears PickupPressed when a dialog starts, consuming the press.
 */
namespace SpriteGame
{
    public static class Input
    {
        public static bool Jump;
        public static bool JumpPressed;
        public static bool Pickup;
        public static bool PickupPressed;
        public static bool Drop;
        public static bool DropPressed;
        public static bool Operator;
        public static bool OperatorPressed;
        public static bool Reset;
        public static bool ResetPressed;
        public static bool Left;
        public static bool LeftPressed;
        public static bool Right;
        public static bool RightPressed;
        public static bool Crouch;
        public static bool CrouchPressed;
        public static bool Up;
        public static bool UpPressed;
    }
}
