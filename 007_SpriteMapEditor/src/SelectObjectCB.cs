/*
 * Delegate type that receives one object argument.
 */
namespace SpriteMapEditor
{
    public delegate void SelectObjectCB(object obj);
}
