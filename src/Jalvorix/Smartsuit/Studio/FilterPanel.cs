/*
 * Builds an editing panel for a filter that a parent object provides through IFilterProvider.
 * Start creates one widget per filter field, choosing it by the field's reflected type, and one
 * button per filter method. It skips any entry without live support when the provider is live. The
 * seven widget references act as templates: each is cloned per entry, then the originals are
 * hidden. Every widget's OnChange goes to SaveChanges, and SaveChanges, Remove and
 * ToggleVisibility only change the filter when it belongs to a playback actor. LateUpdate then
 * resizes the panel's height each frame from its children.
 */
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;
using UnityEngine.UI;

using Jalvorix.Smartsuit.Studio;

namespace Jalvorix.Smartsuit.Studio
{
public partial class FilterPanel : MonoBehaviour
{
    public Text title;

    public Transform applyButton;

    public FilterFieldBool boolField;
    public FilterFieldFloat floatField;
    public FilterFieldInt intField;
    public FilterFieldString stringField;
    public FilterFieldButton buttonField;
    public FilterFieldDropdown dropdownField;
    public FilterFieldVector3 vector3Field;

    public Transform container;

    RectTransform rectTrans;
    public ContentSizeFitter fitter;

    public ToggleButton toggleVisibilityButton;

    private IFilterProvider filterProvider;

    bool expanded = true;

    private bool registeredOnFileLoad;
    // Use this for initialization
    void Start()
    {
        // GetComponentInParent searches this object first, then its ancestors.
        filterProvider = GetComponentInParent<IFilterProvider>();
        // With no provider or no filter, nothing is built, the templates stay visible, rectTrans
        // is never assigned and no file-load handler is registered.
        if (filterProvider == null || !filterProvider.GetFilter())
        {
            return;
        }

        foreach (var field in filterProvider.GetFilter().Fields)
        {
            // Fields whose type matches none of these branches get no widget.
            if (field.info.FieldType == typeof(Vector3))
            {
                if (filterProvider.IsLive() && !field.attr.SupportsLive)
                {
                    continue;
                }

                var newFilter = Instantiate(vector3Field);
                newFilter.Init(filterProvider.GetFilter(), field);
                newFilter.transform.SetParent(container);

                // Every field widget reports edits through SaveChanges; the method buttons below
                // get no such hookup.
                newFilter.OnChange += SaveChanges;
            }
            else if (field.info.FieldType == typeof(string))
            {
                if (filterProvider.IsLive() && !field.attr.SupportsLive)
                {
                    continue;
                }

                var newFilter = Instantiate(stringField);
                newFilter.Init(filterProvider.GetFilter(), field);
                newFilter.transform.SetParent(container);

                newFilter.OnChange += SaveChanges;
            }
            else if (field.info.FieldType == typeof(int))
            {
                // An int field with a non-empty Options array becomes a dropdown, and one with
                // null or empty Options becomes a plain int field.
                if (field.attr.Options == null || field.attr.Options.Length == 0)
                {
                    if (filterProvider.IsLive() && !field.attr.SupportsLive)
                    {
                        continue;
                    }

                    var newFilter = Instantiate(intField);
                    newFilter.Init(filterProvider.GetFilter(), field);
                    newFilter.transform.SetParent(container);

                    newFilter.OnChange += SaveChanges;
                }
                else
                {
                    if (filterProvider.IsLive() && !field.attr.SupportsLive)
                    {
                        continue;
                    }

                    var newFilter = Instantiate(dropdownField);
                    newFilter.Init(filterProvider.GetFilter(), field);
                    newFilter.transform.SetParent(container);

                    newFilter.OnChange += SaveChanges;
                }
            }
            else if (field.info.FieldType == typeof(float))
            {
                if (filterProvider.IsLive() && !field.attr.SupportsLive)
                {
                    continue;
                }

                var newFilter = Instantiate(floatField);
                newFilter.Init(filterProvider.GetFilter(), field);
                newFilter.transform.SetParent(container);

                newFilter.OnChange += SaveChanges;
            }
            else if (field.info.FieldType == typeof(bool))
            {
                if (filterProvider.IsLive() && !field.attr.SupportsLive)
                {
                    continue;
                }

                var newFilter = Instantiate(boolField);
                newFilter.Init(filterProvider.GetFilter(), field);
                newFilter.transform.SetParent(container);

                newFilter.OnChange += SaveChanges;
            }
        }

        foreach (var method in filterProvider.GetFilter().Methods)
        {
            if (filterProvider.IsLive() && !method.attr.SupportsLive)
            {
                continue;
            }

            var newFilter = Instantiate(buttonField);
            newFilter.Init(filterProvider.GetFilter(), method);
            newFilter.transform.SetParent(container);
        }

        // The templates are hidden only after all clones exist, so the clones keep the active
        // state the templates had when they were copied.
        boolField.gameObject.SetActive(false);
        intField.gameObject.SetActive(false);
        floatField.gameObject.SetActive(false);
        stringField.gameObject.SetActive(false);
        buttonField.gameObject.SetActive(false);
        vector3Field.gameObject.SetActive(false);
        dropdownField.gameObject.SetActive(false);

        rectTrans = GetComponent<RectTransform>();
        // The fitter is turned off because LateUpdate sets the height by hand.
        GetComponent<ContentSizeFitter>().enabled = false;
        // Re-parenting appends applyButton as the container's last child, so it sits below every
        // generated widget.
        applyButton.SetParent(null);
        applyButton.SetParent(container);


        title.text = filterProvider.GetFilter().Title;
        // State 0 stands for an active filter and 1 for an inactive one, the same mapping
        // ToggleVisibility reads back.
        toggleVisibilityButton.SilentState = (filterProvider.GetFilter().active == true) ? 0 : 1;
        
        if (IsPlayback())
        {
            // This flag lets OnDestroy unsubscribe only when a subscription was made.
            registeredOnFileLoad = true;
            RawPlayback.OnFileLoaded += RawPlayback_OnFileLoaded;
        }
    }

    bool IsPlayback()
    {
        // Each link is tested in order, so a missing filter, FilteredActor or Actor yields false
        // before isPlayback is read.
        return filterProvider.GetFilter() && filterProvider.GetFilter().FilteredActor &&
               filterProvider.GetFilter().FilteredActor.Actor &&
               filterProvider.GetFilter().FilteredActor.Actor.isPlayback;
    }
    private void RawPlayback_OnFileLoaded()
    {
        // Loading a new playback file discards this panel.
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        // Unsubscribing keeps the static event from calling into a destroyed panel.
        if (registeredOnFileLoad)
        {
            RawPlayback.OnFileLoaded -= RawPlayback_OnFileLoaded;
        }
    }

    void SaveChanges()
    {
        Debug.Log("Saving panel changes!");
        // Outside playback an edit is only logged and the filter is not marked dirty.
        if (IsPlayback())
            filterProvider.GetFilter().MarkDirty();
    }

    public void Remove()
    {
        if (IsPlayback())
        {
            // Remove takes the filter out of the current meta file's list, marks it dirty,
            // notifies listeners and then destroys the panel. Outside playback it does nothing.
            RawPlayback.currentMetaFile.filters.Remove(filterProvider.GetFilter());
            SaveChanges();
            RawPlayback.currentMetaFile.NotifyChange();

            Destroy(gameObject);
        }
    }

    public void ToggleVisibility(int state)
    {
        if (IsPlayback())
        {
            // A state of 0 makes the filter active and any other value deactivates it.
            filterProvider.GetFilter().active = state == 0;
            SaveChanges();
        }
    }

    public void ToggleExpand()
    {
        // Only the flag changes here; LateUpdate applies the new height on the next frame.
        expanded = !expanded;

        if (expanded)
        {
        }

    }

    void LateUpdate()
    {
        if (expanded)
        {
            float buildSize = 0;
            // The height is summed over the panel's active direct children. For example, a title
            // of 30 and a container of 200 give 230, and an inactive child adds nothing.
            for (int i = 0; i < rectTrans.childCount; i++)
            {
                // The cast requires every child to carry a RectTransform.
                RectTransform child = (RectTransform)rectTrans.GetChild(i);

                if (!child.gameObject.activeSelf)
                {
                    continue;
                }

                buildSize += child.rect.height;
            }

            rectTrans.sizeDelta = new Vector2(rectTrans.sizeDelta.x, buildSize);
        }
        else
        {
            float buildSize = 0;
            // When collapsed, the first three children are summed whether or not they are active,
            // so the panel needs at least three children.
            for (int i = 0; i < 3; i++)
            {
                RectTransform child = (RectTransform)rectTrans.GetChild(i);
                buildSize += child.rect.height;
            }

            rectTrans.sizeDelta = new Vector2(rectTrans.sizeDelta.x, buildSize);
        }
    }

    public void Apply()
    {

    }
}
}
