/*
 * Base for components placed either on a Unity Dropdown or on one of its generated items. Start
 * picks DropdownStart or ItemStart, and throws if neither case fits.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public abstract class DropdownItemExtension : StudioBehavior
    {
        private Dropdown _dropdown;
        protected Dropdown Dropdown { get {

                if (IsDropdown)
                {
                    _dropdown = GetComponent<Dropdown>();
                }
                else if (IsItem)
                {
                    _dropdown = GetComponentInParent<Dropdown>();
                } 

                return _dropdown;

            } }
        protected bool IsDropdown { get { return GetComponent<Dropdown>(); } }
        /// <summary>
        /// GetComponentInParent also checks this object, so the dropdown itself would match. Start
        /// therefore tests IsDropdown first.
        /// </summary>
        protected bool IsItem { get { return GetComponentInParent<Dropdown>() && GetIndex() != -1; } }

        protected void Start()
        {
            base.Start();
            if (IsDropdown)
            {
                DropdownStart();
            }
            else if (IsItem)
            {
                ItemStart();
            }
            else
            {
                throw new DropdownItemExtensionException("Object is not dropdown or dropdown item. Dropdown Item extension will fail");
            }
        }

        protected int GetIndex()
        {
            if (name.Contains(":"))
            {
                // Unity names generated items "Item N: text". So "Item 3: Foo" splits to "Item 3",
                // then to "3", giving 3.
                string indexString = name.Split(':')[0];
                indexString = indexString.Split(' ')[1];
                return int.Parse(indexString);
            }
            return -1;
        }

        protected virtual void DropdownStart() { }
        protected virtual void ItemStart() { }
    }
}
