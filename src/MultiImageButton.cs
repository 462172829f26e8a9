/*
 * Extends a Unity UI button so its color tint reaches every Graphic under the target graphic's
 * parent, not only the target graphic. On each state change, the state's color from the color
 * block is chosen. It is scaled by the color multiplier and cross-faded onto the cached graphics.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiImageButton : Button {
	
	private Graphic[] m_graphics;
    protected Graphic[] Graphics
    {
        get 
        {
            // The graphics are found once and cached, so graphics added under that parent later
            // are not tinted.
            if (m_graphics == null)
            {
                // This will include itself, don't use it if you want a recursive list!
                m_graphics = targetGraphic.transform.parent.GetComponentsInChildren<Graphic>();
            }
            return m_graphics;
        }
    }

    protected override void DoStateTransition(SelectionState state, bool instant)
    {
        Color tintColor;

        switch (state)
        {
            case SelectionState.Normal:
                tintColor = colors.normalColor;
                break;
            case SelectionState.Highlighted:
                tintColor = colors.highlightedColor;
                break;
            case SelectionState.Pressed:
                tintColor = colors.pressedColor;
                break;
            case SelectionState.Disabled:
                tintColor = colors.disabledColor;
                break;
            default:
                tintColor = Color.black;
                break;
        }

        if (gameObject.activeInHierarchy)
        {   
            switch (transition)
            {
                case Transition.ColorTint:
                    ColorTween(tintColor * colors.colorMultiplier, instant);
                    break;
                default:
                    // While the object is active, every transition mode other than ColorTint
                    // throws.
                    throw new System.NotSupportedException();
            }
        }
    }

    private void ColorTween(Color targetColor, bool instant)
    {
        if (targetGraphic == null)
            return;

        foreach (Graphic gfx in Graphics)
        {
            // Instant changes use a zero duration; the two true flags ignore time scale and fade
            // alpha as well.
            gfx.CrossFadeColor(targetColor, instant ? 0f : colors.fadeDuration, true, true); 
        }
    }
}
