/*
 * Sets the orthographic size so the view always spans 1920 pixels of width at 100 pixels per unit,
 * recomputing only when the screen's height-to-width ratio changes; a 1920×1080 screen gives 1920
 * × 0.5625 / 2 / 100 = 5.4.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BattleCameraScaller : MonoBehaviour
{
    private Camera cam;

    float aspect;

    float width = 1920f;
    float pixelPerUnit = 100f;
    
    void Update()
    {
        if(aspect != (float)Screen.height / (float)Screen.width)
        {
            aspect = (float)Screen.height / (float)Screen.width;
            cam = GetComponent<Camera>();
            cam.orthographicSize = width * aspect / 2 / pixelPerUnit;
        }
    }
}
