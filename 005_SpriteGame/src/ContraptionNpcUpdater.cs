/*
 * Shared contraption and NPC types, plus the player-interaction path. FindInteract scans all
 * entities for an IdleNpcState that has dialog near a point, but only while no dialog is showing.
 * InteractWithObject hands that NPC's dialog to DialogManager, either as one inline line or as an
 * asset path. DialogAsset parses the loaded JSON text into a DialogFile, which DialogManager later
 * expands into lines.
 */
using System;

namespace SpriteGame
{
    public class ContraptionNpcProperties : SpriteEngine.EntityProperties
    {

    }


    public static class InteractManager
    {
        public static object FindInteract(Int32 x, Int32 y)
        {
            int count = SpriteEngine.EntityManager.Entities.Count;
            for (int j = 0; j < count; j++)
            {
                SpriteEngine.EntityState e = SpriteEngine.EntityManager.Entities[j];

                IdleNpcState idle = e as IdleNpcState;
                if (idle != null)
                {
                    if (DialogManager.HasDialog() == false)
                    {
                        // Nearness is a box, not a circle: a point 59 across and 49 down matches,
                        // but one 60 across does not. The first match in entity list order wins.
                        if ((Math.Abs(x - idle.XPos) < 60) && (Math.Abs(y - idle.YPos) < 50) && (idle.Dialog != null))
                        {
                            return idle;
                        }
                    }

                }


            }
            return null;


        }
        public static void InteractWithObject(SpriteEngine.Platform platform, object o)
        {
            IdleNpcState idle = o as IdleNpcState;
            if (idle != null)
            {
                // A '~' marks inline dialog as "text~portrait~name"; without one the string is
                // taken as a dialog asset path.
                if (idle.Dialog.Length > 0)
                {
                    int index = idle.Dialog.IndexOf('~');
                    if (index != -1)
                    {
                        string[] lines = idle.Dialog.Split('~');
                        DialogManager.Clear();
                        // Split order is text, portrait, name, as IdleNpcUpdater packs it.
                        DialogManager.AddDialog(platform, lines[2], lines[1], lines[0]);
                    }
                    else
                    {
                        DialogManager.Clear();
                        DialogManager.AddFile(platform, idle.Dialog);
                    }

                }
            }
        }

    }

    public class PortraitTypeConverter : SpriteEngine.FileListTypeConverter
    {
        public PortraitTypeConverter()
            : base(@"UI\Portraits", ".png")
        {
        }

    }


    public class ContraptionNpcOverrides : SpriteEngine.EntityOverrides
    {

    }


    public class ContraptionNpcState : SpriteEngine.EntityState
    {

        /// <summary>
        /// Inputs and AnchorNames are parallel arrays sized by each contraption's Initialize.
        /// SquareRootNpcUpdater, for example, makes one slot with the anchor name "Input".
        /// </summary>
        public SpriteEngine.EntityReference[] Inputs;
        public string[] AnchorNames;


    }


    public class DialogAsset : SpriteEngine.GameplayTextAsset
    {
        private DialogFile m_dialog_file;

        public DialogFile DialogFile { get { return m_dialog_file; } }

        public override bool ProcessTextData(String text_data)
        {
            try
            {
                m_dialog_file = LitJson.JsonMapper.ToObject<DialogFile>(text_data);
            }
            catch (Exception)
            {
                // A parse failure is reported as false rather than thrown, and the previously held
                // DialogFile is kept.
                return false;
            }
            return true;
        }

    }
}
