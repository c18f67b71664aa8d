/*
 * One entry of Platform.GetAllResolutions: screen size, multiplier, overlap, render resolution and
 * viewport rectangle.
 */
namespace SpriteEngine
{
    public struct ResolutionInfo
    {
        public int Width;
        public int Height;
        public int Multiplyer;
        public double Overlap;
        public int ResWidth;
        public int ResHeight;
        public int VpX;
        public int VpY;
        public int VpWidth;
        public int VpHeight;
    }
}
