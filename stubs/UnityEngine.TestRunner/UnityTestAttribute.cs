// Stands in for Unity's test runner attribute: marks a test that runs as a coroutine over frames (no runner here).
using System;

namespace UnityEngine.TestTools
{
    [AttributeUsage(AttributeTargets.Method)]
    public class UnityTestAttribute : Attribute { }
}
