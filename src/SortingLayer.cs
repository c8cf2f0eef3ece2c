/*
 * Applies a serialized sorting layer name and order to every Renderer on the GameObject, both at
 * runtime and in the editor.
 */
using UnityEngine;

/// <summary>
/// 2D画像のソーティングレイヤ
/// </summary>
[RequireComponent(typeof(Renderer))]
[ExecuteInEditMode]
public class SortingLayer : MonoBehaviour
{
    [SerializeField, SortingLayerAttribute]
    private string layerName = "Default";

    [SerializeField]
    private int orderInLayer;

    private Renderer _renderer;

    public string LayerName
    {
        get
        {
            return layerName;
        }
        set
        {
            layerName = value;
            // Every Renderer component on this object gets the value, not just the first one.
            foreach (var r in GetComponents<Renderer>())
            {
                r.sortingLayerName = layerName;
            }
        }
    }

    public int OrderInLayer
    {
        get
        {
            return orderInLayer;
        }

        set
        {
            orderInLayer = value;
            foreach (var r in GetComponents<Renderer>())
            {
                r.sortingOrder = orderInLayer;
            }
        }
    }

    /// <summary>
    /// Pushes the serialized values through the setters at load; ExecuteInEditMode also runs this
    /// in the editor, and OnValidate reapplies them whenever the inspector values change.
    /// </summary>
    private void Awake()
    {
        LayerName = layerName;
        OrderInLayer = orderInLayer;
    }

    private void OnValidate()
    {
        LayerName = layerName;
        OrderInLayer = orderInLayer;
    }
}

/// <summary>
/// Empty marker attribute placed on layerName.
/// </summary>
internal class SortingLayerAttribute : PropertyAttribute { }
