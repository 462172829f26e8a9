// Stand-in for Unity's uGUI (UnityEngine.UI, Canvas, CanvasGroup; engine not available here): components keep their state, Runtime.Click/Type drive buttons, toggles and input fields.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => enabled && gameObject.activeInHierarchy;
    }
}

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        /// <summary>
        /// Does nothing here, whereas Unity brings every canvas's layout and geometry up to date at
        /// once.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        /// <summary>
        /// alpha and blocksRaycasts are only stored here, while Unity multiplies child graphics by
        /// alpha and lets blocksRaycasts stop pointer hits; only interactable is read, by
        /// Selectable.IsInteractable.
        /// </summary>
        public float alpha = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public static partial class Runtime
    {
        /// <summary>Clicks a Button (state Pressed, Normal, then onClick) or flips a Toggle, if it is active, enabled and interactable.</summary>
        public static bool Click(GameObject go)
        {
            if (go == null) return false;
            Button b = go.GetComponent<Button>();
            if (b != null && b.IsActive() && b.IsInteractable()) { Safely(b.Press); return true; }
            Toggle t = go.GetComponent<Toggle>();
            if (t != null && t.IsActive() && t.IsInteractable()) { Safely(() => t.isOn = !t.isOn); return true; }
            return false;
        }

        /// <summary>Types into an InputField: sets its text, fires onValueChanged, then onEndEdit.</summary>
        public static bool Type(GameObject go, string text)
        {
            InputField f = go == null ? null : go.GetComponent<InputField>();
            if (f == null || !f.IsActive() || !f.IsInteractable()) return false;
            Safely(() => { f.SetText(text, true); f.onEndEdit.Invoke(f.text); });
            return true;
        }

        /// <summary>As the event system does, a listener's exception is logged and the frame goes on.</summary>
        static void Safely(System.Action call)
        {
            try { call(); }
            catch (System.Exception ex) { LogException(ex); }
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        static Material defaultMaterial;
        public Color color = Color.white;
        public bool raycastTarget = true;
        protected Material m_Material;
        /// <summary>What CrossFadeColor set: the renderer's tint on top of color (Unity keeps it in the CanvasRenderer).</summary>
        public Color crossFadeColor = Color.white;

        public virtual Material material
        {
            get => m_Material != null ? m_Material : (defaultMaterial != null ? defaultMaterial : defaultMaterial = new Material(Shader.Find("UI/Default")));
            set => m_Material = value;
        }

        public RectTransform rectTransform => GetComponent<RectTransform>();

        /// <summary>No fade here: the tint is set at once.</summary>
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            crossFadeColor = useAlpha ? targetColor : new Color(targetColor.r, targetColor.g, targetColor.b, crossFadeColor.a);
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
        public bool preserveAspect;

        public override Material material { get => base.material; set => base.material = value; }

        public void SetNativeSize()
        {
            // Uses the sprite rect size as it is, without the pixels-per-unit scaling Unity
            // applies.
            if (sprite != null) rectTransform.sizeDelta = sprite.rect.size;
        }
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public Font font;
        public int fontSize = 14;
        public TextAnchor alignment;
        public bool resizeTextForBestFit;
        public int resizeTextMinSize = 10;
        public int resizeTextMaxSize = 40;
    }

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, disabledColor;
        public float colorMultiplier, fadeDuration;
        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = Color.white,
            highlightedColor = new Color(.961f, .961f, .961f, 1),
            pressedColor = new Color(.784f, .784f, .784f, 1),
            disabledColor = new Color(.784f, .784f, .784f, .502f),
            colorMultiplier = 1,
            fadeDuration = .1f,
        };
    }

    public class Selectable : UIBehaviour
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        protected enum SelectionState { Normal, Highlighted, Pressed, Disabled }

        /// <summary>
        /// A plain field here: setting it runs no state transition, whereas in Unity turning it off
        /// at once tints the graphic with disabledColor.
        /// </summary>
        public bool interactable = true;
        public ColorBlock colors = ColorBlock.defaultColorBlock;
        public Transition transition = Transition.ColorTint;
        Graphic m_TargetGraphic;

        /// <summary>Defaults to the Graphic on the same object, as the editor sets it when the component is added.</summary>
        public Graphic targetGraphic
        {
            get => m_TargetGraphic != null ? m_TargetGraphic : GetComponent<Graphic>();
            set => m_TargetGraphic = value;
        }

        /// <summary>interactable, and no CanvasGroup above says otherwise.</summary>
        public bool IsInteractable()
        {
            if (!interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (g != null && g.enabled && !g.interactable) return false;
            }
            return true;
        }

        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
            // Only ColorTint changes anything here; Unity also swaps sprites for SpriteSwap and
            // sets animator triggers for Animation.
            if (!gameObject.activeInHierarchy || transition != Transition.ColorTint || targetGraphic == null) return;
            Color c = state == SelectionState.Pressed ? colors.pressedColor : state == SelectionState.Highlighted ? colors.highlightedColor
                : state == SelectionState.Disabled ? colors.disabledColor : colors.normalColor;
            targetGraphic.CrossFadeColor(c * colors.colorMultiplier, instant ? 0 : colors.fadeDuration, true, true);
        }

        /// <summary>Pointer down then up, as a tap does.</summary>
        internal void PressAndRelease()
        {
            DoStateTransition(SelectionState.Pressed, false);
            DoStateTransition(SelectionState.Normal, false);
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        internal void Press()
        {
            PressAndRelease();
            onClick.Invoke();
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool m_IsOn;

        /// <summary>Setting a new value fires onValueChanged, as in Unity.</summary>
        public bool isOn
        {
            get => m_IsOn;
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }
    }

    public class InputField : Selectable
    {
        public enum InputType { Standard, AutoCorrect, Password }
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }

        public InputType inputType;
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        string m_Text = "";

        /// <summary>Setting a new text fires onValueChanged, as in Unity.</summary>
        public string text
        {
            get => m_Text;
            set => SetText(value, false);
        }

        internal void SetText(string value, bool always)
        {
            value = value ?? "";
            if (value == m_Text && !always) return;
            m_Text = value;
            onValueChanged.Invoke(value);
        }
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }

        public RectTransform content;
        public bool horizontal = true;
        public bool vertical = true;
        public MovementType movementType = MovementType.Elastic;
        public Vector2 velocity;
        bool dragging;
        Vector2 pointerStart, contentStart;

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            // The pointer button is not checked, unlike Unity, which drags only with the left
            // button.
            if (!IsActive() || content == null) return;
            dragging = true;
            pointerStart = eventData.position;
            contentStart = content.anchoredPosition;
        }

        /// <summary>Moves content by the pointer's movement since the drag began, on the allowed axes.</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!dragging || !IsActive()) return;
            // Uses the raw screen delta, with no conversion into the content's parent space and no
            // clamping or elasticity; movementType and velocity are only stored, so nothing glides
            // on after release as in Unity.
            Vector2 p = contentStart + (eventData.position - pointerStart);
            if (!horizontal) p.x = contentStart.x;
            if (!vertical) p.y = contentStart.y;
            content.anchoredPosition = p;
        }

        public virtual void OnEndDrag(PointerEventData eventData) { dragging = false; }

        public void StopMovement() { velocity = Vector2.zero; }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100, 100);
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// Does nothing here, and no layout group arranges its children, whereas Unity recalculates
        /// the layout under layoutRoot at once.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class VertexHelper
    {
        readonly List<UIVertex> verts = new List<UIVertex>();
        public int currentVertCount => verts.Count;
        public void AddVert(UIVertex v) { verts.Add(v); }
        /// <summary>
        /// Returns the added vertices as they are, while Unity expands them through the triangle
        /// indices into a triangle list.
        /// </summary>
        public void GetUIVertexStream(List<UIVertex> stream) { stream.Clear(); stream.AddRange(verts); }
        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = verts[i]; }
        public void SetUIVertex(UIVertex vertex, int i) { verts[i] = vertex; }
    }
}
