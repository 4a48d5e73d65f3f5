/*
 * Serializable, non-generic VariableReference subclass that pairs string values with
 * StringVariable assets.
 */
using UnityEngine;
[System.Serializable]
public class StringReference : VariableReference<string, StringVariable>
{

}
