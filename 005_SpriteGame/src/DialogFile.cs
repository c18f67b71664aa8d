/*
 * Holds an ordered list of dialog file elements, created empty so callers can append to it.
 */
using System.Collections.Generic;
using LitJson;
using SpriteEngine;

namespace SpriteGame
{
	public class DialogFile
	{
		public List<DialogFileElement> Elements = new List<DialogFileElement>();
	}
}
