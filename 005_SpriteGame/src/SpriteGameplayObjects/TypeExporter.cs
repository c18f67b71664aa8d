/*
 * Finds, by reflection over the assembly that calls each method, every type deriving directly or
 * indirectly from EntityUpdater or from EntityProperties, and returns them in a new list each
 * call.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using SpriteEngine;

namespace SpriteGameplayObjects
{
    public static class TypeExporter
    {
        public static List<Type> GetUpdaterTypes()
        {
            List<Type> updater_types = new List<Type>();
            // GetCallingAssembly reports the caller's assembly, so the result depends on where the
            // call is made from.
            Type[] types = Assembly.GetCallingAssembly().GetTypes();
            foreach ( Type type in types )
            {
                // IsSubclassOf excludes the base class itself, so EntityUpdater is never in the
                // result.
                if ( type.IsSubclassOf( typeof( EntityUpdater ) ) )
                {
                    updater_types.Add( type );
                }
            }
            return updater_types;
        }

        public static List<Type> GetPropertyTypes()
        {
            List<Type> property_types = new List<Type>();
            Type[] types = Assembly.GetCallingAssembly().GetTypes();
            foreach ( Type type in types )
            {
                if ( type.IsSubclassOf( typeof( EntityProperties ) ) )
                {
                    property_types.Add( type );
                }
            }
            return property_types;
        }
    }
}
