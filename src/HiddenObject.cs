/*
 * Defines a hidden object's data and builds the invisible, clickable UI element for it. Create
 * makes the object and Start sizes its collider to the rect. OnTouchBegan tests a touch against
 * the view area, the hint background and the physics collider, then raises the static OnClicked
 * event with the object's sibling index.
 */
using UnityEngine;
using UnityEngine.UI;

public struct HiddenObjectDefinition
{
    public Vector2 position;
    public string text;
    public float rotation;

    public string TrimSpaces()
    {
        return text.Replace(" ", "_");
    }

    /// <summary>
    /// Returns the text before the first '#', so Red Ball#2 gives Red Ball; text without a '#'
    /// comes back whole.
    /// </summary>
    public string GetLabel()
    {
        return text.Split('#')[0];
    }
}

public class HiddenObject : TouchableObject
{
    public delegate void ClickAction(int index);
    public static event ClickAction OnClicked;
    private BoxCollider2D boxCollider;
    private RectTransform contentFitterRect;

    #region class methods

    public static GameObject Create(string name, Sprite objSprite, float positionX, float positionY, Vector2 sizeDelta, Transform parent)
    {
        GameObject hiddenObject = new GameObject(name, typeof(RectTransform), typeof(Image), typeof(HiddenObject), typeof(BoxCollider2D));

        Image img = hiddenObject.GetComponent<Image>();
        img.sprite = objSprite;
        img.SetNativeSize();
        // A clear color hides the sprite while the Image keeps its place; IgniteObjects later sets
        // it to white.
        img.color = Color.clear;

        RectTransform rectTransform = hiddenObject.GetComponent<RectTransform>();
        rectTransform.anchorMin = Vector2.zero;
        rectTransform.anchorMax = Vector2.zero;
        hiddenObject.transform.SetParent(parent);
        hiddenObject.transform.localScale = Vector3.one;
        // Replaces the size that SetNativeSize has just set.
        rectTransform.sizeDelta = sizeDelta;
        // With bottom-left anchors and the default centred pivot, adding half the size with y
        // negated makes (positionX, positionY) the top-left corner: size (100, 60) at (10, 200)
        // gives anchoredPosition (60, 170).
        Vector2 halfSizeDelta = rectTransform.sizeDelta / 2;
        halfSizeDelta.y *= -1;

        rectTransform.anchoredPosition = new Vector2(positionX, positionY);
        rectTransform.anchoredPosition += halfSizeDelta;

        return hiddenObject;
    }

    void Start()
    {
        boxCollider = GetComponent<BoxCollider2D>();

        if (boxCollider != null)
        {
            boxCollider.size = GetComponent<RectTransform>().sizeDelta;
        }

        GameObject contentFitterObject = GameObject.Find("ContentFitter");
        if (contentFitterObject != null)
        {
            contentFitterRect = contentFitterObject.GetComponent<RectTransform>();
        }
    }
    #endregion class methods

    #region Override methods
    protected override bool OnTouchBegan(Vector3 touchPosition)
    {
        // Touches outside the ContentFitter area, or on the hint background, are ignored; a
        // HintBackground object must exist for this check.
        if ((contentFitterRect != null && !RectTransformUtility.RectangleContainsScreenPoint(contentFitterRect, touchPosition, Camera.main)) ||
            RectTransformUtility.RectangleContainsScreenPoint(GameObject.Find("HintBackground").GetComponent<RectTransform>(), touchPosition, Camera.main))
        {
            return false;
        }


        Vector3 worldPoint = Camera.main.ScreenToWorldPoint(touchPosition);

        bool hit = false;

        foreach (Collider2D col in Physics2D.OverlapPointAll(new Vector2(worldPoint.x, worldPoint.y)))
        {
            if (col == boxCollider)
            {
                hit = true;
                break;
            }
        }

        if (hit)
        {
            if (OnClicked != null)
            {
                // Listeners get the sibling index, so reordering the children under the parent
                // changes which index a click reports.
                int siblingIndex = transform.GetSiblingIndex();
                OnClicked(siblingIndex);
            }
            return true;
        }

        return false;
    }

    protected override void OnTouchMoved(Vector3 touchPosition)
    {
    }

    protected override void OnTouchEnded(Vector3 touchPosition)
    {
    }
    #endregion Override methods
}
