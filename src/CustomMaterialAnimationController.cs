/*
 * Copies the two public float fields into the shader properties named by floatproperty1name and
 * floatproperty2name on every frame, through Renderer.material, which gives this renderer its own
 * material instance.
 */
using UnityEngine;

public class CustomMaterialAnimationController : MonoBehaviour
{
    private Renderer ren;

    [SerializeField]
    private string floatproperty1name;
    public float floatProperty1;

    [SerializeField]
    private string floatproperty2name;
    public float floatProperty2;

    // Use this for initialization
    void Awake()
    {
        ren = GetComponent<Renderer>();

    }

    // Update is called once per frame
    void Update()
    {
        FloatSetter();
    }

    private void FloatSetter()
    {
        ren.material.SetFloat(floatproperty1name, floatProperty1);
        ren.material.SetFloat(floatproperty2name, floatProperty2);
    }
}
