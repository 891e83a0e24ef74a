using UnityEngine;

public class CameraShake : MonoBehaviour {
	public float shakeAmount = 0.05f;
	public float shakePeriodTime = 0.21f;
	public float dropOffTime = 0.8f;

	public void Shake() {
		// easeShake moves the object up and down around its local Y for one period.
		var shakeTween = LeanTween.moveLocalY(gameObject, shakeAmount, shakePeriodTime).setEase(LeanTweenType.easeShake);
		// Shrinks the shake amplitude to zero over dropOffTime by retargeting the running shake
		// tween each frame; a single-axis tween reads its target from x.
		LeanTween.value(gameObject, shakeAmount, 0f, dropOffTime).setOnUpdate((val) => shakeTween.setTo(new Vector3(val, 0))).setEase(LeanTweenType.easeOutQuad);
	}
}
