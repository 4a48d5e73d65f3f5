/*
 * Tracks the three setup stages of a suit (body model, sensors and hub) and turns their flags into
 * a step number, a status message and an overall success flag. SuitDataState is a plain holder for
 * per-suit playback and body data.
 */
using System;
using UnityEngine;

namespace Jalvorix.Smartsuit {
	[Serializable]
	public struct InitializingState
	{
		public bool initializingBodyModel { get; internal set; }
		public bool initializingSensors { get; internal set; }
		public bool initializingHub { get; internal set; }
		public bool initializedBodyModelSuccess { get; internal set; }
		public bool initializedSensorsSuccess { get; internal set; }
		public bool initializedHubSuccess { get; internal set; }
		public float timestamp { get; internal set; }
		public int Step
		{
			get
			{
				// Earlier stages take priority: with sensors and hub both still in progress, Step
				// is 2.
				if (initializingBodyModel) return 1;
				if (initializingSensors) return 2;
				if (initializingHub) return 3;
				return 4;
			}
		}
		public bool Initializing
		{
			get
			{
				return initializingBodyModel || initializingSensors || initializingHub;
			}
		}
		public bool InitializedSuccessfully
		{
			get
			{
				// Requires that no stage is in progress and that all three success flags are set;
				// Status reports the first failed stage in the same order.
				return !Initializing && initializedBodyModelSuccess && initializedSensorsSuccess && initializedHubSuccess;
			}
		}
		public string Status
		{
			get
			{
				if (initializingBodyModel)
				{
					return "Getting body model";
				}
				if (initializingSensors)
				{
					return "Getting sensor info";
				}
				if (initializingHub)
				{
					return "Getting hub info";
				}
				if (!initializedBodyModelSuccess)
				{
					return "Failed to get Smartsuit info";
				}
				if (!initializedSensorsSuccess)
				{
					return "Failed to get sensor info";
				}
				if (!initializedHubSuccess)
				{
					return "Failed to get hub info";
				}
				return "Initialization completed.";
			}
		}
	}

	internal class SuitDataState
	{
		internal bool isPlayback;
		internal float playbackTime;
		internal int currentFrame;
		internal BodyModel bodyModel;
		internal string version;
		internal Vector3 hipPos;				   
    }
}
