/*
 * Serializable field type that can hold a color directly or point to a shared ColorVariable asset.
 */
using System;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

[Serializable]
public class ColorReference : VariableReference<Color, ColorVariable> {
}
