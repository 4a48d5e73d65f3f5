/*
 * Empty MonoBehaviour that adds no fields or behavior of its own.
 */
using UnityEngine;

namespace Jalvorix.Studio{
	public class StudioWindow : MonoBehaviour {
	}
}
