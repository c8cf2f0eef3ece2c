/*
 * Holds one titled group of buttons. SetSize sets the grid's cell width and column count and keeps
 * the cell height. Setup writes the title and passes the shared toggle group and button area to
 * the caller, which adds the buttons.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

public class SortComponent : MonoBehaviour {
    [SerializeField]
    private ToggleGroup toggleGroup = null;

    [SerializeField]
    private RectTransform buttonArea = null;

    [SerializeField]
    private Text titleLabel = null;
    
    [SerializeField]
    private GridLayoutGroup grid = null;

    public void SetSize(float buttonSize, int column) {
        this.grid.cellSize = new Vector2(buttonSize, this.grid.cellSize.y);
        this.grid.constraintCount = column;
    }

    public void Setup(string title, Action<ToggleGroup, RectTransform> setup) {
        this.titleLabel.text = title;
        if(setup != null) {
            setup(this.toggleGroup, this.buttonArea);
        }
    }
}
