/*
 * String variable asset that can be created from the Studio/Variables/String menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "StringVariable.Asset", menuName = "Studio/Variables/String", order = 0)]
public class StringVariable : Variable<string> { }
