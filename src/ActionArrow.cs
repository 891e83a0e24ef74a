/*
 * Shows an arrow at the screen edge pointing toward a targeted unit while that unit is off screen
 * or near the edge. StartTargeting and StopTargeting set the one shared target, and Awake clears
 * it so the arrow starts hidden. Each frame, Update turns the unit's world position into canvas
 * pixels. It hides the arrow when the unit is well inside the view. Otherwise it rotates the arrow
 * toward the unit and places it on a padded rectangle around the screen centre.
 */
using UnityEngine;
using UnityEngine.UI;

public class ActionArrow : GuiBehaviour
{
    [SerializeField]
    [Tooltip("How far from the edge of the screen should be the unit for arrow to appear (in pixels)")]
    private int AppearThreshhold;
    [SerializeField]
    private RectTransform Canvas;
    [SerializeField]
    private Camera Camera;

    private Unit TargetedUnit;
    [SerializeField]
    private float Padding = 10;

    private void Awake()
    {
        if (Camera == null)
        {
            Camera = Camera.main;
        }

        StopTargeting();
    }

    public void StartTargeting(Unit unit)
    {
        TargetedUnit = unit;
    }
    public void StopTargeting()
    {
        TargetedUnit = null;
        Image.enabled = false;
    }

    void Update()
    {
        if (TargetedUnit != null)
        {
            UpdateTargetPosition();
        }
        else
        {
            Image.enabled = false;
        }
    }

    void UpdateTargetPosition()
    {
        // Viewport coordinates run from 0 to 1, so scaling by the canvas size gives canvas pixels.
        // For example, viewport (1.2, 0.5) on an 800x600 canvas gives (960, 300).
        Vector3 screenPosition = Camera.WorldToViewportPoint(TargetedUnit.transform.position);
        Vector2 screenSize = Canvas.sizeDelta;
        Vector2 value = Vector2.Scale(screenSize, screenPosition);

        if (IsOutside(value))
        {
            Image.enabled = true;

            Vector2 sizeHalf = screenSize / 2;
            // Moves the origin to the canvas centre: (960, 300) - (400, 300) = (560, 0).
            Vector2 screenCenterPosition = value - sizeHalf;
            float angle = GetAngle(screenCenterPosition);

            RectTransform.localRotation = Quaternion.Euler(0, 0, angle);
            RectTransform.anchoredPosition = sizeHalf + GetArrowPosition(angle, screenCenterPosition, sizeHalf);
        }
        else
        {
            Image.enabled = false;
        }
    }

    float GetAngle(Vector3 direction)
    {
        Vector3 axis = new Vector3(1, 0, 0);
        // The cross product's z equals -direction.y, so the sign of the returned angle follows
        // direction.y. (0, 1) gives 90 and (0, -1) gives -90.
        float correctionSign = -Mathf.Sign(Vector3.Cross(direction, axis).z);
        return correctionSign * Vector3.Angle(direction, axis);
    }

    Vector2 GetArrowPosition(float angle, Vector2 vec, Vector2 sizeHalf)
    {
        float tan = Mathf.Tan(Mathf.Deg2Rad * angle);

        // Tries the top or bottom padded edge first. If that x falls beyond half the width, it
        // uses the left or right edge instead. For (560, 0) with half size (400, 300) and padding
        // 10, tan is 0, so x is infinite and the side edge wins: x = 390, y = 0.
        float y = (sizeHalf.y - Padding) * Mathf.Sign(vec.y);
        float x = y / tan;

        if (Mathf.Abs(x) > sizeHalf.x)
        {
            x = (sizeHalf.x - Padding) * Mathf.Sign(vec.x);
            y = x * tan;
        }

        return new Vector2(x, y);
    }

    bool IsOutside(Vector2 pos)
    {
        Vector2 screenSize = Canvas.sizeDelta;
        float thr = AppearThreshhold;

        // A unit within AppearThreshhold pixels of any edge also counts as outside. With a
        // threshold of 20, x = 790 on an 800-wide canvas is outside.
        return pos.x < thr || pos.x > screenSize.x - thr || pos.y < thr || pos.y > screenSize.y - thr;
    }
}
