using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// MUST be placed on parent for the grid
/// </summary>

[RequireComponent(typeof(GridLayoutGroup))]
[ExecuteInEditMode]
public class GridFit : MonoBehaviour
{

    public RectTransform gridSizeReference;
    GridLayoutGroup grid;

    public int columns = 4;
    public int rows = 2;
    public Vector2 minimumCell = new Vector2(200, 200);
    public Vector2 minimumSpacing = new Vector2(22, 22);

    public bool keepAspect = false;

    float _cellwidth;
    float aspect = 1;

    private void Start()
    {
        grid = GetComponent<GridLayoutGroup>();
        aspect = minimumCell.y / minimumCell.x;
    }

    private void Update()
    {
        float horizontalpadding = grid.spacing.x;
        float gridwidth = gridSizeReference.rect.width;
        float gridheight = gridSizeReference.rect.height;

        // Width left over after fitting whole cells. Example: width 900, spacing 22, cell 200
        // gives 922 % 222 = 34.
        float remainder = (gridwidth + horizontalpadding) % (minimumCell.x + horizontalpadding);
        // Number of whole cells that fit; zero when the reference is narrower than one cell, in
        // which case the minimum cell width is used.
        float add = Mathf.Floor((gridwidth + horizontalpadding) / (minimumCell.x + horizontalpadding));
        // Shares the leftover among the cells: 200 + 34/4 = 208.5 in the example above.
        float increase = add > 0 ? minimumCell.x + remainder / add : minimumCell.x;

        float cellheight = minimumCell.y;
        if(keepAspect)
        {
            // aspect is read once in Start, so changing minimumCell later does not update it.
            cellheight = increase * aspect;
        }

        // Truncated to whole pixels, so the row can fall short of the width by up to one pixel per
        // cell.
        grid.cellSize = new Vector2((int)increase, (int)cellheight);
        grid.spacing = minimumSpacing;

        _cellwidth = increase;
    }

    public float GetCellWidth()
    {
        return _cellwidth;
    }

}
