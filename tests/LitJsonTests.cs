/*
 * Checks how LitJson maps the sprite types. A SpriteData with a move box, an anchor and per-frame
 * metadata is written pretty printed and read back. ReadValue fills an existing overrides object
 * in place, and an object with a trailing comma makes parsing throw. The round trip is judged by
 * comparing the compact JSON of the original with that of the copy read back, so any field lost or
 * changed on the way shows up as a difference in the text.
 */
using LitJson;
using Sprite;
using Xunit;

public class LitJsonTests
{
    [Fact]
    public void SpriteDataWithFrameMetaDataRoundTrips()
    {
        // As the sprite editor saves (pretty printed) and the engine loads a sprite.
        SpriteData data = new SpriteData();
        data.MoveBox = new SpriteFrameDataBox { StartX = -3, StartY = 1, EndX = 7, EndY = 9 };
        // The quotes in the name test that strings are escaped on write and unescaped again on
        // read.
        data.Anchors.Add(new SpriteAnchor { Name = "Hand \"L\"", DefaultX = 4, DefaultY = -2 });
        // A negative 64-bit key tests that the long dictionary key of FrameMetaData reads back to
        // the same value, looked up below.
        SpriteFrameMetaData meta = new SpriteFrameMetaData { FrameHash = -8070450532247928832L, FrameFlags = 5 };
        SpriteFrameDataBoxList boxes = new SpriteFrameDataBoxList { Type = SpriteFrameDataType.Damage1 };
        boxes.Boxes.Add(new SpriteFrameDataBox { StartX = 1, StartY = 2, EndX = 3, EndY = 4 });
        meta.BoxLists.Add(boxes);
        meta.AnchorList.Add(new SpriteFrameDataAnchor { AnchorIndex = 0, X = 5, Y = 6 });
        data.FrameMetaData.Add(meta.FrameHash, meta);

        JsonWriter writer = new JsonWriter();
        writer.PrettyPrint = true;
        JsonMapper.ToJson(data, writer);
        SpriteData read = JsonMapper.ToObject<SpriteData>(writer.ToString());

        // The enum is written as its number, and pretty printing puts spaces around the colon,
        // which this exact text relies on.
        Assert.Contains("\"Type\" : 3", writer.ToString());
        SpriteFrameMetaData read_meta = read.FrameMetaData[-8070450532247928832L];
        Assert.Equal(SpriteFrameDataType.Damage1, read_meta.BoxLists[0].Type);
        Assert.Equal(4, read_meta.BoxLists[0].Boxes[0].EndY);
        Assert.Equal("Hand \"L\"", read.Anchors[0].Name);
        Assert.Equal(JsonMapper.ToJson(data), JsonMapper.ToJson(read));
    }

    [Fact]
    public void ReadValueIntoExistingOverridesKeepsFieldsTheJsonLeavesOut()
    {
        // As EntityManager.CreateEntity applies a map entity's overrides over the updater's defaults.
        SpriteEngine.EntityOverrides over = new SpriteEngine.EntityOverrides { X = 10, Y = 20, FlipX = true };
        JsonReader reader = new JsonReader("{\"Y\":35,\"Unknown\":[1,{\"a\":null}]}");
        // Passing the instance as the last argument makes the mapper fill that object and return
        // it. The unknown member, with its nested array and object, is skipped, and X and FlipX
        // keep their values.
        object result = JsonMapper.ReadValue(over.GetType(), reader, false, over);

        Assert.Same(over, result);
        Assert.Equal(10, over.X);
        Assert.Equal(35, over.Y);
        Assert.True(over.FlipX);
    }

    [Fact]
    public void MalformedJsonThrows()
    {
        // The object ends with a comma before its closing brace and the outer object is never
        // closed.
        Assert.ThrowsAny<System.Exception>(() => JsonMapper.ToObject<SpriteData>("{\"MoveBox\":{\"StartX\":1,}"));
    }
}
