/*
 * Rebuilds the profile heads from the body-model store. Each Refresh destroys the heads it made
 * before, then instantiates one head per stored profile, in the store's order, under the
 * container. When a PanelProfileSelector is on the same object, each head's click is overridden:
 * it sets the selector's profile and shows the long-press options instead of opening the body
 * dimensions panel.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// The stored body profiles as heads. On the profile selector a head picks the profile for the
    /// selector's actor and opens its options.
    /// </summary>
    public class ProfileView : MonoBehaviour
    {
        public ProfileHead headPrefab;
        public Transform container;
        public bool draggable = true;

        List<ProfileHead> heads = new List<ProfileHead>();

        void Start()
        {
            Refresh();
        }

        public void Refresh()
        {
            foreach (var head in heads)
            {
                // Unity's overloaded check is false for a head already destroyed elsewhere, so
                // that head is not destroyed twice.
                if (head)
                {
                    Destroy(head.gameObject);
                }
            }
            heads.Clear();

            var selector = GetComponent<PanelProfileSelector>();
            foreach (BodyModel profile in StoreWarehouse.Get<StoreBodyModel>().profiles)
            {
                var head = Instantiate(headPrefab);
                head.Init(profile, draggable);
                if (selector)
                {
                    head.OverrideOnClick(h =>
                    {
                        selector.profile = h.profile;
                        selector.longPressContainer.ShowPanel();
                    });
                }
                head.transform.SetParent(container);
                heads.Add(head);
            }
        }
    }
}
