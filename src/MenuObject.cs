using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;

public class MenuObject : OrientableButton, IPointerDownHandler
{
    private const float LABEL_HEIGHT = 100;
    private const float MAX_MENU_OBJECT_SCALE = 2f;

    /// <summary>
    /// Builds a list cell with a transparent background image that serves as the hint highlight, a
    /// rotated item image and a localized label under it.
    /// </summary>
    public static GameObject Create(string name, string localizableText, Sprite objSprite, float cellSizeX, float cellSizeY, float rotation, bool isSuperChallenge)
    {
        GameObject menuObject = new GameObject("menuObject", new Type[] {typeof(MenuObject), typeof(Image)});
        menuObject.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);

        GameObject img = new GameObject(name, new Type[] {typeof(RectTransform), typeof(Image)});
        Image imageComponent = img.GetComponent<Image>();
        imageComponent.sprite = objSprite;
        img.transform.SetParent(menuObject.transform);

        // Set the sizedelta to slightly smaller than cell size (for LabelFitters)
        img.GetComponent<RectTransform>().sizeDelta = new Vector2(cellSizeX, cellSizeY - LABEL_HEIGHT);

        // Set the proper native size before setting the scale
        imageComponent.SetNativeSize();

        imageComponent.preserveAspect = true;

        float scale = 1f;
        // Fit the maximum number I can that fits the rect transform
        if (imageComponent.sprite.rect.height / imageComponent.sprite.rect.width > 1)
        {
            // Fits the longer side to the cell width; for tall sprites it is the height. A 200 px
            // tall sprite in a 300 px cell gives 1.5.
            scale = cellSizeX / imageComponent.GetComponent<RectTransform>().rect.height;
        }
        else
        {
            scale = cellSizeX / imageComponent.GetComponent<RectTransform>().rect.width;
        }

        // Adjust by the hypotenuse
        scale *= 1/Mathf.Sqrt(2);

        // max scale for the image is 2
        scale = Mathf.Clamp(scale, scale, MAX_MENU_OBJECT_SCALE);

        img.transform.localScale = new Vector3(scale, scale);
        // Moves the image up by half the label height to make room for the label below it.
        img.transform.localPosition = new Vector3(0f, LABEL_HEIGHT / 2, 0f);

        // Apply rotation if needed
        menuObject.transform.GetChild(0).localRotation = Quaternion.Euler(new Vector3(0, 0, rotation));

        GameObject label = new GameObject(name + "_desc", new Type[] {typeof(Text)});
        label.transform.SetParent(menuObject.transform);
        label.transform.localScale = Vector3.one;

        // Keep localPosition as is and set the size to be the same as container cell size
        label.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(cellSizeX, LABEL_HEIGHT);

        Text labelText = label.GetComponent<Text>();

		labelText.text = HiddenPicturesLocalizationManager.GetInstance ().GetLocalizedWord (localizableText);
        labelText.alignment = TextAnchor.MiddleCenter;
        labelText.font = Resources.Load<Font>("Fonts/Kelson Sans Regular");
        labelText.resizeTextMinSize = 40;
        labelText.resizeTextMaxSize = 58;
        labelText.resizeTextForBestFit = true;
        // Puts the label 120 units below the centre of the cell, under the image.
        label.transform.localPosition += new Vector3(0 ,-(LABEL_HEIGHT + 20), 0);

        return menuObject;
    }

     public void OnPointerDown(PointerEventData eventData)
     {
         // Message the entire hierarchy to let them know that this is the one that was touched
         this.transform.parent.parent.SendMessage("SetSelectedIndexObject", this.transform.GetSiblingIndex());
     }

     protected override void Rotate(bool performAnimation)
     {
        // Turns the other way from the base class's -90°, keeping the items upright inside a list
        // that is rotated.
        float rotationAmount = orientation == Orientation.LANDSCAPE ? 90f : 0f;
        transform.localRotation = Quaternion.Euler(new Vector3(0, 0, rotationAmount));
     }
}
