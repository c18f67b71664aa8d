/// <summary>
/// Takes no arguments; handlers only learn that nothing is selected.
/// </summary>
public delegate void FileNotSelectedDelegate();

//-----------------------------------------------------------------------------
//  FileNotSelectedDelegate()
//    Used by the file selector as the delegate to handle when no file is currently
//    selected.
//-----------------------------------------------------------------------------
