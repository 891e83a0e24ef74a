/*
 * Supplies the current play mode from a PlayModeParams asset. If none is assigned, it loads one
 * from Resources or creates a default instance, whose mode is Production. The Mode getter loads on
 * demand, so other components can read it in their own Awake before this Awake runs.
 */
using UnityEngine;

public class PlayModeManager : Singleton<PlayModeManager> 
{
	[SerializeField] PlayModeParams PlayModeParams;

	public PlayMode Mode
	{
		get
		{
			if (PlayModeParams == null)
				Init();

			return PlayModeParams.Mode;
		}
	}

	void Awake()
	{
		if (PlayModeParams == null)
			Init();

		Log.Write(Mode.ToString(), collectStatistics: true);
	}


	void Init()
	{
		Debug.LogWarning("PlayModeParams not set, loading it");
		// PlayModeParams.Path here resolves to the static member of the type, not the field with
		// the same name, so it works while the field is null.
		PlayModeParams = Resources.Load<PlayModeParams>(PlayModeParams.Path);
		if (PlayModeParams == null)
		{
			Debug.LogError("PlayModeParams is null, couldn't find it at " + PlayModeParams.Path);
			PlayModeParams = ScriptableObject.CreateInstance<PlayModeParams>();
		}
	}
}
