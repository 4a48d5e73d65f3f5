/*
 * Flips m_gameObject between active and inactive on toggleKey, based on its own activeSelf flag,
 * unless KeyState.KeyEdit is set.
 */
using Jalvorix;
using UnityEngine;

public class ToggleGameObject : MonoBehaviour
{
    public GameObject m_gameObject;
    public KeyCode toggleKey;
    // Update is called once per frame

    void Update()
    {
        if (!KeyState.KeyEdit && Input.GetKeyDown(toggleKey))
        {
            m_gameObject.SetActive(!m_gameObject.activeSelf);
        }
    }
}
