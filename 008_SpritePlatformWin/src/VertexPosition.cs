using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace SpritePlatformWin
{
    /// <summary>This is a minimal vertex class with only a position</summary>
    struct VertexPosition : IVertexType
    {
        /// <summary>The position of this vertex</summary>
        public Vector3 Position;

        /// <summary>
        /// Built once in the static constructor and shared by every vertex, so the layout is one
        /// Vector3 position at byte offset zero, twelve bytes per vertex.
        /// </summary>
        public static readonly VertexDeclaration VertexDeclaration;

        /// <summary>
        /// Explicit implementation lets XNA draw calls read the layout through IVertexType.
        /// </summary>
        VertexDeclaration IVertexType.VertexDeclaration
        {
          get { return VertexDeclaration; }
        }

        static VertexPosition()
        {
          VertexDeclaration = new VertexDeclaration
            (
              new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0)
            );
        }

    }
}
