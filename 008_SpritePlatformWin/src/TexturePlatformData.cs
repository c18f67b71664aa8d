using System;
using Microsoft.Xna.Framework.Graphics;

namespace SpritePlatformWin
{
  /// <summary>
  /// This class defines the platform-dependent data 
  /// that will be used when loading the texture.
  /// </summary>
  public class TexturePlatformData
  {
    /// <summary>
    /// Holds one value per pixel, so a full texture needs Width times Height entries, for example 4
    /// by 2 gives 8.
    /// </summary>
    public uint[] PixelData = null;
    public Int32 Width;    // one row of pixels, in pixels
    public Int32 Height;   // number of rows
  }
}
