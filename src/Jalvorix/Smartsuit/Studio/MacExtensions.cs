/*
 * Declares a MonoBehaviour with minimum width and height settings, a static map from menu names to
 * actions and a static string handler, and no methods.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using Jalvorix.Smartsuit.Studio;

namespace Jalvorix.Smartsuit.Studio
{
    public class MacExtensions : MonoBehaviour
    {
        public int minWidth;
        public int minHeight;

        private static Dictionary<string, System.Action> menuToAction = new Dictionary<string, System.Action>();

        private static System.Action<string> handler;

        int c;
    }
}
