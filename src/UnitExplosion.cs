/*
 * Returns the explosion object to its pool as soon as its SpriteAnimator reports that the
 * animation has ended.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteAnimator))]
public class UnitExplosion : ModernBehaviour
{
  [SerializeField]
  private SpriteAnimator SpriteAnimator;

  void OnEnable()
  {
    SpriteAnimator.OnAnimationEnd += AnimationEnded;
  }
  void OnDisable()
  {
    SpriteAnimator.OnAnimationEnd -= AnimationEnded;
  }

  private void AnimationEnded()
  {
    gameObject.Recycle();
  }

}
