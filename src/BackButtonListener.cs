/*
 * Each frame, invokes OnEscapePressed once when the Escape key goes down, if anything is
 * subscribed.
 */
using System;
using UnityEngine;

public class BackButtonListener : Singleton<BackButtonListener>
{
	public Action OnEscapePressed;

	void	Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) == true
		&& OnEscapePressed != null)
			OnEscapePressed();
	}
}
