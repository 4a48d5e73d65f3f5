/*
 * Adds a color variable asset that can be created from the Studio variables menu.
 */
using Jalvorix.Smartsuit.Commands;
using UnityEngine;

[CreateAssetMenu(
    fileName = "ColorVariable.Asset",
    menuName = "Studio/Variables/Color",
    order = 0)]
public class ColorVariable : Variable<Color> {
}
