/*
 * Serializable style entry that pairs a selector, a type and a property with one slot for each
 * kind of value it can carry.
 */
using System;
using UnityEngine;

using UnityEngine.UI;

using TMPro;

namespace Jalvorix
{
    [System.Serializable]
    public partial struct TELRIDEX_Attribute
    {
        public TELRIDEX_selector _selector;
        public TELRIDEX_type _type;
        public TELRIDEX_property _property;
        public string text;
        public Texture image;
        public Sprite sprite;
        public Color color;
        public float number;
        public Font font;
        public UnityEngine.Object obj;

        /// <summary>
        /// The bool argument is not read; the constructor sets match-all selector and type, the
        /// default property, white colour, empty text and no assets.
        /// </summary>
        public TELRIDEX_Attribute(bool parameter)
        {
            _selector = TELRIDEX_selector.All;
            _type = TELRIDEX_type.All;
            _property = TELRIDEX_property.Default;
            text = string.Empty;
            image = null;
            sprite = null;
            color = Color.white;
            number = 0;
            font = null;
            obj = null;
        }

    }
}
