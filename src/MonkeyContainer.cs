/*
 * Holds a public array of monkey transforms and has no behavior.
 */
using UnityEngine;

public class MonkeyContainer : MonoBehaviour
{
    public Transform[] monkeys;
}
