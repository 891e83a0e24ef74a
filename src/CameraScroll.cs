/*
 * Moves a camera rig over the loaded map and keeps it inside the map bounds. Update pushes it
 * while the cursor is within MouseEdgeDelta pixels of a screen edge, and ScrollCamera applies a
 * relative move. Both end in SetCameraPosition, which clamps the position against the map size and
 * the camera's half extents, then raises OnCameraMoved. A map load resets the position, and a
 * screen size change re-clamps the last position without raising the event.
 */
using UnityEngine;
using System;

public class CameraScroll : ModernBehaviour
{
    ///////////////////////////////////////////////////////////////////////////
    //                                Variables
    ///////////////////////////////////////////////////////////////////////////
    [SerializeField]
    private int MouseEdgeDelta;
    [SerializeField]
    private Transform ObjectToMove;
    [SerializeField]
    private Camera Camera;
    [SerializeField]
    private CameraScaler CameraScaler;
    /// <summary>
    /// Half extents of the orthographic view in world units: x = aspect * orthographicSize, y =
    /// orthographicSize.
    /// </summary>
    private Vector2 CamSize2;
    private Vector3 LastPosition;

    private MapManager Map;
    private InputManager InputManager;

    public Action OnCameraMoved = () => { };

    public float ScrollSpeed = 10.0f;

    [SerializeField]
    [Tooltip("If camera scroll direction should be inverted")]
    bool InvertScroll = true;
    [SerializeField]
    bool AllowCornerScroll = true;

    /// <summary>
    /// Starts at -1, which no camera aspect equals, so the first clamp always computes CamSize2;
    /// after that CamSize2 is rebuilt only when the aspect changes.
    /// </summary>
    private float ScreenAspect = -1;

    ///////////////////////////////////////////////////////////////////////////
    //                                Public functions
    ///////////////////////////////////////////////////////////////////////////
    void Awake()
    {
        if (Camera == null)
        {
            Camera = Camera.main;
        }
        if (ObjectToMove == null)
        {
            ObjectToMove = transform;
        }
        Map = GameManager.Instance.MapManager;
        InputManager = GameManager.Instance.InputManager;

        Cursor.lockState = CursorLockMode.Confined;
    }

    void OnEnable()
    {
        GameManager.Instance.MapLoader.OnMapLoaded += MapLoaded;
        if (CameraScaler != null)
        {
            CameraScaler.OnScreenSizeChanged += ScreenSizeChanged;
        }
    }

    void OnDisable()
    {
        GameManager.Instance.MapLoader.OnMapLoaded -= MapLoaded;
        if (CameraScaler != null)
        {
            CameraScaler.OnScreenSizeChanged -= ScreenSizeChanged;
        }
    }

    void Reset()
    {
        if (Camera == null)
        {
            Camera = Camera.main;
        }
        if (ObjectToMove == null)
        {
            ObjectToMove = transform;
        }
    }

    ///////////////////////////////////////////////////////////////////////////
    //                                Update
    ///////////////////////////////////////////////////////////////////////////
    void Update()
    {
        if (!InputManager.IsDragging && AllowCornerScroll)
        {
            Vector3 pos = Input.mousePosition;
            Vector3 scroll = Vector3.zero;

            // X
            if (pos.x < MouseEdgeDelta)
            {
                // Input.mousePosition counts pixels from the bottom-left corner. The left or
                // bottom edge gives a positive value and the right or top edge a negative one, and
                // only one side per axis applies.
                scroll.x = ScrollSpeed;
            }
            else if (pos.x > Screen.width - MouseEdgeDelta)
            {
                scroll.x = -ScrollSpeed;
            }

            // Y
            if (pos.y < MouseEdgeDelta)
            {
                scroll.y = ScrollSpeed;
            }
            else if (pos.y > Screen.height - MouseEdgeDelta)
            {
                scroll.y = -ScrollSpeed;
            }

            if (scroll != Vector3.zero)
            {
                // The InvertScroll sign here and the one applied again in ScrollCamera multiply to
                // +1, so the position moves by the raw scroll value: cursor at the left edge,
                // ScrollSpeed 10 and deltaTime 0.02 raise x by 0.2.
                ScrollCamera(scroll * (InvertScroll ? -1 : 1) * Time.deltaTime);
            }
        }
    }
    public void ScrollCamera(Vector3 amount)
    {
        Vector3 newPos = transform.position + (InvertScroll ? -1 : 1) * amount;
        SetCameraPosition(newPos);
    }

    public void SetCameraPosition(Vector3 pos, bool throwEvent = true)
    {
        // Nothing happens until both a map manager and a loaded map exist, so LastPosition and the
        // event stay untouched before a map loads.
        if (Map != null && GameManager.Instance.Map != null)
        {
            int width = Map.Width;
            int height = Map.Height;

            if (Camera.aspect != ScreenAspect)
            {
                ScreenAspect = Camera.aspect;
                float camSize = Camera.orthographicSize;
                float camSizeWidth = Camera.aspect * camSize;
                CamSize2 = new Vector2(camSizeWidth, camSize);
            }

            float newX = 0;
            float newY = 0;

            // If map is smaller than screen - centering
            if (width < CamSize2.x * 2)
            {
                // A map narrower than the view is centred: width 10 gives x = -5 with InvertScroll
                // and x = 5 without it.
                newX = width / 2f * (InvertScroll ? -1 : 1);
            }
            else
            {
                // Positions lie in the negative range: width 40 and half-width 8 clamp x to [-32,
                // -8], so the Vector3.zero sent by MapLoaded becomes -8.
                newX = Mathf.Clamp(pos.x, CamSize2.x - width, -CamSize2.x);
            }

            if (height < CamSize2.y * 2)
            {
                newY = height / 2f * (InvertScroll ? -1 : 1);
            }
            else
            {
                newY = Mathf.Clamp(pos.y, CamSize2.y - height, -CamSize2.y);
            }

            // ScreenSizeChanged re-clamps this stored value after a resize.
            LastPosition = new Vector3(newX, newY, pos.z);
            ObjectToMove.position = LastPosition;
            if (throwEvent)
            {
                OnCameraMoved();
            }
        }
    }

    private void MapLoaded()
    {
        SetCameraPosition(Vector3.zero);
    }

    private void ScreenSizeChanged()
    {
        // Passes false so a resize re-clamps the camera without raising OnCameraMoved.
        SetCameraPosition(LastPosition, false);
    }
}
