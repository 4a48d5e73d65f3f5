/*
 * Empty MonoBehaviour whose Start and Update hooks do nothing.
 */
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters.Test {
    public class FilterTest : MonoBehaviour {

        void Start() {

        }

        void Update() {

        }
    }
}
