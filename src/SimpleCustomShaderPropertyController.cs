/*
 * Every frame writes materialColor to _Color and values to the float named by propertyName, on
 * this renderer's own material instance, so field edits show on the next frame.
 */
using UnityEngine;

public class SimpleCustomShaderPropertyController : MonoBehaviour
{
	public Color materialColor;

	[SerializeField]
	private string propertyName;

	public float values;

	Renderer ren;

	private void Awake ()
	{
		ren = GetComponent<Renderer> ();
		ren.material.SetColor ("_Color", materialColor);
		SetProperty ();
	}

	private void Update ()
	{
		SetProperty ();
	}

	private void SetProperty ()
	{
		ren.material.SetFloat (propertyName, values);
		ren.material.SetColor ("_Color", materialColor);
	}
}
