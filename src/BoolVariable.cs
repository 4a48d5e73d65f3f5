/*
 * Bool variable asset, created from the Studio/Variables/Bool menu, whose Toggle inverts Value.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BoolVariable.Asset", menuName = "Studio/Variables/Bool", order = 0)]
public class BoolVariable : Variable<bool>
{
    public void Toggle() { Value = !Value; }
}
