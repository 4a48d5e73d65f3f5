/*
 * Holds a style and an optional chain of base styles, merges attribute lists along that chain, and
 * looks up attributes by type, property and selector. getStyle puts each ancestor's attributes in
 * front of the ones collected so far, so inherited entries come before the child's.
 * TryGetAttribute lets later matching entries replace earlier ones, so the child's entries win
 * over inherited ones. propertyName classifies a property by its enum name.
 */
namespace Jalvorix
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public partial class TELRIDEX_StyleObject : ScriptableObject
    {
        public TELRIDEX_StyleObject BaseStyle;
        public List<TELRIDEX_Attribute> attributes;
        public TELRIDEX_Style style;

        public TELRIDEX_StyleObject()
        {
            this.attributes = new List<TELRIDEX_Attribute>();
            this.style = new TELRIDEX_Style(true);
        }

        public TELRIDEX_Style getStyle(TELRIDEX_Style _style)
        {
            // Without a base, the passed style comes back unchanged; this object's own style is
            // not added.
            if (this.BaseStyle == null)
            {
                return _style;
            }

            // Walks up the chain until it reaches null or loops back to this object. Example:
            // this→A→B yields B's attributes, then A's, then the passed ones.
            for (TELRIDEX_StyleObject base2 = this.BaseStyle; (base2 != null) && (base2 != this); base2 = base2.BaseStyle)
            {
                _style = this.combinedstyle(base2.style, _style);
            }

            return _style;
        }

        private TELRIDEX_Style combinedstyle(TELRIDEX_Style basestyle, TELRIDEX_Style childstyle)
        {
            // Base attributes come first and child attributes after; neither input is modified.
            List<TELRIDEX_Attribute> list = new List<TELRIDEX_Attribute>(basestyle.attributes);
            list.AddRange(childstyle.attributes);
            return new TELRIDEX_Style { attributes = list.ToArray() };
        }

        public static string propertyName(TELRIDEX_type type, TELRIDEX_property property)
        {
            string str = property.ToString();
            // The checks run in this order, so a name ending in Color counts as a colour even if
            // it starts with padding.
            if (str.EndsWith("Color"))
            {
                return "color";
            }
            else if (str.EndsWith("Font"))
            {
                return "font";
            }
            else if (str.EndsWith("Int") || str.StartsWith("padding") || str.StartsWith("spacing"))
            {
                return "number";
            }
            else if (str.EndsWith("Image") || str.EndsWith("Background"))
            {
                // RawImage takes an image; other types take a sprite.
                if (type == TELRIDEX_type.RawImage)
                {
                    return "image";
                }

                return "sprite";
            }
            else
            {
                return "text";
            }
        }

        public static bool TryGetAttribute(TELRIDEX_Style style, TELRIDEX_selector selector, TELRIDEX_property property, TELRIDEX_type type, out TELRIDEX_Attribute attribute)
        {
            int index = -1;
            bool foundPerfectMatch = false;
            bool found = false;
            // Only entries of the requested type count. An exact property and selector match is
            // kept, and only a later exact match can replace it.
            for (int i = 0; i < style.attributes.Length; i++)
            {
                if (style.attributes[i]._type == type)
                {
                    if (style.attributes[i]._property == property)
                    {
                        if (style.attributes[i]._selector == selector)
                        {
                            foundPerfectMatch = true;
                            found = true;
                            index = i;
                        }

                        // An entry with the same property and the Default selector serves until an
                        // exact match appears; a later such entry replaces an earlier one.
                        if (!foundPerfectMatch && style.attributes[i]._selector == TELRIDEX_selector.Default)
                        {
                            found = true;
                            index = i;
                        }
                    }
                    else if (!found && style.attributes[i]._property == TELRIDEX_property.Default)
                    {
                        // An entry for the Default property is a last resort, taken only while
                        // nothing has been found yet.
                        found = true;
                        index = i;
                    }
                }
            }

            // When nothing matches, the out value is element 0 and the method returns false. An
            // empty attributes array gives the default value instead.
            attribute = style.attributes.Length > 0 ? style.attributes[Mathf.Max(index, 0)] : default(TELRIDEX_Attribute);
            return index >= 0;
        }
    }
}
