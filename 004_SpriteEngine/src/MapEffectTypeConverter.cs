/*
 * Offers the class names of the registered map effect types as the choices for a string property,
 * so property editors can list them. Exclusivity isn't overridden, so other text is still
 * accepted.
 */
using System.ComponentModel;

namespace SpriteEngine
{
    public class MapEffectTypeConverter : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            string[] names = new string[MapEffects.MapEffectTypes.Count];

            for (int i = 0; i < MapEffects.MapEffectTypes.Count; i++)
            {
                // Only the short class name is used, without its namespace.
                names[i] = MapEffects.MapEffectTypes[i].ClassType.Name;
            }

            return new StandardValuesCollection(names);
        }
    }
}
