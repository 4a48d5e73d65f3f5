/*
 * Profile picker that rebuilds its rows from the body model store whenever the options are toggled
 * or a new profile is reported. CreateProfile only records the newly created profile. The next
 * rebuild finds that profile by reference, opens its row for renaming, clears the record and
 * scrolls the list to it over the following frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class ProfileSelect : StudioBehavior
    {
        public GameObject options;
        public ProfileOption rowPrefab;
        public Transform container;
        public ScrollRect scroller;
        private BodyModel newProfile;

        private List<ProfileOption> rows = new List<ProfileOption>();

        /// <summary>
        /// The received profile is ignored; the method only rebuilds the rows.
        /// </summary>
        public void OnNewProfile(BodyModel profile)
        {
            ResetOptions();
        }

        public void ToggleProfileOptions()
        {

            // The list is rebuilt both when the options open and when they close.
            options.SetActive(!options.activeSelf);
            ResetOptions();
        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// Reloads profile options
        /// </summary>
        public void ResetOptions()
        {

            // Rows already destroyed, for example by a row's Delete, fail Unity's null check and
            // are skipped.
            foreach (ProfileOption row in rows)
            {
                if (row)
                {
                    Destroy(row.gameObject);
                }
            }
            rows.Clear();

            int bodyIdx = 0;
            int profileIndex = -1;
            foreach (BodyModel body in
                StoreWarehouse.Get<StoreBodyModel>().profiles)
            {
                ProfileOption row = Instantiate(rowPrefab);
                row.Init(body, this);
                row.transform.SetParent(container);
                // Each new row is moved to the end of the container, so the rows follow store
                // order.
                row.GetComponent<RectTransform>().SetSiblingIndex(container.childCount - 1);
                rows.Add(row);

                // Reference equality matches the exact object that CreateProfile stored. Clearing
                // newProfile afterwards stops later rebuilds from reopening the rename field.
                if (ReferenceEquals(newProfile, body))
                {
                    row.Rename();
                    newProfile = null;
                    profileIndex = bodyIdx;
                }

                bodyIdx++;
            }

            if (profileIndex != -1)
            {
                StartCoroutine(ScrollToIndex(profileIndex));
            }
        }

        // The layout is not updated immediately on the same frame,
        // so the scroll position is applied over several frames
        private IEnumerator ScrollToIndex(int index)
        {
            Debug.Log(Time.time + "Happened ");
            yield return new WaitForEndOfFrame();
            Debug.Log(Time.time + "Scroll : " + index + ": " + (1f - ((index + 2) * 1f / container.childCount)));
            // Example: with 10 children and index 3, the position is 1 - 5/10 = 0.5, the middle of
            // the list, where 1 is the top and 0 the bottom; index 0 gives 0.8.
            scroller.verticalNormalizedPosition
                = (1f - ((index + 2) * 1f / container.childCount));
            yield return new WaitForEndOfFrame();

            Debug.Log(Time.time + "Scroll : " + index + ": " + (1f - ((index + 2) * 1f / container.childCount)));
            scroller.verticalNormalizedPosition
                = (1f - ((index + 2) * 1f / container.childCount));
            yield return new WaitForEndOfFrame();

            Debug.Log(Time.time + "Scroll : " + index + ": " + (1f - ((index + 2) * 1f / container.childCount)));
            scroller.verticalNormalizedPosition
                = (1f - ((index + 2) * 1f / container.childCount));
        }

        private IEnumerator ScrollDownEnum()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            scroller.verticalNormalizedPosition = 0;
        }

        public void CreateProfile()
        {
            newProfile = StoreWarehouse.Get<StoreBodyModel>().CreateAndAdd();
        }
    }
}
