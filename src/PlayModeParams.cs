/*
 * Asset holding the play mode, Production by default. Path is "ScriptableObjects/PlayMode" for
 * Resources.Load, and FullPathWithExt is "Resources/ScriptableObjects/PlayMode.asset".
 */
using UnityEngine;

public class PlayModeParams : ScriptableObject
{
	public PlayMode Mode = PlayMode.Production;

	public static readonly string Folder = "ScriptableObjects";

	public static readonly string Path = Folder + "/PlayMode";
	public static readonly string FullPath = "Resources/" + Path;
	public static readonly string FullPathWithExt = FullPath + ".asset";
}
