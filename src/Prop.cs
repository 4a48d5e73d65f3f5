/*
 * Tags an object with a PropType, which Props uses to pick props.
 */
using UnityEngine;

public class Prop : MonoBehaviour
{
    public PropType propType;
}
