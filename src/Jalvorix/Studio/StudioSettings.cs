/*
 * Serializable data holder with plain fields and defaults, plus the solution list that
 * SolutionManager.IsKnownSolution searches by path.
 */
using UnityEngine;
using System.Collections.Generic;
using Jalvorix.Smartsuit;
using Jalvorix.Studio;

namespace Jalvorix.Studio {
	[System.Serializable]
	public class StudioSettings {
		public float volume;
		public int portNumber = 14041;
		public int qualityLevel = 3;
		public bool autoQuality = true;
		public int floor = -1;
		public int poorDataDisplay = -1;
		public List<Solution> solutions = new List<Solution>();

	}
}
