/*
 * Callback signature taking one object and returning nothing.
 */
namespace SpriteMapEditor
{
    public delegate void RefreshSelectCB(object obj);
}
