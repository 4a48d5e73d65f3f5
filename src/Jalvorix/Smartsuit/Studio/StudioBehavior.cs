/*
 * Base MonoBehaviour for studio components that react to global studio events by overriding empty
 * virtual handlers. Start subscribes each handler to its event source only when
 * StudioBehaviorAcceptMethod accepts the handler's name. OnDestroy removes the same set under the
 * same checks, so the two lists must stay in step. The class also offers cached transform lookups,
 * shortcuts to singleton panels and managers, typed wrappers over SolutionSettingsManager, and
 * coroutine helpers that defer an action.
 */
using Jalvorix.Smartsuit.Networking;
using Jalvorix.Smartsuit.Studio.Filters;
using Jalvorix.Smartsuit.Usb;
using Jalvorix.Studio;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
	public class StudioBehavior : MemoryBehavior
	{
		#region public
		/// <summary>
		/// Cached on the first read of _Transform so later reads skip the transform property
		/// lookup.
		/// </summary>
		private Transform _transform;
		public Transform _Transform
		{
			get
			{
				if (!_transform)
				{
					_transform = transform;
				}
				return _transform;
			}
		}

		/// <summary>
		/// Cached on the first successful lookup; it stays null and is looked up again on each read
		/// while the object has no RectTransform.
		/// </summary>
		private RectTransform _rectTransform;
		public RectTransform _RectTransform
		{
			get
			{
				if (!_rectTransform)
				{
					_rectTransform = GetComponent<RectTransform>();
				}
				return _rectTransform;
			}
		}

		protected DataSource Sources { get { return DataSourceManager.I.sources; } }
		protected Notification ShowNotification(NotificationOptions options)
		{
			return NotificationManager.I.ShowNotification(options);
		}

		protected BodyDimensionsPanel Panel_BodyDimensions { get { return BodyDimensionsPanel.I; } }

		protected Jalvorix.Studio.ColorPicker Panel_ColorPicker { get { return Jalvorix.Studio.ColorPicker.I; } }

		protected UsbInterfacePanel Panel_UsbInterface { get { return UsbInterfacePanel.I; } }

		protected ExportPanel Panel_Export { get { return ExportPanel.I; } }

		protected FirmwareUpdateModal Panel_Firmware { get { return FirmwareUpdateModal.I; } }

		protected StudioVersionPanel _StudioVersionPanel { get { return StudioVersionPanel.I; } }

		protected DebugRecorderPanel Panel_DebugRecorder { get { return DebugRecorderPanel.I; } }

		protected ExplorerPanel Panel_Explorer { get { return ExplorerPanel.I; } }

		protected RecorderPanel Panel_RecorderTimeLine { get { return RecorderPanel.I; } }
		protected HeaderPanel Panel_Header { get { return HeaderPanel.I; } }

		public AdvancedPlaybackControlPanel Panel_AdvancedPlaybackControls { get { return AdvancedPlaybackControlPanel.I; } }

		public FilterMasterPanel Panel_FilterMaster { get { return FilterMasterPanel.I; } }

		/// <summary>
		/// Returns the manager's own list object, not a copy, so changes made through it change
		/// ActorsManager's list.
		/// </summary>
		protected static List<SmartsuitStudioActor> LiveAliveSuits { get { return ActorsManager.I.liveActors; } }

		protected static List<SmartsuitStudioActor> PlaybackAliveSuits { get { return ActorsManager.I.playbackActors; } }

		protected static List<DiagnosticsPanel> LiveDiagnosticsPanels { get { return DiagnosticsPanel.livePanels; } }

		/// <summary>
		/// The overload is chosen by the value's static type, so SetSetting(s, 1) stores an int
		/// while SetSetting(s, 1f) stores a float.
		/// </summary>
		protected void SetSetting(SolutionSettingsManager.Setting setting, string value)
		{
			SolutionSettingsManager.SetString(setting, value);
		}

		protected void SetSetting(SolutionSettingsManager.Setting setting, int value)
		{
			SolutionSettingsManager.SetInt(setting, value);
		}

		protected void SetSetting(SolutionSettingsManager.Setting setting, bool value)
		{
			SolutionSettingsManager.SetBool(setting, value);
		}

		protected void SetSetting(SolutionSettingsManager.Setting setting, float value)
		{
			SolutionSettingsManager.SetFloat(setting, value);
		}

		/// <summary>
		/// Dispatches on T and boxes the result through object to cast it back to T; only int,
		/// bool, string and float are supported, so GetSetting&lt;double&gt; throws UnityException.
		/// </summary>
		protected T GetSetting<T>(SolutionSettingsManager.Setting setting)
		{
			if (typeof(T) == typeof(int))
			{
				return (T)(object)SolutionSettingsManager.GetInt(setting);
			}
			else if (typeof(T) == typeof(bool))
			{
				return (T)(object)SolutionSettingsManager.GetBool(setting);
			}
			else if (typeof(T) == typeof(string))
			{
				return (T)(object)SolutionSettingsManager.GetString(setting);
			}
			else if (typeof(T) == typeof(float))
			{
				return (T)(object)SolutionSettingsManager.GetFloat(setting);
			}
			throw new UnityException("The requested type is not supported");
		}

		public bool HasSetting(SolutionSettingsManager.Setting setting)
		{
			return SolutionSettingsManager.HasSetting(setting);
		}

		/// <summary>
		/// The action runs from a coroutine on this behaviour, so it is dropped if the object is
		/// disabled or destroyed before the coroutine resumes.
		/// </summary>
		protected void ExecuteOnNextFrame(Action act)
		{
			StartCoroutine(OnNextFrame(act));
		}

		IEnumerator OnNextFrame(Action act)
		{
			// WaitForEndOfFrame resumes after the current frame has finished rendering, not after
			// a whole further frame.
			yield return new WaitForEndOfFrame();
			act();
		}

		#endregion

		#region bindings
		/// <summary>
		/// Hides the base Start; a subclass that hides it again must call base.Start, as
		/// StudioActorBehavior does, or none of these bindings are made.
		/// </summary>
		protected new void Start()
		{
			if (this.StudioBehaviorAcceptMethod("LateUpdateAnyway"))
			{
				// Each block subscribes only when StudioBehaviorAcceptMethod accepts the handler
				// name; the blocks below follow the same pattern with different event sources.
				StudioEngine.I.LateUpdateAnyway += new StudioEngine.StudioEngineDelegate(LateUpdateAnyway);
			}

			if (this.StudioBehaviorAcceptMethod("UpdateAnyway"))
			{
				StudioEngine.I.UpdateAnyway += new StudioEngine.StudioEngineDelegate(UpdateAnyway);
			}

			if (this.StudioBehaviorAcceptMethod("USB_OnGotConfiguration"))
			{
				HubInterface.OnGotConfiguration += new HubInterface.OnHubEvent(USB_OnGotConfiguration);
			}

			if (this.StudioBehaviorAcceptMethod("OnSuitData"))
			{
				SmartsuitReceiver.I.OnSuitData += new SmartsuitReceiver.OnSuitDataDel(OnSuitData);
			}

			if (this.StudioBehaviorAcceptMethod("OnSuitDataThreaded"))
			{
				SmartsuitReceiver.I.OnThreadedData += new UDPReceiver.ThreadedDel(OnSuitDataThreaded);
			}

			if (this.StudioBehaviorAcceptMethod("OnSettingChange"))
			{
				SolutionSettingsManager.OnSettingChange += new SolutionSettingsManager.OnSettingDel(OnSettingChange);
			}

			if (this.StudioBehaviorAcceptMethod("OnPlaybackFileLoaded"))
			{
				RawPlayback.OnFileLoaded += new RawPlayback.PlaybackEvent(OnPlaybackFileLoaded);
			}

			if (this.StudioBehaviorAcceptMethod("OnPlaybackFileUnloaded"))
			{
				RawPlayback.OnFileUnload += new RawPlayback.PlaybackEvent(OnPlaybackFileUnloaded);
			}

			if (this.StudioBehaviorAcceptMethod("OnFilterSelected"))
			{
				FilterTimeline.OnSelect += new FilterTimeline.FilterTimelineEvent(OnFilterSelected);
			}

			if (this.StudioBehaviorAcceptMethod("OnExplorerRowDelete"))
			{
				ExplorerRow.OnDelete += new ExplorerRow.ExplorerRowEvent(OnExplorerRowDelete);
			}

			if (this.StudioBehaviorAcceptMethod("OnMemorySettingChange"))
			{
				MemoryBehavior.OnMemorySettingEvent += new OfflineSettingDel(OnMemorySettingChange);
			}

			if (this.StudioBehaviorAcceptMethod("OnLiveFilterActivated"))
			{
				LiveFiltersManager.I.OnLiveFilterActivate += new LiveFiltersManager.LiveFiltersManagerDel(OnLiveFilterActivated);
			}

			if (this.StudioBehaviorAcceptMethod("OnLiveFilterDeactivated"))
			{
				LiveFiltersManager.I.OnLiveFilterDeactivate += new LiveFiltersManager.LiveFiltersManagerDel(OnLiveFilterDeactivated);
			}

			// This is not an event subscription, so OnDestroy has nothing to undo for it; the
			// coroutine simply stops if the behaviour is destroyed first.
			if (this.StudioBehaviorAcceptMethod("OnFirstFrame"))
			{
				this.StartCoroutine(OnFirstFrameEnum());
			}
		}

		/// <summary>
		/// Default handlers are empty; each one is called only if Start subscribed it.
		/// </summary>
		virtual protected void OnLiveFilterActivated(int index)
		{

		}

		virtual protected void OnLiveFilterDeactivated(int index)
		{

		}

		virtual protected void OnMemorySettingChange(StudioMemorySetting setting, object value)
		{

		}

		virtual protected void OnExplorerRowDelete(ExplorerRow row)
		{

		}

		virtual protected void OnFilterSelected(FilterTimeline timeline)
		{

		}

		virtual protected void OnPlaybackFileLoaded()
		{

		}

		virtual protected void OnPlaybackFileUnloaded()
		{

		}

		virtual protected void OnSettingChange(SolutionSettingsManager.Setting setting, object value)
		{

		}

		/// <summary>
		/// The parameters match UDPReceiver.ThreadedDel, passing on the raw packet bytes and the
		/// sender's endpoint.
		/// </summary>
		virtual protected void OnSuitDataThreaded(byte[] data, IPEndPoint point)
		{

		}

		virtual internal void OnSuitData(float timestamp, SuitDataState state, string suitName, byte[] data)
		{

		}

		virtual protected void USB_OnGotConfiguration()
		{

		}

		/// <summary>
		/// Each removal builds a new delegate, which still matches the one added in Start because
		/// delegate equality compares target and method; the checks must match Start so that every
		/// subscription added is also removed.
		/// </summary>
		protected new void OnDestroy()
		{
			if (this.StudioBehaviorAcceptMethod("LateUpdateAnyway"))
			{
				StudioEngine.I.LateUpdateAnyway -= new StudioEngine.StudioEngineDelegate(LateUpdateAnyway);
			}

			if (this.StudioBehaviorAcceptMethod("UpdateAnyway"))
			{
				StudioEngine.I.UpdateAnyway -= new StudioEngine.StudioEngineDelegate(UpdateAnyway);
			}

			if (this.StudioBehaviorAcceptMethod("USB_OnGotConfiguration"))
			{
				HubInterface.OnGotConfiguration -= new HubInterface.OnHubEvent(USB_OnGotConfiguration);
			}

			if (this.StudioBehaviorAcceptMethod("OnSuitData"))
			{
				SmartsuitReceiver.I.OnSuitData -= new SmartsuitReceiver.OnSuitDataDel(OnSuitData);
			}

			if (this.StudioBehaviorAcceptMethod("OnSuitDataThreaded"))
			{
				SmartsuitReceiver.I.OnThreadedData -= new UDPReceiver.ThreadedDel(OnSuitDataThreaded);
			}

			if (this.StudioBehaviorAcceptMethod("OnSettingChange"))
			{
				SolutionSettingsManager.OnSettingChange -= new SolutionSettingsManager.OnSettingDel(OnSettingChange);
			}

			if (this.StudioBehaviorAcceptMethod("OnPlaybackFileLoaded"))
			{
				RawPlayback.OnFileLoaded -= new RawPlayback.PlaybackEvent(OnPlaybackFileLoaded);
			}

			if (this.StudioBehaviorAcceptMethod("OnPlaybackFileUnloaded"))
			{
				RawPlayback.OnFileUnload -= new RawPlayback.PlaybackEvent(OnPlaybackFileUnloaded);
			}

			if (this.StudioBehaviorAcceptMethod("OnFilterSelected"))
			{
				FilterTimeline.OnSelect -= new FilterTimeline.FilterTimelineEvent(OnFilterSelected);
			}

			if (this.StudioBehaviorAcceptMethod("OnExplorerRowDelete"))
			{
				ExplorerRow.OnDelete -= new ExplorerRow.ExplorerRowEvent(OnExplorerRowDelete);
			}

			if (this.StudioBehaviorAcceptMethod("OnMemorySettingChange"))
			{
				MemoryBehavior.OnMemorySettingEvent -= new OfflineSettingDel(OnMemorySettingChange);
			}

			if (this.StudioBehaviorAcceptMethod("OnLiveFilterActivated"))
			{
				LiveFiltersManager.I.OnLiveFilterActivate -= new LiveFiltersManager.LiveFiltersManagerDel(OnLiveFilterActivated);
			}

			if (this.StudioBehaviorAcceptMethod("OnLiveFilterDeactivated"))
			{
				LiveFiltersManager.I.OnLiveFilterDeactivate -= new LiveFiltersManager.LiveFiltersManagerDel(OnLiveFilterDeactivated);
			}
		}
		#endregion

		#region non-mono-update
		/// <summary>
		/// Driven by StudioEngine's UpdateAnyway event once Start subscribes it, rather than by
		/// Unity's own Update message.
		/// </summary>
		virtual protected void UpdateAnyway()
		{

		}

		virtual protected void LateUpdateAnyway()
		{

		}

		IEnumerator OnFirstFrameEnum()
		{
			// yield return null waits one frame, so OnFirstFrame runs on the frame after Start
			// rather than inside it.
			yield return null;
			OnFirstFrame();
		}

		virtual protected void OnFirstFrame()
		{

		}
		#endregion

	}
}
