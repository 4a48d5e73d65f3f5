/*
 * Variable asset that holds a uint, created from the Studio/Variables/Uint menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UintVariable.Asset", menuName = "Studio/Variables/Uint", order = 0)]
public class UIntVariable : Variable<uint> { }
