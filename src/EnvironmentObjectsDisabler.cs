/*
 * At Awake, reads the play mode and keeps the object group that matches it, removing or
 * deactivating the other group according to Mode. Production keeps ProductionActive and Sandbox
 * keeps SandboxActive. Any other mode is logged and changes nothing. Null arrays and null entries
 * are skipped.
 */
using UnityEngine;

public class EnvironmentObjectsDisabler : ModernBehaviour
{
	[SerializeField] GameObject[] SandboxActive;
	[SerializeField] GameObject[] ProductionActive;

	[SerializeField] DisableMode Mode;

	void Awake()
	{
		SetEnvironment(Singleton<PlayModeManager>.Instance.Mode);
	}

	public	void			SetEnvironment(PlayMode environment)
	{
		switch(environment)
		{
			case PlayMode.Production:
				SetObjects(SandboxActive, false);
				SetObjects(ProductionActive, true);
				break;

			case PlayMode.Sandbox:
				SetObjects(SandboxActive, true);
				SetObjects(ProductionActive, false);
				break;

			default:
			Log.Error("Unsupported environment: " + environment, collectStatistics: true);
				break;

		}
	}

	void	SetObjects(GameObject[] objects, bool active)
	{
		if (objects != null)
		{
			foreach(var obj in objects)
			{
				if (obj != null)
					SetObject(obj, active);
			}
		}
	}

	void	SetObject(GameObject obj, bool active)
	{
		switch(Mode)
		{
			// The Destroy modes act only on objects meant to be inactive; objects meant to be kept
			// are left in their current state and are not reactivated.
			case DisableMode.Destroy:
				if (active == false)
					Destroy(obj);
				break;
			// DestroyImmediate removes the object at once, while Destroy waits until the end of
			// the current frame.
			case DisableMode.DestroyImmediate:
				if (active == false)
					DestroyImmediate(obj);
				break;
			// Only this mode reactivates the kept group, so objects that are inactive in the scene
			// become active here.
			case DisableMode.Disable:
				obj.SetActive(active);
				break;
			default:
			Log.Error("Unsupported environment change mode: " + Mode, collectStatistics: true);
				break;
		}
	}

}
