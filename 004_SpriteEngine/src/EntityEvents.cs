/*
 * Describes one entity event by type, name, response and anchor; ToString joins type, name and
 * response with dots after an Event prefix.
 */
namespace SpriteEngine
{
    public struct EntityEvents
    {
        public EntityEventType Type { get; set; }
        public string EventName { get; set; }
        public string Response { get; set; }
        public string Anchor { get; set; }

        public override string ToString()
        {
            return ("Event." + Type.ToString() + "." + EventName + "." + Response);
        }
    }
}
