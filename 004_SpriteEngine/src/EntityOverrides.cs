/*
 * Holds per-entity X, Y and horizontal flip values, which property editors show as expandable
 * because of the type converter.
 */
namespace SpriteEngine
{
    [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class EntityOverrides
    {
        public int X { get; set; }
        public int Y { get; set; }
        public bool FlipX { get; set; }
    }
}
