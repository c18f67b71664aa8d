using System;

/// <summary>
/// Flags applied to sprite frames
/// </summary>
[Flags]
public enum SpriteFrameFlags : byte
{
    /// <summary>
    /// Mirrored Horizontally
    /// </summary>
    MirrorHorz = 1,

    /// <summary>
    /// Mirrored Vertically
    /// </summary>
    MirrorVert = 2,

    /// <summary>
    /// Allowed to Rotate (Based on Axis)
    /// </summary>
    AllowRotate = 4,

    /// <summary>
    /// Animated Tile?
    /// </summary>
    Animated = 8
}
