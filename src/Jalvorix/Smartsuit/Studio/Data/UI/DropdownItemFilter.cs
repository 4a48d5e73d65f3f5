/*
 * Drives one filter entry in a dropdown list. The entry's index comes from its object name, and
 * forLive decides whether that index is read and toggled through the LiveFiltersManager singleton
 * or through the actor selected in Panel_FilterMaster. ItemStart sets the toggle, colour and
 * visibility once. LateUpdate then polls each frame and resyncs the toggle when the backing state
 * is changed elsewhere. EnableFilter and DisableFilter route the same index to whichever side
 * forLive selects.
 */
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Filters;
using Jalvorix.Smartsuit.Studio.UI;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio.Data.UI
{
    public class DropdownItemFilter : DropdownItemExtension, IFilterProvider
    {
        public StudioToggle toggle;

        public GameObject settingsButton;

        public bool forLive = true;

        public DropdownItemFilter() : base()
        {

        }

        protected override void ItemStart()
        {
            // -1 means the object name holds no item index, so nothing is set up.
            int index = GetIndex();
            if (index != -1)
            {
                UpdateToggleState(index);
                // The toggle's on colour is taken from curve 0 of a freshly created filter of this
                // type.
                toggle.backgroundOn = GetFilterColor(index);

                if (!IsItemVisible(index))
                {
                    gameObject.SetActive(false);
                }

                // In live mode, the settings button is destroyed when the filter's dummy has no
                // field whose attribute supports live.
                if (forLive && settingsButton && LiveFiltersManager.I.GetDummy(index).Fields.Where(x => x.attr.SupportsLive).Count() == 0)
                {
                    Destroy(settingsButton);
                }
            }
        }

        private bool IsItemVisible(int index)
        {
            return !forLive || LiveFiltersManager.I.DoesFilterSupportLive(index);
        }

        private Color GetFilterColor (int index)
        {
            Filter dummy = Sources.filters.Data[index].CreateFilter();
            return dummy.GetCurveColor(0);
        }

        private void UpdateToggleState (int index)
        {
            toggle.Toggle.isOn = GetValue(index);
        }

        private bool GetValue (int index)
        {
            if (forLive)
            {
                return LiveFiltersManager.I.IsFilterEnabled(index);
            }
            return Panel_FilterMaster.SelectedActor.HasFilter(Sources.filters.Data[index].type);
        }

        private bool NeedsUpdate(int index)
        {
            // True when the state and the toggle disagree. For example, with the filter enabled
            // and the toggle off, !true == false gives true.
            return !GetValue(index) == (toggle.Toggle.isOn);
        }

        void LateUpdate()
        {
            int index = GetIndex();
            if (index != -1 && NeedsUpdate(index))
            {
                UpdateToggleState(index);
            }
        }

        public void EnableFilter ()
        {
            int index = GetIndex();
            if (index != -1)
            {
                if (forLive)
                {
                    LiveFiltersManager.I.EnableFilter(index);
                }
                else
                {
                    // Outside live mode, enabling adds the filter definition to the selected
                    // actor, and disabling removes it by type.
                    Panel_FilterMaster.AddFilter(Sources.filters.Data[index]);
                }

            }
        }

        public void DisableFilter ()
        {
            int index = GetIndex();
            if (index != -1)
            {
                if (forLive)
                {
                    LiveFiltersManager.I.DisableFilter(index);
                }
                else
                {
                    Panel_FilterMaster.RemoveFilter(Sources.filters.Data[index].type);
                }
            }
        }

        public void OpenFilterOptions ()
        {
            Debug.Log("Opening options...");
        }

        public Jalvorix.Smartsuit.Studio.Filters.Filter GetFilter()
        {
            int index = GetIndex();
            if (index != -1)
            {
                return LiveFiltersManager.I.GetDummy(index);
            }
            return null;
        }

        public bool IsLive()
        {
            return forLive;
        }
    }
}
