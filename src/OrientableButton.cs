/*
 * Stores a portrait or landscape orientation and rotates the button to match: landscape is -90
 * degrees about z and portrait is 0. SetOrientation applies a given value and
 * OrientationButtonCallback toggles it. Rotate either tweens over 0.2 s or snaps, and subclasses
 * may override it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class OrientableButton : MonoBehaviour
{
    protected Orientation orientation;
    
    public void SetOrientation(Orientation orientation, bool performAnimation)
    {
        this.orientation = orientation;
        Rotate(performAnimation);
    }

    public void OrientationButtonCallback()
    {
        orientation = orientation == Orientation.LANDSCAPE ? Orientation.PORTRAIT : Orientation.LANDSCAPE;
        Rotate(true);
    }

    protected virtual void Rotate(bool performAnimation)
    {
        float rotationAmount = orientation == Orientation.LANDSCAPE ? -90f : 0f;

        if (performAnimation)
        {
            this.transform.DORotate(new Vector3(0f, 0f, rotationAmount), .2f);
        }
        else
        {
            transform.localRotation = Quaternion.Euler(new Vector3(0, 0, rotationAmount));
        }
    }
}
