/*
 * Holds per-instance editor settings for idle NPCs and the runtime state they feed. PortraitFile
 * and DialogueFile use type converters for selection in the editor. IdleNpcState.Dialog is the
 * string that InteractManager checks and splits on interaction.
 */
using System;
using System.ComponentModel;

namespace SpriteGame
{
    public class IdleNpcOverrides : SpriteEngine.EntityOverrides
    {
        /// <summary>
        /// Inline dialog text; IdleNpcUpdater packs it as "text~portrait~name" for InteractManager.
        /// </summary>
        public string Dialog { get; set; }

        [TypeConverterAttribute(typeof(PortraitTypeConverter))]
        public string PortraitFile { get; set; }

        
        [TypeConverterAttribute(typeof(DialogTypeConverter))]
        public string DialogueFile { get; set; }

        public string NpcName { get; set; }

    }

    public class IdleNpcState : MoveState
    {
        public string Anim;
        public Boolean EnableMovement;

        public string Dialog { get; set; }



    }



}
