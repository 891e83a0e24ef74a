/*
 * Moves the camera from two inputs: the Horizontal and Vertical axes each frame, and a single
 * pointer drag reported through DragBegin, Drag and DragEnd. Drag positions are converted to world
 * space with GameCamera, and the camera is shifted against the pointer's motion.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InputManager : ModernBehaviour {

    [SerializeField]
    [Tooltip("Camera.main if null")]
    private Camera GameCamera;

    public bool IsDragging
    {
        get;
        private set;
    }

    /// <summary>
    /// Only the pointer that started the drag moves the camera; others are ignored until DragEnd.
    /// </summary>
    private int DragPointer;
    private Vector3 LastDragPosition;

    private CameraScroll CameraScroll;

    private void Awake()
    {
        if( GameCamera == null )
        {
            GameCamera = Camera.main;
        }
        CameraScroll = Singleton<GameManager>.Instance.CameraScroll;
    }

    private void Update()
    {
        float horizontalAxis = Input.GetAxis( "Horizontal" );
        float verticalAxis = Input.GetAxis( "Vertical" );
        if( horizontalAxis != 0 || verticalAxis != 0 )
        {
            // Scaling by ScrollSpeed and frame time makes the speed per second. For example, a
            // full axis with ScrollSpeed 10 at 0.02 s moves 0.2 units.
            CameraScroll.ScrollCamera( new Vector2( horizontalAxis, verticalAxis ) * ( CameraScroll.ScrollSpeed * Time.deltaTime ) );
        }
    }

    public void DragBegin( PointerEventData data )
    {
        if( !IsDragging )
        {
            IsDragging = true;
            DragPointer = data.pointerId;
            LastDragPosition = GetDragPosition( data.position );
        }
    }

    public void Drag( PointerEventData data )
    {
        if( IsDragging && DragPointer == data.pointerId )
        {
            Vector3 dragPosition = GetDragPosition( data.position );
            Vector3 dragDelta = dragPosition - LastDragPosition;
            // Moving by the negative delta makes the map follow the pointer rather than move away
            // from it.
            CameraScroll.ScrollCamera( -dragDelta );

            LastDragPosition = dragPosition;
        }
    }

    public void DragEnd( PointerEventData data )
    {
        // Ends the drag whichever pointer was released.
        IsDragging = false;
    }

    private Vector3 GetDragPosition( Vector3 screenPoint )
    {
        return GameCamera.ScreenToWorldPoint( screenPoint );
    }
}
