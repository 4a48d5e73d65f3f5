/*
 * Float variable asset that can be created from the Studio/Variables/Float menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "FloatVariable.Asset", menuName = "Studio/Variables/Float", order = 0)]
public class FloatVariable : Variable<float> { }
