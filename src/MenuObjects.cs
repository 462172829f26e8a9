/*
 * Manages the menu of hidden objects to find. It listens for HiddenObject.OnClicked, records each
 * found index and picks which unfound entry a hint should target. On each new find it plays
 * feedback, checks the daily challenge and makes a glowing copy of the object. It also works out
 * how far the menu must scroll to show the entry and hands all this to AnimationsManager. Init
 * must set the item count before finds, because victory is declared when foundObjects reaches it.
 * RefreshStartingPosition sets the x that the scroll math measures against.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class MenuObjects : MonoBehaviour
{
    private AnimationsManager animationsManager;
    private HiddenPicturesManager manager;
    private StarSystem starSystem;

    [HideInInspector] public Transform contentMenuObjects;
    [HideInInspector] public int hiddenObjectsCount;
    [HideInInspector] public Vector2 menubarCellSize;
    /// <summary>
    /// Zero-based indices of found objects. ObjectFound uses them to ignore repeat clicks, and
    /// GetSelectedIndexObject uses them to skip entries.
    /// </summary>
    [HideInInspector] public List<int> foundObjects = new List<int>();

    public Color selectedColor = Color.white;

    /// <summary>
    /// Index of the entry the hint and highlight point at. It is set when MenuObject sends
    /// SetSelectedIndexObject on a tap, and it is moved after finds.
    /// </summary>
    private int selectedIndexObject;
    private Color unselectedColor = Color.clear;
    /// <summary>
    /// Content x recorded by RefreshStartingPosition; ObjectFound measures how far the menu has
    /// scrolled since then.
    /// </summary>
    private float startingMenuX;
    private Challenge currentChallenge;

    void Start()
    {
        // Subscribed here and removed in OnDestroy, so finds reach ObjectFound only while this
        // menu exists.
        HiddenObject.OnClicked += ObjectFound;

        contentMenuObjects = this.transform.GetChild(0);
        // The grid cell width supplies the half-cell margin used when scrolling to a found entry.
        menubarCellSize = contentMenuObjects.GetComponent<GridLayoutGroup>().cellSize;

        animationsManager = GameObject.Find("AnimationsManager").GetComponent<AnimationsManager>();
        manager = GameObject.Find("HiddenPicturesManager").GetComponent<HiddenPicturesManager>();

        starSystem = GameObject.Find("StarSystem").GetComponent<StarSystem>();

        // When the feature is off, currentChallenge stays null and the challenge branch in
        // ObjectFound is never taken.
        if (FeaturesAbTestUtils.IsDailyChallengeEnabled())
        {
            currentChallenge = DailyChallengesManager.GetInstance().GetCurrentChallenge();
        }
    }

    public void Init(int itemCount)
    {
        hiddenObjectsCount = itemCount;
        starSystem.Init(itemCount);
    }

    public void RefreshStartingPosition()
    {
        startingMenuX = contentMenuObjects.localPosition.x;
    }

    void OnDestroy()
    {
        HiddenObject.OnClicked -= ObjectFound;
    }

    public void SetPause(bool pause)
    {
        if (pause)
        {
            starSystem.Stop();
        }
        else
        {
            starSystem.Start();
        }
    }

    public int GetHiddenObjectsCount()
    {
        return hiddenObjectsCount;
    }

    public int GetSelectedIndexObject()
    {
        // skip in case you have already found it
        while (foundObjects.Contains(selectedIndexObject))
        {
            // Walks forward past found entries and wraps to 0 after the last child. With 4
            // children, found {2,3} and selection 2, it visits 3 and then stops at 0, the first
            // index not in foundObjects.
            selectedIndexObject++;

            if (selectedIndexObject > contentMenuObjects.childCount - 1)
            {
                selectedIndexObject = 0;
            }
        }

        return selectedIndexObject;
    }

    public void SetSelectedIndexObject(int index)
    {
        selectedIndexObject = index;
    }

    public void SetHighlight(bool turnOn)
    {
        // MenuObject.Create gives each entry a fully transparent Image; highlighting tints it
        // selectedColor, and unselectedColor returns it to clear.
        GetObject (selectedIndexObject).GetComponent<Image> ().color = turnOn ? selectedColor : unselectedColor;
    }

    public GameObject GetObject(int index)
    {
        return contentMenuObjects.GetChild(index).gameObject;
    }

    public void RemoveObjectFromMenu(int index)
    {
        GameObject child = contentMenuObjects.GetChild(index).gameObject;
        child.SetActive(false);
        // Hiding the entry keeps its sibling slot, so the other entries keep their indices; the
        // selection restarts at entry 0.
        selectedIndexObject = 0;
    }

    public void OrientationButtonCallback()
    {
        MenuObject[] buttons = contentMenuObjects.GetComponentsInChildren<MenuObject>();

        foreach (MenuObject button in buttons)
        {
            button.OrientationButtonCallback();
        }
    }

    public void ObjectFound(int index)
    {
        // NOTE: index is incremented by one in the hiddenObject script

        index--; // start at index zero

        // If the object has not already been found
        if (!foundObjects.Contains(index))
        {
            // Everything below runs only the first time an index is found, so repeat taps add no
            // points, sounds or animations.
            manager.TrackFoundObject();

            // Unset the current hint (if it is currently showing)
            this.SetHighlight(false);

            // Check to see whether or not the index is the same as the index shown in the hint. If it is, kill the sequence.
            if (GetSelectedIndexObject() == index)
            {
                // The hint was on this object, so the circle is removed. The selection moves to
                // the previous entry, or to entry 1 when entry 0 was found and the menu has more
                // than one child. GetSelectedIndexObject later skips any found ones.
                animationsManager.KillHintCircle();

                if (index > 0)
                {
                    this.SetSelectedIndexObject(index - 1);
                }
                else if (transform.GetChild(0).childCount > 1)
                {
                    this.SetSelectedIndexObject(index + 1);
                }
            }

            SoundManager.GetInstance().Play("Tap Success");
            TapticEngine.TriggerSuccess();

            HiddenObject hiddenObject = manager.GetHiddenObject(index).GetComponent<HiddenObject>();

            // Start is the only place that sets currentChallenge, so once it is no longer current
            // it stays null for the rest of this menu's life.
            if (!DailyChallengesManager.GetInstance().CheckIsCurrentChallenge(currentChallenge))
            {
                currentChallenge = null;
            }

            Material glowMaterial;

            // The find counts for the challenge only if the challenge is active, is a
            // FindObjectChallenge, and its object name matches this object's name ignoring case.
            if (currentChallenge != null && 
                currentChallenge.CurrentState == Challenge.State.Active &&
                currentChallenge is FindObjectChallenge && 
                string.Equals((currentChallenge as FindObjectChallenge).GetObjectName(), hiddenObject.name, 
                              StringComparison.OrdinalIgnoreCase))
            {
                DailyChallengesManager.GetInstance().SetChallengeAchieved();
                manager.DailyChallengeUnlock();

                glowMaterial = Resources.Load("Materials/DailyChallengeMaterial", typeof(Material)) as Material;
            }
            else
            {
                // if the super challenge, choose the super material
                glowMaterial = manager.GetSuperChallenge() ?
                                Resources.Load("Materials/SuperChallenge", typeof(Material)) as Material :
                                Resources.Load("Materials/RacerMaterial", typeof(Material)) as Material;
            }

            // The glow material goes on a child copy of the sprite, leaving the object's own Image
            // material unchanged.
            Image imgCopy = CreateObjectCopy(hiddenObject);

            imgCopy.material = glowMaterial;
            imgCopy.color = Color.white;
            imgCopy.transform.position = hiddenObject.transform.position;

            // HP_Shadow recolours the object's own mesh dark and shifts it down 15 units. It shows
            // beneath the glowing child, which draws after its parent.
            hiddenObject.gameObject.AddComponent<HP_Shadow>();

            GameObject objectMenuPieceFound = GetObject(index);
            float foundObjectMenuPosX = objectMenuPieceFound.transform.localPosition.x;
            // Stays null when the entry already lies between 0 and maxWidth, so no scroll target
            // is passed on.
            float? scrollTargetX = null;
            // Works in the content's local x. currentMenuX is how far the content has moved left,
            // and offset is the entry's x past that. Example: cell width 200, entry at 900,
            // content moved by -300 and fittedRect width 1000. That gives offset 600, which is
            // inside 0..900, so nothing scrolls.
            float rightBoundary = menubarCellSize.x / 2;
            float maxWidth = manager.fittedRect.rect.width - rightBoundary;
            float currentMenuX = startingMenuX - contentMenuObjects.localPosition.x;
            float offset = foundObjectMenuPosX - currentMenuX;

            // bump to the left if trying to scroll beyond the boundary
            if (offset < 0)
            {
                // The entry is left of view, so the content moves right by the gap plus half a
                // cell: an offset of -50 with 200-wide cells moves it 150.
                scrollTargetX = contentMenuObjects.localPosition.x - (offset - rightBoundary);
            }
            // bump to the right if trying to scroll behind object
            else if (offset > maxWidth)
            {
                // The entry is past the right edge, so the content moves left by the overshoot: an
                // offset of 1000 with a maxWidth of 900 moves it 100, or 200 in landscape.
                scrollTargetX = contentMenuObjects.localPosition.x - (offset - maxWidth);

                // Adjust targeted position by offset amount if in landscape (there's extra space defined in anchors for submenu)
                if (manager.GetOrientation() == Orientation.LANDSCAPE)
                {
                    scrollTargetX -= 100;
                }
            }

            animationsManager.FoundObject(this, index, hiddenObject, objectMenuPieceFound, scrollTargetX);

            // add index to foundObjects
            foundObjects.Add(index);

            // Points are added after the index is recorded, and the check below compares the found
            // count with the count given to Init.
            starSystem.AddPoints();

            // Check if game finished
            if (foundObjects.Count == hiddenObjectsCount)
            {
                Debug.Log ("Found every object");
                manager.Victory(starSystem.GetStars());
            }
        }
    }

    /// <summary>
    /// Builds an Image child of the hidden object with identity local rotation, scale and position,
    /// so the copy takes on the object's transform and shows its sprite at native size.
    /// </summary>
    private Image CreateObjectCopy(HiddenObject hiddenObj)
    {
        GameObject objectCopy = new GameObject("img", new Type[] { typeof(Image) });
        objectCopy.transform.SetParent(hiddenObj.transform);

        // reset all rotations and scale
        objectCopy.transform.localEulerAngles = Vector3.zero;
        objectCopy.transform.localScale = Vector3.one;
        objectCopy.transform.localPosition = Vector3.zero;
        objectCopy.GetComponent<Image>().sprite = hiddenObj.GetComponent<Image>().sprite;
        objectCopy.GetComponent<Image>().SetNativeSize();

        return objectCopy.GetComponent<Image>();
    }
}
