using SpriteEngine;

namespace SpriteGame
{
    /// <summary>
    /// Type converter to allow listing available dialogue files.
    /// </summary>
    public class DialogTypeConverter : FileListTypeConverter
    {

        //specify the assets folder name and file extension to search for
        public DialogTypeConverter()
            : base("GameplaySpecialAssets",".dialogue")
        {
        }
    }
}
