/*
 * One registered updater: its short type name and hash for lookup, delegates bound from its static
 * methods (null where absent), and its properties and overrides types.
 */
using System;

namespace SpriteEngine
{
    public struct EntityUpdaterInfo
    {
        public string UpdaterName;
        public int UpdaterNameHash;

        public EntityUpdater Updater;
        public EntityStateInitializer Initializer;
        public EntityOverridesInitializer OverridesInitializer;
        public EntityDrawer Drawer;
        public EntityEventHandler EventHandler;
        public EntityDestroyer Destroyer;

        public Type PropertiesType;
        public Type OverridesType;
    }
}
