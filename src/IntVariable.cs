/*
 * Int variable asset that can be created from the Studio/Variables/Int menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "IntVariable.Asset", menuName = "Studio/Variables/Int", order = 0)]
public class IntVariable : Variable<int>
{
}
