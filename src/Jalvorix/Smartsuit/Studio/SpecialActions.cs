/*
 * Shows its game object only when SmartsuitStudioVersion.InsideJob is true.
 */
using Jalvorix.Studio;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
	public class SpecialActions : MonoBehaviour
	{
		void Awake()
		{
			gameObject.SetActive(SmartsuitStudioVersion.InsideJob);
		}
	}
}
