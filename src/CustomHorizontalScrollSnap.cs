using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// Horizontal snap scroller with three modes and static page events; being static, the events fire
/// for every instance and subscribers must unsubscribe themselves.
/// </summary>
public class CustomHorizontalScrollSnap : HorizontalScrollSnap
{
    //Public delegates for subscribing to page switch events.
    public delegate void StartSwipe();
    public delegate void PageSwitch(int indexPage);
    public delegate void EndPageSwitch(int indexPage);

    //Events called when switching, subscribing, swipe starts...
    public static event PageSwitch OnPageSwitched;
    public static event EndPageSwitch OnEndPageSwitched;
    public static event StartSwipe OnStartSwipe;

    private bool isSwitched = false;

    public ScrollingMode scrollingMode;

    //Used to store the initial/original  positions of the screens as each screen is instantiated.
    //When scrollingMode is Endless it is used instead of the "positions" variable.
    private Vector3 initialPosition;

    //Used only for Endless scrolling mode.
    //Created a list inside the script to store copies of the screens.
    private List<GameObject> pages;
    private bool setsSwitched = false;
    private int corrScreenInEndlessScrolling;
    private int prevScreen;

    void Awake()
    {
        if (scrollingMode == ScrollingMode.Endless)
        {
            // Endless mode needs unrestricted movement because the content keeps moving past its
            // bounds while pages are recycled.
            GetComponent<ScrollRect>().movementType = ScrollRect.MovementType.Unrestricted;
            pages = new List<GameObject>();
        }
    }

    public override void Init()
    {
        base.Init();
        //Stores the initial position of the first screen.
        //Used to instantiate the remaining screens copies and for finding the closest screen.
        initialPosition = _positions[0];
    }

    private void Update()
    {
        if (scrollingMode == ScrollingMode.Endless)
        {
            HandlePagesPositions();
        }

        base.Update();

        // Page-end is reported once the content is within 10 units of the lerp target, and only
        // after something set isSwitched.
        if (_lerp && Vector3.Distance(_screensContainer.localPosition, _lerp_target) < 10f && isSwitched)
        {
            HandleEndPageSwitched(CurrentScreen());
            isSwitched = false;
        }
    }

    protected override void DistributePages()
    {
        //If scrolling mode is not Endless use the standard implementation
        //and skip the override code.
        if (scrollingMode != ScrollingMode.Endless)
        {
            // In Endless mode every page is duplicated, so _screens counts originals plus copies;
            // the halving done elsewhere relies on this.
            base.DistributePages();
            return;
        }

        //Stores the width (in case of horizontal layout) or height (in case of vertical layout) of all the screens together.
        var offset = 0;

        //Clears the list of pages.
        pages.Clear();

        //Number of pages the user has added to the scene.
        int n = _screensContainer.transform.childCount;

        //Creates the same amount of copies as the number of pages the user has added.
        for (var i = 0; i < n; i++)
        {
            var page = Instantiate(_screensContainer.transform.GetChild(i).gameObject);
            page.transform.SetParent(_screensContainer);
            page.transform.SetAsLastSibling();
            page.transform.localPosition = Vector3.zero;
            page.transform.localScale = Vector3.one;
        }

        //Distributes the original pages and their copies, adding them to the list.
        for (var i = 0; i < _screensContainer.transform.childCount; i++)
        {
            pages.Insert(i, _screensContainer.transform.GetChild(i).gameObject);

            var rectTransform = _screensContainer.transform.GetChild(i).gameObject.GetComponent<RectTransform>();

            // Pages are laid out one stride apart, e.g. Distance 800 and Spacing 50 put page 3 at
            // x = 2550.
            offset = i * (Distance + Spacing);

            rectTransform.anchoredPosition = new Vector3(offset, 0f);
            rectTransform.sizeDelta = new Vector2(GetComponent<RectTransform>().rect.width, rectTransform.sizeDelta.y);
        }

        //Sets the content size to accommodate the new amount of screens.
        _screensContainer.GetComponent<RectTransform>().offsetMax = new Vector2(offset, 0);
    }

    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);
        HandleStartSwipe();
    }

    public override int CurrentScreen()
    {
        if (scrollingMode != ScrollingMode.Endless)
        {
            return base.CurrentScreen();
        }
        else
        {
            var absPoz = _screensContainer.gameObject.GetComponent<RectTransform>().offsetMin.x;
            // Screen index from content offset; it goes negative when scrolled left of the start,
            // e.g. offsetMin.x = 1700 with stride 850 gives -2.
            return (int)Mathf.Round(absPoz / (-(Distance + Spacing)));
        }
    }

    protected override void ChangeBulletsInfo(int currentScreen)
    {
        if (scrollingMode != ScrollingMode.Endless)
        {
            base.ChangeBulletsInfo(currentScreen);
        }
        else
        {
            if (Pagination)
            {
                int halfPageCount = _screens / 2;
                // C# % keeps the dividend's sign, so -1 % 3 is -1; adding halfPageCount maps it to
                // bullet 2.
                corrScreenInEndlessScrolling = currentScreen % halfPageCount;

                if (corrScreenInEndlessScrolling < 0)
                {
                    corrScreenInEndlessScrolling = corrScreenInEndlessScrolling + halfPageCount;
                }

                for (int i = 0; i < halfPageCount; i++)
                {
                    Pagination.transform.GetChild(i).GetComponent<Toggle>().isOn = corrScreenInEndlessScrolling == i;
                }
            }
        }
    }

    public override void MoveTo(int nextScreenIndex, bool useLerp)
    {
        base.MoveTo(nextScreenIndex, useLerp);
        // isSwitched is set so Update raises the end event when this move settles.
        isSwitched = true;
        HandlePageSwitched(nextScreenIndex);
    }

    public override void NextScreen()
    {
        base.NextScreen();
        switch (scrollingMode)
        {
        case ScrollingMode.Standard:
            if (CurrentScreen() < _screens - 1)
            {
                int nextScreen = CurrentScreen() + 1;
                isSwitched = true;
                HandlePageSwitched(nextScreen);
            }
            break;
        case ScrollingMode.Looping:
            int nextTarget = CurrentScreen();
            if (nextTarget < _screens - 1)
            {
                nextTarget += 1;
            }
            else
            {
                nextTarget = 0;
            }

            _lerp = true;
            _lerp_target = _positions[nextTarget];
            ChangeBulletsInfo(nextTarget);
            isSwitched = true;
            HandlePageSwitched(nextTarget);
            break;
        case ScrollingMode.Endless:
            // Endless targets have no upper bound; the position is computed from the stride
            // instead of looked up in _positions.
            int nextScreenIndex = _currentScreen + 1;

            _lerp = true;
            //Sets the target position based on the local position of the screens as each screen is instantiated.
            _lerp_target = new Vector3(initialPosition.x - ((Distance + Spacing) * nextScreenIndex), initialPosition.y, initialPosition.z);

            //Makes sure the bullets indicators are properly assigned for the new current screen.
            ChangeBulletsInfo(nextScreenIndex);
            isSwitched = true;
            HandlePageSwitched(nextScreenIndex);
            break;
        }
    }

    public override void PreviousScreen()
    {
        base.PreviousScreen();
        switch (scrollingMode)
        {
        case ScrollingMode.Standard:
            if (CurrentScreen() > 0)
            {
                int previousScreen = CurrentScreen() - 1;
                isSwitched = true;
                HandlePageSwitched(previousScreen);
            }
            break;
        case ScrollingMode.Looping:
            int nextTarget = CurrentScreen();
            if (nextTarget > 0)
            {
                nextTarget -= 1;
            }
            else
            {
                nextTarget = _screens - 1;
            }
            _lerp = true;
            _lerp_target = _positions[nextTarget];
            ChangeBulletsInfo(nextTarget);
            isSwitched = true;
            HandlePageSwitched(nextTarget);
            break;
        case ScrollingMode.Endless:
            int previousScreenIndex = _currentScreen - 1;

            _lerp = true;
            //Sets the target position based on the local position of the screens as each screen is instantiated.
            _lerp_target = new Vector3(initialPosition.x - ((Distance + Spacing) * previousScreenIndex), initialPosition.y, initialPosition.z);

            //Makes sure the bullets indicators are properly assigned for the new current screen.
            ChangeBulletsInfo(previousScreenIndex);
            isSwitched = true;
            HandlePageSwitched(previousScreenIndex);
            break;
        }
    }

    protected override void NextScreenCommand()
    {
        int c = CurrentScreen();
        switch (scrollingMode)
        {
        case ScrollingMode.Standard:
            if (_currentScreen < _screens - 1)
            {
                c = _currentScreen + 1;
                _lerp = true;
                _lerp_target = _positions[c];
                ChangeBulletsInfo(c);
                isSwitched = true;
            }
            else
            {
                // Already at the last page: the end event fires at once, since no lerp will start
                // to trigger it from Update.
                HandleEndPageSwitched(c);
            }
            HandlePageSwitched(c);
            break;
        case ScrollingMode.Looping:

            if (_currentScreen < _screens - 1)
            {
                c = _currentScreen + 1;
            }
            else
            {
                c = 0;
            }
            _lerp = true;
            _lerp_target = _positions[c];
            ChangeBulletsInfo(c);
            isSwitched = true;
            HandlePageSwitched(c);
            break;
        case ScrollingMode.Endless:
            c = _currentScreen + 1;

            _lerp = true;
            //Uses initialPosition variable to determine the target position.
            _lerp_target = new Vector3(initialPosition.x - ((Distance + Spacing) * c), initialPosition.y, initialPosition.z);
            ChangeBulletsInfo(c);
            isSwitched = true;
            HandlePageSwitched(c);
            break;
        }
    }

    protected override void PrevScreenCommand()
    {
        int c = CurrentScreen();
        switch (scrollingMode)
        {
        case ScrollingMode.Standard:

            if (_currentScreen > 0)
            {
                c = _currentScreen - 1;
                _lerp = true;
                _lerp_target = _positions[c];
                ChangeBulletsInfo(c);
                isSwitched = true;
            }
            else
            {
                HandleEndPageSwitched(c);
            }
            HandlePageSwitched(c);
            break;
        case ScrollingMode.Looping:

            if (_currentScreen > 0)
            {
                c -= 1;
            }
            else
            {
                c = _screens - 1;
            }
            _lerp = true;
            _lerp_target = _positions[c];
            ChangeBulletsInfo(c);
            isSwitched = true;
            HandlePageSwitched(c);
            break;
        case ScrollingMode.Endless:
            c = _currentScreen - 1;

            _lerp = true;
            //Uses initialPosition variable to determine the target position.
            _lerp_target = new Vector3(initialPosition.x - ((Distance + Spacing) * c), initialPosition.y, initialPosition.z);
            ChangeBulletsInfo(c);
            isSwitched = true;
            HandlePageSwitched(c);
            break;
        }
    }

    protected override Vector3 FindClosestFrom(Vector3 releasingPoint, List<Vector3> positions)
    {
        //Use an if statement to determine when scrollingMode is set to Endless.
        if (scrollingMode == ScrollingMode.Endless)
        {
            Vector3 closestPosition = initialPosition;

            // Counts whole strides from the first page to the release point, rounding to the
            // nearer page: with stride 850 and d = 1300, 1 whole page plus 450 > 425 gives
            // pageShift 2; d = -100 gives -1 plus 750 > 425, so pageShift 0.
            var d = initialPosition.x - releasingPoint.x;
            var f = Distance + Spacing;
            //Stores the number of whole screens the user needs to pass, either right or left,
            //rounded down so that the remainder below is normalized from the same page.
            int pageShift = Mathf.FloorToInt(d / f);
            //Equivalent to d % f.
            var offset = d % f;

            // Normalizes the remainder of a negative d into 0..f so the half-stride test works on
            // both sides.
            if (offset < 0)
            {
                offset += f;
            }

            if (offset > f / 2)
            {
                pageShift++;
            }

            closestPosition.x -= pageShift * f;

            return closestPosition;
        }

        Vector3 closest = base.FindClosestFrom(releasingPoint, positions);
        float dist = Mathf.Infinity;
        int target = 0;
        for (int i = 0; i < _positions.Count; ++i)
        {
            if (Vector3.Distance(releasingPoint, _positions[i]) < dist)
            {
                dist = Vector3.Distance(releasingPoint, _positions[i]);
                target = i;
            }
        }

        // Both branches set isSwitched, so any release outside Endless mode raises the end event
        // when the snap settles.
        if (prevScreen != target)
        {
            isSwitched = true;
            prevScreen = target;
        }
        else
        {
            isSwitched = true;
        }

        return closest;
    }

    private void HandleStartSwipe()
    {
        if (OnStartSwipe != null)
        {
            OnStartSwipe();
        }
    }

    private void HandlePageSwitched(int screen)
    {
        if (OnPageSwitched != null)
        {
            OnPageSwitched(screen);
        }
    }

    private void HandleEndPageSwitched(int screen)
    {
        if (OnEndPageSwitched != null)
        {
            OnEndPageSwitched(screen);
        }
    }

    public int GetCorrectScreenInEndlessScrolling()
    {
        return corrScreenInEndlessScrolling;
    }

    /// <summary>
    /// Moves one half of the pages (originals or copies) a full two-set span left or right, so the
    /// visible half always has a set next to it. setsSwitched flips on each move, so the same move
    /// isn't repeated on later frames.
    /// </summary>
    private void PerformSwitch(bool moveRight, bool moveCopies, int modulo)
    {
        if (moveRight == (setsSwitched == moveCopies))
        {
            setsSwitched = !setsSwitched;

            for (int i = 0; i < modulo; i++)
            {
                int objIndex = i;
                if (moveCopies)
                {
                    objIndex += modulo;
                }

                var shiftPosition = (Distance + Spacing) * modulo * 2;

                Vector3 pozAnch = pages[objIndex].GetComponent<RectTransform>().anchoredPosition;

                if (moveRight)
                {
                    pozAnch.x += shiftPosition;
                }
                else
                {
                    pozAnch.x -= shiftPosition;
                }

                pages[objIndex].GetComponent<RectTransform>().anchoredPosition = pozAnch;
            }
        }
    }

    /// <summary>
    /// Called every frame in Endless mode. When the view reaches the first or last page of a set,
    /// the other set is moved ahead of it.
    /// </summary>
    private void HandlePagesPositions()
    {
        _currentScreen = CurrentScreen();
        int corrSetsLength = _screens / 2;
        // Position inside one set, e.g. 3 originals (_screens 6) and screen -1 give modulo 2 after
        // correction.
        int modulo = _currentScreen % corrSetsLength;
        bool modSwitched = false;

        if (modulo < 0)
        {
            modSwitched = true;
            modulo += corrSetsLength;
        }

        /* modSwitched == moveCopies is basically used to check if right set is modulo == 0 or modulo == corrSetsLength - 1 . 
         * The shortest way to check this is like this:
         * _currentScreen % corrSetsLength == _currentScreen % _screens == !modSwitched
         */
        bool moveCopies = (_currentScreen % corrSetsLength == _currentScreen % _screens) == !modSwitched;

        if (modulo == 0)
        {
            PerformSwitch(false, moveCopies, corrSetsLength);
        }
        else if (modulo == corrSetsLength - 1)
        {
            PerformSwitch(true, moveCopies, corrSetsLength);
        }
    }
}
