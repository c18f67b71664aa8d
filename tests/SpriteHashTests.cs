using Sprite;
using Xunit;

public class SpriteHashTests
{
    [Fact]
    public void FileNameHashIsFnv1LowBits()
    {
        // FNV-1 64-bit offset basis truncated to 32 bits.
        Assert.Equal(unchecked((int)14695981039346656037UL), SpriteHash.FileNameHash(""));
        // FNV-1 of "a": (basis * prime) ^ 'a', low 32 bits.
        ulong h = unchecked(14695981039346656037UL * 1099511628211UL) ^ 'a';
        Assert.Equal(unchecked((int)h), SpriteHash.FileNameHash("a"));
        Assert.NotEqual(SpriteHash.FileNameHash("Images\\a.png"), SpriteHash.FileNameHash("Images/a.png"));
    }
}
