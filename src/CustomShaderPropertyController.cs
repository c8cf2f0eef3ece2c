/*
 * Drives a renderer's own material from inspector values: Start applies _Color and the main
 * texture tiling, then each frame writes the float values to the named properties, the main
 * texture offset and _Color again.
 */
using UnityEngine;

public class CustomShaderPropertyController : MonoBehaviour
{
    public Color materialColor;

    [SerializeField]
    private string[] propertyName;

    public float[] values;

    [SerializeField]
    private Vector2 Offset;

    [SerializeField]
    private float UVTilling_x = 1.0f;
    [SerializeField]
    private float UVTilling_y = 1.0f;

    private Renderer ren;
    // Use this for initialization
    void Start()
    {
        ren = GetComponent<Renderer>();
        ren.material.SetColor("_Color", materialColor);

        ren.material.mainTextureScale = new Vector2(UVTilling_x, UVTilling_y);
    }

    // Update is called once per frame
    void Update()
    {
        if (values.Length >= 1)
        {
            ShaderFloatChanger();
        }

        // Offset is applied every frame, so changing it at runtime moves the texture.
        OffsetAnimator(Offset.x, Offset.y);

        ren.material.SetColor("_Color", materialColor);
    }

    private void ShaderFloatChanger()
    {
        // Names and values are paired by index, so propertyName[i] receives values[i].
        for (int i = 0; i < propertyName.Length; i++)
        {
            ren.material.SetFloat(propertyName[i], values[i]);
        }
    }

    private void OffsetAnimator(float ofx, float ofy)
    {
        ren.material.mainTextureOffset = new Vector2(ofx, ofy);
    }
}
