/*
 * On click, calls Spawn on the configured GameObject with ParentObject; nothing happens if no
 * object is set.
 */
using UnityEngine;

public class ButtonObjectEnabler : ModernBehaviour
{
	[SerializeField] GameObject GameObject;
	[SerializeField] Transform ParentObject;

	public void ButtonClicked()
	{
		if (GameObject != null)
			GameObject.Spawn(ParentObject);
	}
}
