using System;
using UnityEngine;

/// <summary>
/// Keeps the same map width in view whatever the screen's aspect.
/// </summary>
public class CameraScaler : ModernBehaviour
{
    [SerializeField]
    [Tooltip("Camera.main if null")]
    private Camera Camera;
    [SerializeField]
    [Tooltip("World units visible across the screen")]
    private float VisibleWidth = 16f;

    public Action OnScreenSizeChanged = () => { };

    private int ScreenWidth, ScreenHeight;

    private void Awake()
    {
        if (Camera == null)
        {
            Camera = Camera.main;
        }
        FitCamera();
    }

    private void Update()
    {
        if (Screen.width != ScreenWidth || Screen.height != ScreenHeight)
        {
            FitCamera();
            OnScreenSizeChanged();
        }
    }

    private void FitCamera()
    {
        ScreenWidth = Screen.width;
        ScreenHeight = Screen.height;
        Camera.orthographicSize = VisibleWidth * ScreenHeight / (2f * ScreenWidth);
    }
}
