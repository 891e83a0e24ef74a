/*
 * Bobs the object's local Y between its starting height and DeltaY above it, moving Speed units
 * per second and reversing direction whenever the clamped position reaches either bound.
 */
using UnityEngine;

public class Exclamation : ModernBehaviour
{
  private float InitialY, MaxY;

  [SerializeField] private float DeltaY = 0.1f;
  [SerializeField] private float Speed = 0.1f;

  private bool Up = true;

  private void Awake()
  {
    InitialY = transform.localPosition.y;
    MaxY = InitialY + DeltaY;
  }

  private void Update()
  {
    float newY = Mathf.Clamp(transform.localPosition.y + Speed * Time.deltaTime * (Up ? 1 : -1), InitialY, MaxY);
    transform.SetLocalPositionY(newY);

    if (newY <= InitialY)
    {
      Up = true;
    }
    else if (newY >= MaxY)
    {
      Up = false;
    }
  }
}
