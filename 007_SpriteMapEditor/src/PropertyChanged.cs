/*
 * Callback signature with a single object argument and no result.
 */
namespace SpriteMapEditor
{
    public delegate void PropertyChanged(object obj);
}
