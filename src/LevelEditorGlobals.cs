/*
 * Holds two shared static level strings, both starting as empty strings.
 */
using UnityEngine;

public static class LevelEditorGlobals 
{
	public static string previewStringLevel = string.Empty;
	public static string editorStringLevel = string.Empty;
	
}
