/*
 * One dialog file entry: a data type tag plus its string payload.
 */
using System;

namespace SpriteGame
{
    public struct DialogFileElement
    {
        public DialogDataType Type;
        public string Data;
    }
}
