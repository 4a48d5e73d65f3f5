/*
 * Data for a menu: a named item holding options, each with a name and a handler.
 */
using System;

namespace Jalvorix.Smartsuit.Studio {
    public struct MacMenuItem {
        public string name;
        public MacMenuOption[] options;
    }

    public struct MacMenuOption {
        public string name;
        public Action handle;
    }
}
