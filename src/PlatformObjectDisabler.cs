/*
 * At Awake, checks whether the current runtime platform is in DisableOnPlatforms. If it is, every
 * listed object is destroyed or deactivated according to Mode; otherwise nothing changes. Unlike
 * the environment variant, this never activates anything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlatformObjectDisabler : ModernBehaviour
{
	[SerializeField] List<GameObject> Objects;
	
	[SerializeField] List<RuntimePlatform> DisableOnPlatforms;
	
	[SerializeField] DisableMode Mode;

	void Awake()
	{
		SetPlatform(Application.platform);
	}

	void	SetPlatform(RuntimePlatform platform)
	{
		var disable = DisableOnPlatforms.Contains(platform);
		if (disable == true)
			DisableObjects();
	}

	void	DisableObjects()
	{
		if (Objects != null)
		{
			foreach(var obj in Objects)
			{
				if (obj != null)
					DisableObject(obj);
			}
		}
	}


	void	DisableObject(GameObject obj)
	{

		switch(Mode)
		{
			case DisableMode.Destroy:
					// Destroy waits until the end of the frame, while DestroyImmediate below
					// removes the object at once.
					Destroy(obj);
				break;
			case DisableMode.DestroyImmediate:
					DestroyImmediate(obj);
				break;
			case DisableMode.Disable:
				obj.SetActive(false);
				break;
			default:
			Log.Error("Unsupported platform change mode: " + Mode, collectStatistics: true);
				break;
		}
	}	
}
