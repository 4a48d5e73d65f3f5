/*
 * Invokes a named public method on a component that is found by its type name, resolving both
 * through reflection at call time.
 */
using System.Reflection;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [System.Serializable]
    public class GenericAction
    {
        public string component;
        public string method;

        public void Execute()
        {
            if (string.IsNullOrEmpty(component)) { return; }

            var mInfo = GetMethod();
            // GetComponent runs only after the method has resolved, which also means the type name
            // resolved, so the type passed to FindObjectsOfTypeAll is never null here.
            var mComp = mInfo != null ? GetComponent() : null;

            if (mInfo != null && mComp != null)
            {
                mInfo.Invoke(mComp, null);
            }
        }

        public MethodInfo GetMethod()
        {
            var componentType = System.Type.GetType(component);
            return componentType?.GetMethod(method);
        }
        public Component GetComponent()
        {
            var componentType = System.Type.GetType(component);
            var comps = Resources.FindObjectsOfTypeAll(componentType) as Component[];
            
            foreach (Component c in comps)
            {
                // Skips prefab assets and objects outside loaded scenes; the first match wins.
                if (c.gameObject.scene.isLoaded)
                {
                    return c;
                }
            }
            return null;
        }
    }
}
