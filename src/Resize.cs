/*
 * Lets the user drag a dialog block's handle to resize it. Resizing turns the mouse position into
 * a local point, applies width and height only above fixed minimums, and saves the resulting size
 * into the block's blocksave. ToResize sets a size directly without saving it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Resize : MonoBehaviour
{
    public DialogBlock dialogBlock;
    public RectTransform rectTransform;
    public void Resizing(BaseEventData data)
    {
        Vector2 corners;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(),Input.mousePosition, DialogManager.instance.camera_main, out corners);
        // Local y increases upward, so it is negated to make dragging downward give a positive
        // height.
        corners.y = corners.y * -1;
        // Width changes only beyond this minimum. The linked rectTransform then gets the same
        // width with a fixed height of 16.1.
        if (corners.x > 256 + 31.94287f)
        {


            GetComponent<RectTransform>().sizeDelta = new Vector2(corners.x, GetComponent<RectTransform>().sizeDelta.y);
            rectTransform.sizeDelta = new Vector2(corners.x, 16.1f);
        }
        if (corners.y > 97.1)
            GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x, corners.y);



        // Saved from the RectTransform after the checks, so blocksave holds the size actually
        // shown.
        dialogBlock.blocksave.width = GetComponent<RectTransform>().sizeDelta.x;

        dialogBlock.blocksave.height = GetComponent<RectTransform>().sizeDelta.y;
    }
    public void ToResize(float width,float height)
    {
        ToResize(new Vector2(width, height));
    }
    public void ToResize(Vector2 resize)
    {
        var r = GetComponent<RectTransform>();
        r.sizeDelta = resize;
    }
}
