using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    [RequireComponent(typeof(UnityEngine.UI.Button))]
    public class OpenPanelGeneric : MonoBehaviour
    {
        public string panelName;


        // Use this for initialization
        void Start()
        {
            Button b = GetComponent<Button>();

            b.onClick.AddListener(OpenPanel);
          
        }

        void OpenPanel()
        {
            // Type.GetType needs an assembly-qualified name unless the type is in the calling
            // assembly or mscorlib.
            Type panelType = Type.GetType(panelName);
            MethodInfo[] info = panelType.GetMethods();
            MethodInfo show = null;
            // If several methods match, the last one found is used.
            foreach (MethodInfo method in info)
            {
                if (method.Name == "ShowPanel" && method.GetParameters().Length == 0)
                {
                    show = method;
                }
            }
            FieldInfo instance = panelType.GetField("I");
            Jalvorix.Studio.StudioPanel thisPanel = (Jalvorix.Studio.StudioPanel)instance.GetValue(null);
            show.Invoke(thisPanel,new object[] {});
        }
    }
}
