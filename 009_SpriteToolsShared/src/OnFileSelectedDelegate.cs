using System;

/// <summary>
/// Handlers receive the newly selected file as a string argument.
/// </summary>
public delegate void FileSelectedDelegate(String file);

//-----------------------------------------------------------------------------
//  FileSelectedDelegate()
//    Used by the file selector as a delegate to handle when a new file is selected.
//-----------------------------------------------------------------------------
