/*
 * Lets a string property offer the name of every registered updater as a standard value, as in a
 * property grid dropdown. Names are read from EntityManager.EntityUpdaters on each request.
 * Exclusivity is not overridden, so other strings are still allowed.
 */
using System.ComponentModel;

namespace SpriteEngine
{
    public class UpdaterTypeConverter : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            string[] name_array = new string[EntityManager.EntityUpdaters.Count];
            for (int i = 0; i < EntityManager.EntityUpdaters.Count; ++i)
            {
                name_array[i] = EntityManager.EntityUpdaters[i].UpdaterName;
            }

            return new TypeConverter.StandardValuesCollection(name_array);
        }
    }
}
