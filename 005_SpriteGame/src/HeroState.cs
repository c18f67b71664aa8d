/*
 * Per-hero state on top of movement state: jump timing and grace flags, pickup and drop animation
 * flags, up to two carried number entities, the number currently in pickup reach, and the receiver
 * slots currently near.
 */
using LitJson;
using SpriteEngine;
using Sprite;

namespace SpriteGame
{
    public class HeroState : MoveState
    {
        public int AirborneFrames { get; set; }
        public bool HasGraceJump { get; set; }
        public bool Rising { get; set; }
        public bool PickingUp { get; set; }
        public bool Dropping { get; set; }
        public bool Howled { get; set; }

        public EntityReference AboutToPickupEntity;
        public EntityReference CarryingEntityFirst;
        public EntityReference CarryingEntitySecond;
        public EntityReference NearReceiver1;
        public EntityReference NearReceiver2;
        public EntityReference NearReceiver3;
    }
}
