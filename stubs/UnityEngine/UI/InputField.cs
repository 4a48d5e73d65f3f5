// Stand-in for Unity's UI package (UnityEngine.UI): InputField; typed text (the console's `type`) goes through onValidateInput and raises its events.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [NonSerialized] bool focused;

        [field: NonSerialized] public OnValidateInput onValidateInput { get; set; }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public bool isFocused { get { return focused; } }
        public int selectionFocusPosition { get; set; }

        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (value == m_Text) return;
                m_Text = value;
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        // Selecting the field starts an edit; leaving it ends the edit.
        public override void OnSelect(BaseEventData eventData) { if (Usable) focused = true; }
        public override void OnDeselect(BaseEventData eventData) { EndEdit(); }
        void EndEdit()
        {
            if (!focused) return;
            focused = false;
            m_OnEndEdit.Invoke(m_Text);
        }

        // What typing does: the field is selected, each character passes onValidateInput, the text
        // changes, and the field is left.
        internal void Type(string typed)
        {
            if (!Usable) return;
            Select();
            focused = true;
            var s = "";
            foreach (var c in typed)
            {
                var added = onValidateInput != null ? onValidateInput(s, s.Length, c) : c;
                if (added != 0) s += added;
            }
            text = s;
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject) EventSystem.current.SetSelectedGameObject(null);
            EndEdit();
        }
    }
}
