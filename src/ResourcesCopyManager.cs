/*
 * Holds a source folder and exclusion regex lists. The component destroys itself at Awake, so
 * these settings do not stay in the running scene.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResourcesCopyManager : ModernBehaviour
{
	public string ResourcesSourceFolder;
	public List<string> ExcludeFolderRegexps;
	public List<string> ExcludeFileRegexps;

	void	Awake()
	{
		Destroy(this);
	}
}
