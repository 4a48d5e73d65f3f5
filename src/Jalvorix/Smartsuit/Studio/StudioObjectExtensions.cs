/*
 * Reflection helpers that report whether an object's runtime type overrides a non-public instance
 * method. They compare the type that declares the method with the type of its base definition.
 */
using System;
using System.Reflection;

namespace Jalvorix.Smartsuit.Studio
{
    public static class StudioObjectExtensions
    {
        public static bool HasMethod(this System.Object objectToCheck, string methodName, Type notType)
        {
            var methodInfo = objectToCheck.GetType().GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance);

            // The two types differ only when a subclass overrides the method, because the base
            // definition points at the first type that declared it.
            return methodInfo.GetBaseDefinition().DeclaringType != methodInfo.DeclaringType;
        }

        public static bool StudioBehaviorAcceptMethod(this System.Object objectToCheck, Type rootType, string method)
        {
            return objectToCheck.HasMethod(method, rootType);
        }

        public static bool StudioBehaviorAcceptMethod(this System.Object objectToCheck, string method)
        {
            return objectToCheck.HasMethod(method, null);
        }
    }
}
