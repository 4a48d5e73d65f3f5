using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// Base for buttons that send Button.onClick to the virtual OnClick. Subclasses override
    /// OnClick only.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class StudioButton : MonoBehaviour
    {
        public virtual void OnClick(Button clicker)
        {
            Debug.Log(clicker.name + " clicked on " + name);
        }

        /// <summary>
        /// A subclass overriding Start must call base.Start, or its clicks are never wired.
        /// </summary>
        public virtual void Start()
        {

            Button btn = GetComponent<Button>();
            // Need to register the event to the OnClick method this way as allowing the button to do it manually seems to not work
            btn.onClick.AddListener(() =>
            {
                OnClick(btn);
            });
            Debug.Log(name + " registered OnClick");
        }


        void Update()
        {

        }
    }

}
