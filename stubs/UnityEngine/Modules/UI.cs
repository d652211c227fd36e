// Stands in for UnityEngine.UI (Graphic, Text, Image, RawImage, Selectable, Button, Toggle, InputField,
// ScrollRect, VerticalLayoutGroup, CanvasScaler, GraphicRaycaster, Shadow, Outline) and UnityEngine.Canvas. They keep what
// is set on them; Button and Toggle react to a pointer click.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public bool overrideSorting;
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] Font m_Font;
        [SerializeField] int m_FontSize = 14;
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public Font font { get { return m_Font; } set { m_Font = value; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        // Sizes the rect to the sprite's size in pixels.
        public void SetNativeSize()
        {
            if (m_Sprite != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(m_Sprite.rect.width, m_Sprite.rect.height);
        }
    }

    public class RawImage : Graphic
    {
        [SerializeField] Texture m_Texture;
        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        /// <summary>
        /// Unity's version is also false when a parent CanvasGroup blocks interaction; here only
        /// the flag counts.
        /// </summary>
        public virtual bool IsInteractable() { return m_Interactable; }

        // A click that reaches an active, interactable control selects it in the event system.
        protected bool AcceptClick(BaseEventData data)
        {
            if (!IsActive() || !IsInteractable()) return false;
            var es = (data != null ? data.m_EventSystem : null) ?? EventSystem.current;
            if (es != null) es.SetSelectedGameObject(gameObject);
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [System.Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
        public virtual void OnPointerClick(PointerEventData eventData) { if (AcceptClick(eventData)) m_OnClick.Invoke(); }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [System.Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();
        public ToggleGroup group;
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                // The others are found here among the group's own children, inactive ones
                // included. Unity's ToggleGroup instead turns off the toggles registered with it
                // through their group property, wherever they sit.
                if (value && group != null)
                    foreach (var other in group.GetComponentsInChildren<Toggle>(true))
                        if (other != this && other.group == group) other.isOn = false;
                onValueChanged.Invoke(value);
            }
        }
        // In a group, a click on the toggle that is on leaves it on.
        public virtual void OnPointerClick(PointerEventData eventData) { if (AcceptClick(eventData) && !(m_IsOn && group != null)) isOn = !isOn; }
    }

    // Keeps one of its toggles on: a toggle that turns on turns the others of the group off.
    public class ToggleGroup : UIBehaviour { }

    public class InputField : Selectable
    {
        [System.Serializable] public class SubmitEvent : UnityEvent<string> { }
        [SerializeField] string m_Text = "";
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public bool horizontal = true, vertical = true;
    }

    // Stacks its active children top-down by their heights (sizeDelta.y), every frame as Unity re-lays out.
    public class VerticalLayoutGroup : UIBehaviour
    {
        public float spacing;
        /// <summary>
        /// Only sizeDelta.y and spacing count here, and the stack runs down from y 0 at the
        /// parent's origin. Unity's group also applies padding and child alignment, and it can use
        /// the children's preferred heights.
        /// </summary>
        void LateUpdate()
        {
            float y = 0;
            foreach (Transform c in transform)
            {
                if (!c.gameObject.activeSelf) continue;
                float h = c is RectTransform r ? r.sizeDelta.y : 0;
                c.localPosition = new Vector3(c.localPosition.x, y - h / 2, c.localPosition.z);
                y -= h + spacing;
            }
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        public float matchWidthOrHeight;
    }

    public class GraphicRaycaster : UIBehaviour { }

    public class Shadow : UIBehaviour
    {
        [SerializeField] Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
        [SerializeField] Vector2 m_EffectDistance = new Vector2(1f, -1f);
        public Color effectColor { get { return m_EffectColor; } set { m_EffectColor = value; } }
        public Vector2 effectDistance { get { return m_EffectDistance; } set { m_EffectDistance = value; } }
    }

    public class Outline : Shadow { }
}
