/*
 * One row in the body profile list. Init activates the row and binds its profile, and a row
 * started without Init deactivates itself. The row lets the user select the profile for the
 * body-dimensions panel, rename it in place through an input field, or delete it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class ProfileOption : MonoBehaviour
    {
        private BodyModel profile;
        private ProfileSelect selector;

        public Text nameTxt;
        public InputField renameField;

        private bool inited;

        public void Init(BodyModel landscape, ProfileSelect selector)
        {
            inited = true;
            gameObject.SetActive(true);
            profile = landscape;
            this.selector = selector;
        }

        // Start is called before the first frame update
        void Start()
        {
            if (!inited)
            {
                gameObject.SetActive(false);
                return;
            }
            nameTxt.text = profile.name;
        }

        public void SelectProfile()
        {
            BodyDimensionsPanel.I.SetProfile(profile);
            selector.ToggleProfileOptions();
        }

        public void Rename()
        {
            // The field opens prefilled with the current name and receives keyboard focus;
            // FinishRename later reads it back.
            renameField.gameObject.SetActive(true);
            renameField.text = profile.name;
            EventSystem.current.SetSelectedGameObject(renameField.gameObject, null);
        }

        /// <summary>
        /// An empty entry only closes the field, and the profile keeps its previous name. The new name is
        /// stored (its file renamed).
        /// </summary>
        public void FinishRename()
        {
            string text = renameField.text;
            renameField.gameObject.SetActive(false);
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            profile.name = text;
            nameTxt.text = text;
            StoreWarehouse.Get<StoreBodyModel>().Store(profile);
        }

        public void Delete()
        {
            // This removes the profile from the store and destroys the row without rebuilding the
            // list. ProfileSelect keeps the destroyed row in its rows list until the next reset,
            // which skips it.
            StoreWarehouse.Get<StoreBodyModel>().Delete(profile);
            Destroy(gameObject);
        }
    }
}
