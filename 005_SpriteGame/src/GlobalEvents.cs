/*
 * Event identifiers built from string hash codes and used as event types when entities register
 * sources and receivers. They are fixed at type initialization, so they only stay comparable
 * within one running process.
 */
using Sprite;

namespace SpriteGame
{
    public static class GlobalEvents
    {
        public static int CanBePickedUp = "CanBePickedUp".GetHashCode();
        public static int CanReceiveNumber1 = "CanReceiveNumber1".GetHashCode();
        public static int CanReceiveNumber2 = "CanReceiveNumber2".GetHashCode();
        public static int CanReceiveNumber3 = "CanReceiveNumber3".GetHashCode();
        public static int CanBeSuckedIn = "CanBeSuckedIn".GetHashCode();
        public static int CanBeNegated = "CanBeNegated".GetHashCode();
        public static int Pickup = "Pickup".GetHashCode();
    }
}
