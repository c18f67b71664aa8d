/// <summary>
/// Callback signatures shared by the editor's controls, plus the tools a frame editor can switch
/// between.
/// </summary>
public delegate void AnimChangedDelegate();
public delegate void ChangeFrameDelegate(long frame_hash);
public delegate void FrameDataChangedDelegate();
public delegate void FrameSelectDelegate(int frame);
public delegate void MouseMoveDelegate();
public delegate void TextureSelectedDelegate(int texture_index);

public enum FrameEditorTool
{
	RectangleTool,
	PencilTool,
	SelectTool,
	EdgeTool,
}
