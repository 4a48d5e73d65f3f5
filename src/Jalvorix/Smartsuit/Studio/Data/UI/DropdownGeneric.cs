/*
 * StudioDropdown subclass whose CreateItem override passes straight through to the base.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalvorix.Smartsuit.Studio;

namespace Jalvorix.Smartsuit.Studio.Data.UI
{
    public class DropdownGeneric : StudioDropdown
    {

        public DropdownGeneric() : base()
        {

        }

        protected override DropdownItem CreateItem(DropdownItem itemTemplate)
        {
            return base.CreateItem(itemTemplate);
        }

        void Start()
        {
            
        }

        void Update()
        {
        }

        /// <summary>
        /// Dropdown item that also carries an IValuable value.
        /// </summary>
        protected class DataDropdownItem : DropdownItem
        {
            public IValuable value { get; set; }
        }
    }
}
