/*
 * Serializable list of style attributes; the constructor ignores its argument and starts with an
 * empty, non-null array.
 */
using System;
using UnityEngine;
using Jalvorix;

using UnityEngine.UI;

using TMPro;
namespace Jalvorix
{
    [System.Serializable]
    public partial struct TELRIDEX_Style
    {
        public TELRIDEX_Attribute[] attributes;

        public TELRIDEX_Style(bool parameter)
        {
            attributes = new TELRIDEX_Attribute[] { };
        }
    }
}
