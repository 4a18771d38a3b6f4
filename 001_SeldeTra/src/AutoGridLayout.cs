/*
 * Sizes grid cells so a fixed number of columns, or of rows, fills the rect. The other count
 * follows from the child count, and each cell gets an even share of what is left after padding and
 * spacing.
 */
using UnityEngine;
using UnityEngine.UI;

 [ExecuteInEditMode]
[AddComponentMenu("Layout/Auto Grid Layout Group", 152)]
public class AutoGridLayout : GridLayoutGroup {
    [SerializeField]
    bool m_IsColumn = false;
    [SerializeField]
    int m_Column = 1;
    [SerializeField]
    int m_Row = 1;


    public override void CalculateLayoutInputHorizontal() {
        base.CalculateLayoutInputHorizontal();

        float colNum = -1;
        float rowNum = -1;

        if (m_IsColumn) {
            colNum = m_Column;
            if (colNum <= 0)
                colNum = 1;
            // colNum is a float, so this division is not truncated: 7 children over 3 columns
            // gives 2.33, which rounds up to 3 rows.
            rowNum = Mathf.CeilToInt((float)(transform.childCount / colNum));
        }
        else {
            rowNum = m_Row;
            if (rowNum <= 0)
                rowNum = 1;
            colNum = Mathf.CeilToInt((float)(transform.childCount / rowNum));
        }
        var height = rectTransform.rect.height - (((rowNum - 1) * spacing.y) + (padding.top + padding.bottom));
        var width = rectTransform.rect.width - (((colNum - 1) * spacing.x) + (padding.right + padding.left));
        var cellX = width / colNum;
        var cellY = height / rowNum;
        var cellSize = new Vector2(cellX, cellY);
    
        this.cellSize = cellSize;
    }
}
