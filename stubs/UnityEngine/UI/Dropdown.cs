// Stand-in for Unity's UI package (UnityEngine.UI): Dropdown; a click opens its list from its child "Template" (a toggle per option, named "Item N: text") and picking one sets the value, as in Unity.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;
            public OptionData(string text) { m_Text = text; }
            public string text { get { return m_Text; } set { m_Text = value; } }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        public class DropdownItem : MonoBehaviour
        {
            public Text text;
            public Toggle toggle;
        }

        [SerializeField] int m_Value;
        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();
        [NonSerialized] GameObject list, blocker;

        public List<OptionData> options { get { return m_Options; } set { m_Options = value; } }
        public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public int value
        {
            get { return m_Value; }
            set
            {
                // Unity's setter also refreshes the caption text and image; this one only stores
                // the clamped index and raises onValueChanged.
                if (value == m_Value || m_Options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
                m_OnValueChanged.Invoke(m_Value);
            }
        }
        public void AddOptions(List<OptionData> options) { m_Options.AddRange(options); }
        public void ClearOptions() { m_Options.Clear(); m_Value = 0; }

        /// <summary>
        /// Found as a direct child named Template; Unity's dropdown uses its assigned template
        /// reference.
        /// </summary>
        Transform Template { get { return transform.Find("Template"); } }
        protected override void Start() { base.Start(); Template?.gameObject.SetActive(false); }

        public virtual void OnPointerClick(PointerEventData eventData) { Show(); }

        // The list is a copy of the template beside it, with a copy of the template's item per option.
        public void Show()
        {
            var template = Template;
            if (!Usable || list != null || template == null) return;
            var itemToggle = template.GetComponentInChildren<Toggle>(true);
            if (itemToggle == null) { Debug.LogError("The dropdown template is not valid. The template must have a child GameObject with a Toggle component serving as the item."); return; }
            if (itemToggle.GetComponent<DropdownItem>() == null)
            {
                var setup = itemToggle.gameObject.AddComponent<DropdownItem>();
                setup.toggle = itemToggle;
                setup.text = itemToggle.GetComponentInChildren<Text>(true);
            }
            template.gameObject.SetActive(true);
            list = Instantiate(template.gameObject, transform, false);
            list.name = "Dropdown List";
            template.gameObject.SetActive(false);
            var itemTemplate = list.GetComponentInChildren<DropdownItem>(true);
            itemTemplate.gameObject.SetActive(true);
            for (int i = 0; i < m_Options.Count; i++)
            {
                var item = CreateItem(itemTemplate);
                item.transform.SetParent(itemTemplate.transform.parent, false);
                item.gameObject.SetActive(true);
                item.gameObject.name = "Item " + i + (m_Options[i].text != null ? ": " + m_Options[i].text : "");
                if (item.text != null) item.text.text = m_Options[i].text;
                var toggle = item.toggle;
                toggle.isOn = i == m_Value;
                toggle.onValueChanged.AddListener(on => OnSelectItem(toggle));
            }
            itemTemplate.gameObject.SetActive(false);
            var canvases = GetComponentsInParent<Canvas>(true);
            blocker = CreateBlocker(canvases.Length > 0 ? canvases[canvases.Length - 1] : null);
        }

        protected virtual DropdownItem CreateItem(DropdownItem itemTemplate) { return Instantiate(itemTemplate); }

        // Covers the canvas under the list: clicking it closes the list.
        protected virtual GameObject CreateBlocker(Canvas rootCanvas)
        {
            var made = new GameObject("Blocker");
            var rect = made.AddComponent<RectTransform>();
            rect.SetParent(rootCanvas != null ? rootCanvas.transform : null, false);
            rect.anchorMin = Vector2.zero; rect.anchorMax = Vector2.one; rect.sizeDelta = Vector2.zero;
            // In Unity this sits just under the list's own canvas at 30000; the list copied here
            // gets no canvas.
            made.AddComponent<Canvas>().sortingOrder = 29999;
            made.AddComponent<Image>().color = Color.clear;
            made.AddComponent<Button>().onClick.AddListener(Hide);
            return made;
        }

        void OnSelectItem(Toggle toggle)
        {
            if (!toggle.isOn) toggle.isOn = true;
            value = toggle.transform.GetSiblingIndex() - 1;
            Hide();
        }

        public void Hide()
        {
            // Both go at once; Unity fades the list out and destroys it after a short delay.
            if (list != null) Destroy(list);
            if (blocker != null) Destroy(blocker);
            list = blocker = null;
            Select();
        }
    }
}
