/*
 * Editable settings of an entity type; its converters let a property grid expand the object and
 * edit the updater and sprite strings.
 */
using System.ComponentModel;

namespace SpriteEngine
{
	[TypeConverterAttribute(typeof(ExpandableObjectConverter))] 
    public class EntityProperties
    {
        public string Name { get; set; }
        [TypeConverter(typeof(UpdaterTypeConverter))]
        public string Updater { get; set; }
        [TypeConverter(typeof(SpriteTypeConverter))]
        public string Sprite { get; set; }
        public EntityEvents[] Events { get; set; }
    }
}
