/*
 * Pairs hub network settings (LPRData) with UUID data in one value.
 */
using Jalvorix.Smartsuit.Networking;
using UnityEngine;

namespace Jalvorix.Smartsuit.Usb {
    public struct NetworkConfigurationCombined {
        public HubConfiguration.LPRData network;
        public HubConfiguration.UUIDData uuids;
    }
}
