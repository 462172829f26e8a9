/*
 * Toggles the pause panel's GameObject, playing a sound each way. Open first snaps an
 * OrientableButton among its children to the given orientation, portrait by default, and IsOpen
 * reports activeSelf.
 */
using UnityEngine;

public class PausePanel : MonoBehaviour
{
    public void Close()
    {
        SoundManager.GetInstance().Play("Closing Sound");
        gameObject.SetActive(false);
    }

    public void Open(Orientation orientation = Orientation.PORTRAIT)
    {
        SoundManager.GetInstance().Play("Back Button");
        SetOrientation(orientation);
        gameObject.SetActive(true);
    }

    public bool IsOpen()
    {
        return gameObject.activeSelf;
    }

    private void SetOrientation(Orientation orientation)
    {
        GetComponentInChildren<OrientableButton>().SetOrientation(orientation, false);
    }
}
