/*
 * Declares an exception type that adds no members of its own and passes each constructor's
 * arguments straight to System.Exception.
 */
using UnityEngine;
using TMPro;

namespace Jalvorix.Smartsuit.Studio
{
    public class DropdownItemExtensionException : System.Exception
    {
        public DropdownItemExtensionException() : base() { }
        public DropdownItemExtensionException(string message) : base(message) { }
        public DropdownItemExtensionException(string message, System.Exception inner) : base(message, inner) { }
    }

}
