/*
 * On destroy, releases the camera's target texture and detaches it from the camera.
 */
using UnityEngine;

#pragma warning disable 0219

[RequireComponent(typeof(Camera))]
public class RemoveRenderTexture : MonoBehaviour
{
    private void OnDestroy()
    {
        Camera cam = GetComponent<Camera>();
        if (cam != null && cam.targetTexture != null)
        {
            cam.targetTexture.Release();
            cam.targetTexture = null;
        }
    }
}
#pragma warning restore 0219
