/*
 * UI Graphic that clears its mesh, so it draws nothing but still takes part in UI raycasts.
 */
using UnityEngine;
using UnityEngine.UI;

public class EmptyGraphic : Graphic 
{
     protected override void OnPopulateMesh(VertexHelper vh) 
     {
         vh.Clear();
     }
}
