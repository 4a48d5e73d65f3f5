/*
 * Adds no members: a plain Selectable subclass usable as its own component type.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TextSelectable : Selectable
{
}
