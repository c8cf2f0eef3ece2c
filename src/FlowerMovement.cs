/*
 * Gives each flower image its own copy of the material and passes the serialized speed and
 * direction to the shader once at start.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlowerMovement : MonoBehaviour
{
    [SerializeField]
    private RawImage image;
    [SerializeField]
    private Material mat;
    [SerializeField]
    private Vector2 directionVector = new Vector2(1, 1);
    [SerializeField]
    private float speed = 1.0f;

    private void Start()
    {
        mat = Instantiate(mat);
        image.material = mat;
        mat.SetFloat("_Speed", speed);
        mat.SetVector("_Direction", directionVector);
    }
}
