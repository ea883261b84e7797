/*
 * Runs a transfer from a source device to a target device behind a modal transfer sheet. Start
 * builds an ordered task list from the option flags, fills the view, and queues a thread-pool
 * worker. The main thread then runs a modal loop on the connect window, and Start returns
 * _exitCode once that loop stops. The worker prepares the tasks, checks target free space on the
 * main thread, then runs each task in turn. Shared state lives in _state and _taskSucceeded, and
 * every view update is sent back to the main thread. Cleanup removes the event handlers when the
 * transfer window closes or Cancel is called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using MonoMac.AppKit;
using MonoMac.Foundation;
using WMM.Device;
using A;
using MobileTrans.UI;

namespace MobileTrans
{
	/// <summary>
	/// Runs the transfer tasks between a source and a target device.
	/// </summary>
	public class DeviceToDeviceMediator : NSObject, GII
	{
		// Target device.
		private CBI _targetDevice;
		// Source device.
		private CBI _sourceDevice;
		/// <summary>
		/// Copied from options.GB. When true, HasEnoughSpace adds each task's CB size to the
		/// target's free space before comparing.
		/// </summary>
		private bool _isClearData;
		private FGI _options;
		/// <summary>
		/// int.MaxValue means no limit. Any other value makes IsLimited true, which keeps only the
		/// AII task and skips the preparation and space check in PrepareTransfer.
		/// </summary>
		private int _transferLimit;
		/// <summary>
		/// Environment.TickCount taken in Start. Cleanup subtracts it to log the elapsed whole
		/// minutes.
		/// </summary>
		private int _startTick;
		/// <summary>
		/// The device operation the worker is waiting on, kept here so Stop on another thread can
		/// reach it. It is cleared after each wait.
		/// </summary>
		private AGK _currentOperation;
		private HII _state;
		private bool _isFinished;
		private bool _isRunning;
		/// <summary>
		/// Written by the worker around each task and cleared from the main thread by
		/// OnItemStateChanged when an item fails.
		/// </summary>
		private bool _taskSucceeded;
		private bool _isStopped;
		/// <summary>
		/// Target bytes still free for reservations. It is long.MaxValue when target storage could
		/// not be synced, which makes every reservation smaller than that succeed.
		/// </summary>
		private long _availableSpace;
		/// <summary>
		/// Makes NotifyLowSpace post to the main thread at most once per mediator.
		/// </summary>
		private bool _lowSpaceNotified;
		/// <summary>
		/// While true, OnDeviceActionRequested cancels action kind 2 and records it. RunTasks
		/// clears it after a run that was not canceled.
		/// </summary>
		private bool _deferDeviceActions = true;
		private IList<SII> _tasks;
		/// <summary>
		/// BuildTasks always overwrites this with the summed task weights.
		/// </summary>
		private int _progressTotal = 100;
		private string _progressTag;
		private Transface _view;
		/// <summary>
		/// Sum of the weights of all added tasks. ReportProgress divides _completedSteps by it to
		/// get the progress fraction.
		/// </summary>
		private int _totalSteps;
		private int _completedSteps;
		/// <summary>
		/// Value returned by Start: 1 when FinishOnMainThread runs without Stop, 0 after Stop or a
		/// failed free-space check.
		/// </summary>
		private int _exitCode;
		/// <summary>
		/// Static, so it keeps counting across mediators. BuildTasks adds one and AddTask adds
		/// weight plus one, giving each task its own id range. For example, from 0 BuildTasks makes
		/// it 1, a weight-5 task is created with id 1, and the next task gets id 7.
		/// </summary>
		private static int _nextTaskId;
		/// <summary>
		/// Set when a progress event with the matching ProgressTag shows the busy state. The next
		/// progress event from another content kind restores the normal state and clears it.
		/// </summary>
		private bool _showingBusy;
		/// <summary>
		/// Set when a device action of kind 2 was cancelled during the transfer. RunTasks performs
		/// that action afterwards, or Cleanup reconnects the target.
		/// </summary>
		private bool _hasDeferredAction;

		/// <summary>
		/// Passed to the view's TransferWillStart in SetupView.
		/// </summary>
		public TransMode ViewOptions;

		/// <summary>
		/// Maps an item's error message key to a known error code. ShowItemError falls back to
		/// showing the raw message when the key is not in this table.
		/// </summary>
		private static readonly Dictionary<string, KnowedTaskErrorCode> ErrorCodes = new Dictionary<string, KnowedTaskErrorCode>(17)
		{
			{ MKI.I(16167), KnowedTaskErrorCode.kKnowedTaskErrorCode_FileError },
			{ MKI.I(16214), KnowedTaskErrorCode.kKnowedTaskErrorCode_NoSpace },
			{ MKI.I(11363), KnowedTaskErrorCode.kKnowedTaskErrorCode_MissComponent },
			{ MKI.I(11445), KnowedTaskErrorCode.kKnowedTaskErrorCode_ContainerError },
			{ MKI.I(11541), KnowedTaskErrorCode.kKnowedTaskErrorCode_OlderSDK },
			{ MKI.I(11627), KnowedTaskErrorCode.kKnowedTaskErrorCode_SharedUserIncompatible },
			{ MKI.I(11731), KnowedTaskErrorCode.kKnowedTaskErrorCode_Dexpot },
			{ MKI.I(11855), KnowedTaskErrorCode.kKnowedTaskErrorCode_AlreadyExists },
			{ MKI.I(11943), KnowedTaskErrorCode.kKnowedTaskErrorCode_ConflictingProvider },
			{ MKI.I(12021), KnowedTaskErrorCode.kKnowedTaskErrorCode_InconsistentCertificates },
			{ MKI.I(12127), KnowedTaskErrorCode.kKnowedTaskErrorCode_MainfestMalformed },
			{ MKI.I(12255), KnowedTaskErrorCode.kKnowedTaskErrorCode_UnexpectedException },
			{ MKI.I(12379), KnowedTaskErrorCode.kKnowedTaskErrorCode_NoCertificates },
			{ MKI.I(12493), KnowedTaskErrorCode.kKnowedTaskErrorCode_UpdateIncompatible },
			{ MKI.I(12601), KnowedTaskErrorCode.kKnowedTaskErrorCode_InstallFailed_InvalidAPK },
			{ MKI.I(12707), KnowedTaskErrorCode.kKnowedTaskErrorCode_InstallFailed_MediaUnavilable },
			{ MKI.I(12831), KnowedTaskErrorCode.kKnowedTaskErrorCode_NotSupportCopy }
		};

		/// <summary>
		/// options must not be null because options.GB is read at once. Device logging and the
		/// event subscriptions happen only when both devices are non-null, while RecordLastUse
		/// always runs.
		/// </summary>
		public DeviceToDeviceMediator(CBI target, CBI source, FGI options, int transferLimit, Transface view)
		{
			using (new NSAutoreleasePool())
			{
				_targetDevice = target;
				_sourceDevice = source;
				_isClearData = options.GB;
				_options = options;
				_tasks = new List<SII>();
				_transferLimit = transferLimit;
				_view = view;
				if (target != null && source != null)
				{
					CJI.Z(MKI.I(16910), string.Concat(source.SC.Manufacturer.ToLower(), MKI.I(3616), source.SC.Model.ToLower()));
					CJI.Z(MKI.I(16933), string.Concat(target.SC.Manufacturer.ToLower(), MKI.I(3616), target.SC.Model.ToLower()));
					CJI.Z(MKI.I(16966), string.Concat(new string[]
					{
						source.SC.Manufacturer.ToLower(),
						MKI.I(3616),
						source.SC.Model.ToLower(),
						MKI.I(17003),
						target.SC.Manufacturer.ToLower(),
						MKI.I(3616),
						target.SC.Model.ToLower()
					}));
					// These three subscriptions are removed again in Cleanup.
					target.FC.RD += OnDeviceActionRequested;
					target.FC.QD += OnTargetDisconnected;
					source.FC.QD += OnSourceDisconnected;
				}
				RecordLastUse();
			}
		}

		/// <summary>
		/// Logs the whole days since the stored last-use time, then stores the current time. A
		/// stored time 3 days and 5 hours ago logs 3. A time in the future gives negative days and
		/// is not logged.
		/// </summary>
		private void RecordLastUse()
		{
			DateTime lastUseTime = TransPreferences.Instance.ConnectionStats.LastPingedTime;
			TimeSpan elapsed = DateTime.Now - lastUseTime;
			if (elapsed.Days >= 0)
			{
				CJI.Z(MKI.I(13754), elapsed.Days.ToString());
			}
			TransPreferences.Instance.ConnectionStats.LastPingedTime = DateTime.Now;
		}

		/// <summary>
		/// Can run twice, from Cancel and again from the window closing. Removing a handler that is
		/// no longer attached is harmless in C#.
		/// </summary>
		private void Cleanup()
		{
			using (new NSAutoreleasePool())
			{
				LII.StateChanged -= OnItemStateChanged;
				if (_targetDevice != null)
				{
					_targetDevice.FC.RD -= OnDeviceActionRequested;
					_targetDevice.FC.QD -= OnTargetDisconnected;
				}
				if (_sourceDevice != null)
				{
					_sourceDevice.FC.QD -= OnSourceDisconnected;
				}
				int tick = Environment.TickCount;
				// TickCount is in milliseconds, so 150000 ms gives 150 seconds and then 2 whole
				// minutes.
				int minutes = (tick - _startTick) / 1000 / 60;
				CJI.Z(MKI.I(13771), OJI.I((long)minutes, 10L));
			}
			// A device action held back by OnDeviceActionRequested that RunTasks never performed
			// is followed here by a new connect on the target.
			if (_hasDeferredAction)
			{
				_targetDevice.FC.BeginConnect(ConnectPurpose.Transfer, IntPtr.Zero, ConnectFlags.None, null, null);
			}
		}

		private void OnSourceDisconnected(object sender, EventArgs e)
		{
			using (new NSAutoreleasePool())
			{
				if (_sourceDevice != null)
				{
					CJI.Z(MKI.I(13790), string.Concat(_sourceDevice.SC.Manufacturer, MKI.I(3616), _sourceDevice.SC.Model));
				}
			}
		}

		private void OnTargetDisconnected(object sender, EventArgs e)
		{
			using (new NSAutoreleasePool())
			{
				if (_targetDevice != null)
				{
					CJI.Z(MKI.I(13790), string.Concat(_targetDevice.SC.Manufacturer, MKI.I(3616), _targetDevice.SC.Model));
				}
			}
		}

		/// <summary>
		/// Only action kind 2 is held back. Setting Cancel keeps it from running now, and the flag
		/// lets it run later.
		/// </summary>
		private void OnDeviceActionRequested(object sender, EWD e)
		{
			if (_deferDeviceActions && e.I == (FWD)2)
			{
				_hasDeferredAction = true;
				e.Cancel = true;
			}
		}

		private bool IsLimited()
		{
			return _transferLimit != int.MaxValue;
		}

		/// <summary>
		/// Only a pending or running transfer becomes canceled, so a completed or failed state is
		/// kept. Cleanup then detaches the handlers.
		/// </summary>
		public void Cancel()
		{
			HII state = _state;
			if (state == HII.I || state == HII.Z)
			{
				_state = HII.CB;
			}
			Cleanup();
		}

		/// <summary>
		/// May be called while the worker is waiting on _currentOperation. Unlike Cancel it does
		/// not call Cleanup, so the handlers stay until the window closes. _isStopped makes
		/// FinishOnMainThread show the canceled state and leave _exitCode at 0.
		/// </summary>
		public void Stop()
		{
			HII state = _state;
			if (state == HII.I || state == HII.Z)
			{
				_state = HII.CB;
			}
			CJI.BB(MKI.I(13821), MKI.I(13844));
			AGK operation = _currentOperation;
			if (operation != null)
			{
				operation.AB();
				operation.BE();
			}
			foreach (SII task in _tasks)
			{
				task.FB();
			}
			_isStopped = true;
			_exitCode = 0;
		}

		/// <summary>
		/// BuildTasks must run before SetupView so the view receives every group and item. The
		/// worker is queued only when BuildTasks left the state at I; with zero total weight it
		/// calls Cancel instead.
		/// </summary>
		public int Start()
		{
			FJI.I(false);
			_startTick = Environment.TickCount;
			BuildTasks();
			SetupView();
			if (_state == HII.I)
			{
				ThreadPool.QueueUserWorkItem(new WaitCallback(TransferWorker), null);
			}
			// Subscribed before the sheet opens so that closing the window ends the sheet and runs
			// Cleanup.
			_view.TransferWindow.WillClose += TransferWindowWillClose;
			// The sheet's completion handler calls StopModal. That ends RunModalForWindow on the
			// next line and lets Start return _exitCode.
			NSApplication.SharedApplication.BeginSheet(_view.TransferWindow, _view.ConnectWindow, () => NSApplication.SharedApplication.StopModal());
			NSApplication.SharedApplication.RunModalForWindow(_view.ConnectWindow);
			Console.WriteLine(MKI.I(13875));
			_view.TransferWindow.WillClose -= TransferWindowWillClose;
			return _exitCode;
		}

		/// <summary>
		/// Each task is constructed with the current _nextTaskId before AddTask advances it past
		/// the task's weight.
		/// </summary>
		private void AddTask(SII task)
		{
			_totalSteps += task.Weight;
			_nextTaskId = _nextTaskId + task.Weight + 1;
			task.ProgressChanged += OnTaskProgressChanged;
			_tasks.Add(task);
		}

		/// <summary>
		/// The order of AddTask calls here decides the order in which RunTasks executes the tasks.
		/// </summary>
		private void BuildTasks()
		{
			_totalSteps = 0;
			_completedSteps = 0;
			_nextTaskId++;
			try
			{
				LII.StateChanged += OnItemStateChanged;
				FGI options = _options;
				if (options.I)
				{
					AddTask(new AII(_nextTaskId, _sourceDevice, _targetDevice, this, _transferLimit, IsLimited()));
				}
				// A limited transfer keeps at most the AII task and returns early. The finally
				// block still sets _progressTotal.
				if (IsLimited())
				{
					Console.WriteLine(MKI.I(13918));
					return;
				}
				SII appTask = null;
				if (options.AB)
				{
					appTask = new ZII(_nextTaskId, _sourceDevice, _targetDevice, this);
					AddTask(appTask);
				}
				if (options.Z)
				{
					AddTask(new YHI(_nextTaskId, _sourceDevice, _targetDevice, this));
				}
				if (options.BB)
				{
					AddTask(new ZHI(_nextTaskId, _sourceDevice, _targetDevice, this));
				}
				if (options.CB)
				{
					AddTask(new WHI(_nextTaskId, _sourceDevice, _targetDevice, this));
				}
				// When both DB and FB are set and the target is iOS, the order is XHI, AJI, XII.
				// Otherwise it is XII, XHI, AJI. Inside this branch the DB and FB checks always
				// pass.
				if (options.DB && options.FB && _targetDevice.SC != null && _targetDevice.SC.KU == TUD.Ios)
				{
					if (options.EB)
					{
						AddTask(new XHI(_nextTaskId, _sourceDevice, _targetDevice, this));
					}
					if (options.FB)
					{
						AddTask(new AJI(_nextTaskId, _sourceDevice, _targetDevice, this));
					}
					if (options.DB)
					{
						AddTask(new XII(_nextTaskId, _sourceDevice, _targetDevice, this));
					}
				}
				else
				{
					if (options.DB)
					{
						AddTask(new XII(_nextTaskId, _sourceDevice, _targetDevice, this));
					}
					if (options.EB)
					{
						AddTask(new XHI(_nextTaskId, _sourceDevice, _targetDevice, this));
					}
					if (options.FB)
					{
						AddTask(new AJI(_nextTaskId, _sourceDevice, _targetDevice, this));
					}
				}
				// Messages go last on an Android target.
				if (appTask != null && _targetDevice.SC.KU == TUD.Android)
				{
					// Removing and re-adding moves the task from its place to the end of the list.
					_tasks.Remove(appTask);
					_tasks.Add(appTask);
				}
				if (_totalSteps > 0)
				{
					_progressTotal = _totalSteps;
				}
				else
				{
					// With no weight to transfer the state becomes canceled, so Start does not
					// queue the worker.
					Cancel();
				}
			}
			finally
			{
				// Runs on the early return as well, so _progressTotal always ends equal to
				// _totalSteps.
				_progressTotal = _totalSteps;
			}
		}

		/// <summary>
		/// Adds one view group per task keyed by the task's hf value, one row per item keyed by its
		/// Id, and sets every group to Waiting.
		/// </summary>
		private void SetupView()
		{
			_view.TransferWillStart(ViewOptions);
			foreach (SII task in _tasks)
			{
				_view.AddTransferGroup(task.hf, task.hp, task.Weight);
				foreach (LII item in task.Items)
				{
					_view.AddTransferTask(item.Id, item.Title, task.hf);
				}
				_view.SetGroupState(task.hf, TransferGroupState.kTransferGroupState_Waiting);
			}
			_view.TransferDidStart();
			_view.SetTranferState(TransferState.kTransferState_Normal);
		}

		/// <summary>
		/// Counts playlists by kind and tracks by media type over all sources. A track listed in
		/// several playlists is counted once per playlist.
		/// </summary>
		private void RecordMediaStatistics()
		{
			string key = MKI.I(13947);
			int normalCount = 0;
			int smartCount = 0;
			int folderCount = 0;
			int audiobookCount = 0;
			int podcastCount = 0;
			int videoCount = 0;
			int tvShowCount = 0;
			int musicCount = 0;
			int otherCount = 0;
			if (_sourceDevice.MediaLibrary != null)
			{
				if (_sourceDevice.MediaLibrary.Count > 0)
				{
					foreach (MediaSource mediaSource in _sourceDevice.MediaLibrary.Sources)
					{
						foreach (Playlist playlist in mediaSource.Playlists)
						{
							switch (playlist.Kind)
							{
								case PlaylistKind.Normal:
									normalCount++;
									break;
								case PlaylistKind.Smart:
									smartCount++;
									break;
								case PlaylistKind.Folder:
									folderCount++;
									break;
							}
							foreach (Track track in playlist.Tracks)
							{
								switch (track.MediaType)
								{
									case MediaType.Audiobook:
										audiobookCount++;
										break;
									case MediaType.Podcast:
										podcastCount++;
										break;
									case MediaType.Video:
										videoCount++;
										break;
									case MediaType.TVShow:
										tvShowCount++;
										break;
									case MediaType.Music:
										musicCount++;
										break;
									case MediaType.Unknown:
										otherCount++;
										break;
								}
							}
						}
					}
				}
			}
			if (_sourceDevice.SC.KU == TUD.Android)
			{
				int playlistCount = 0;
				// For an Android source the folder count is reported when nonzero, else the smart
				// count. For example, folder 0, smart 2 and normal 5 reports 2 and 5.
				if (folderCount != 0)
				{
					playlistCount = folderCount;
				}
				else
				{
					playlistCount = smartCount;
				}
				CJI.Z(key, string.Format(MKI.I(13962), playlistCount, normalCount));
			}
			else
			{
				CJI.Z(key, string.Format(MKI.I(13999), smartCount, normalCount));
			}
			CJI.Z(MKI.I(14026), string.Format(MKI.I(14053), audiobookCount, podcastCount, videoCount, tvShowCount, musicCount, otherCount));
		}

		/// <summary>
		/// The checks are separate ifs, so a later match overwrites an earlier one. A WHI task sets
		/// nothing and logs nothing.
		/// </summary>
		private void RecordTaskResult(SII task, bool succeeded)
		{
			string category = string.Empty;
			string result = string.Empty;
			if (task is AII)
			{
				category = MKI.I(14162);
				result = succeeded ? MKI.I(14201) : MKI.I(14242);
			}
			if (task is XII)
			{
				category = MKI.I(14281);
				result = succeeded ? MKI.I(14310) : MKI.I(14341);
			}
			if (task is YHI)
			{
				category = MKI.I(14370);
				result = succeeded ? MKI.I(14403) : MKI.I(14438);
			}
			if (task is ZHI)
			{
				category = MKI.I(14471);
				result = succeeded ? MKI.I(14504) : MKI.I(14539);
			}
			if (task is ZII)
			{
				category = MKI.I(14572);
				result = succeeded ? MKI.I(14605) : MKI.I(14640);
			}
			if (task is XHI)
			{
				category = MKI.I(14673);
				result = succeeded ? MKI.I(14710) : MKI.I(14749);
			}
			if (task is AJI)
			{
				category = MKI.I(14786);
				result = succeeded ? MKI.I(14817) : MKI.I(14850);
			}
			if (!string.IsNullOrEmpty(category) && !string.IsNullOrEmpty(result))
			{
				CJI.BB(category, result);
			}
		}

		private void TransferWorker(object state)
		{
			using (new NSAutoreleasePool())
			{
				_isRunning = true;
				if (_state == HII.I)
				{
					_state = HII.Z;
				}
				if (PrepareTransfer() != 0)
				{
					_state = HII.I;
					return;
				}
				RunTasks();
			}
		}

		/// <summary>
		/// Does nothing unless the target's SC implements ITransferPeer. The prepare operation is
		/// waited on in place and kept in _currentOperation meanwhile so Stop can reach it.
		/// </summary>
		private void PrepareTarget()
		{
			ITransferPeer peer = _targetDevice.SC as ITransferPeer;
			if (peer != null)
			{
				peer.SetPeer(_sourceDevice.SC);
				IPreparable preparable = _targetDevice.SC as IPreparable;
				if (preparable != null)
				{
					_currentOperation = preparable.BeginPrepare(null, null);
					if (_currentOperation != null)
					{
						_currentOperation.BE();
					}
					_currentOperation = null;
				}
			}
		}

		/// <summary>
		/// The test is on the whole transfer's state, not on the task, so either every task is
		/// marked or none is. Items not already in state FB are set to DB.
		/// </summary>
		private void MarkCanceled()
		{
			foreach (SII task in _tasks)
			{
				if (!IsTransferCanceled && !IsFailed)
				{
					continue;
				}
				task.HB = TII.I;
				Console.WriteLine(string.Format(MKI.I(14881), IsTransferCanceled, IsFailed, _isStopped));
				BJI.I(string.Format(MKI.I(14998), IsTransferCanceled, IsFailed));
				foreach (LII item in task.Items)
				{
					if (item.Z != MII.FB)
					{
						item.Z = MII.DB;
					}
				}
			}
		}

		private void RunTasks()
		{
			// Canceled before any task ran: the tasks end in state EB and the view is finished at
			// once.
			if (IsTransferCanceled)
			{
				MarkCanceled();
				_state = HII.CB;
				LII.StateChanged -= OnItemStateChanged;
				foreach (SII task in _tasks)
				{
					task.HB = TII.EB;
				}
				FinishOnMainThread(true);
				return;
			}
			bool allSucceeded = true;
			bool partlySucceeded = false;
			string result;
			string sourcePlatform = _sourceDevice.SC.KU.ToString();
			string targetPlatform = _targetDevice.SC.KU.ToString();
			GKI.ka.I(MKI.I(15073), MKI.I(15100), string.Concat(sourcePlatform, MKI.I(15129), targetPlatform), null);
			IosTransferDevice pausedTarget = null;
			// Sync services are paused only when bit 24 (value 16777216) of the target's DB flags
			// is set and the target is an IosTransferDevice. The finally block resumes them.
			if (((int)_targetDevice.DB & 16777216) == 16777216)
			{
				pausedTarget = _targetDevice as IosTransferDevice;
				if (pausedTarget != null)
				{
					SyncServices.Pause(pausedTarget);
				}
			}
			try
			{
				PrepareTarget();
				foreach (SII task in _tasks)
				{
					result = string.Empty;
					if (!IsTransferCanceled && !IsFailed)
					{
						// Both devices must be connected. A failed connection that was not a
						// cancel marks the transfer failed, which skips execution of this task and
						// every later one.
						bool connected = EnsureConnected(_sourceDevice) && EnsureConnected(_targetDevice);
						if (!connected && !IsTransferCanceled)
						{
							_state = HII.BB;
						}
					}
					// The group is shown as transferring even when the task is then skipped.
					SetCategoryState(task.hf, TransferGroupState.kTransferGroupState_Transfering);
					if (!IsTransferCanceled && !IsFailed)
					{
						// This is set to true before Execute. OnItemStateChanged clears it from
						// the main thread when any item fails, and Execute's result keeps that.
						_taskSucceeded = true;
						try
						{
							VPK.I(string.Format(MKI.I(15138), task.Name), UPK.Info);
							Stopwatch watch = Stopwatch.StartNew();
							// task.AB() is evaluated first, so it runs even when an item already
							// failed. The result is combined with the flag so an item failure is
							// not lost.
							_taskSucceeded = task.AB() && _taskSucceeded;
							watch.Stop();
							VPK.I(string.Format(MKI.I(15175), task.Name, watch.Elapsed.ToString(MKI.I(15266)), task.IB, FJI.BB(task.hq, 1024L)), UPK.Info);
							if (_taskSucceeded)
							{
								task.HB = TII.DB;
							}
							else
							{
								task.HB = TII.EB;
							}
							RecordTaskResult(task, _taskSucceeded);
							// Media statistics are recorded only after an XII task and only for an
							// iOS or Android source.
							if (task is XII)
							{
								if (_sourceDevice.SC.KU == TUD.Ios || _sourceDevice.SC.KU == TUD.Android)
								{
									RecordMediaStatistics();
								}
							}
						}
						catch (Exception ex)
						{
							// A task that throws before it has finished is failed.
							if (task.HB != TII.DB)
							{
								task.HB = TII.EB;
							}
							// A task's exception is logged but does not change _state, so later
							// tasks still run.
							CJI.AB(MKI.I(15287), task.Name + ex.Message);
							if (_sourceDevice != null && _targetDevice.SC != null && _sourceDevice.SC != null)
							{
								string systemInfo = string.Format(MKI.I(15322), TransUtils.MacOSXVersionMajor(), TransUtils.MacOSXVersionMinor(), TransUtils.MacOSXVersionBugFix());
								CJI.Z(MKI.I(15357), string.Format(MKI.I(15378), _sourceDevice.SC.DisplayName, _targetDevice.SC.DisplayName, systemInfo));
							}
						}
					}
					// When failed, the task ends in EB. When canceled, a task that had not reached
					// DB becomes EB and one that had becomes I. Items neither finished nor already
					// failed are marked failed, with a default message if they have none.
					if (IsTransferCanceled || IsFailed)
					{
						if (IsFailed)
						{
							task.HB = TII.EB;
						}
						else if (task.HB != TII.DB)
						{
							task.HB = TII.EB;
						}
						else
						{
							task.HB = TII.I;
						}
						Console.WriteLine(string.Format(MKI.I(14881), IsTransferCanceled, IsFailed, _isStopped));
						BJI.I(string.Format(MKI.I(14998), IsTransferCanceled, IsFailed));
						bool hasCompletedItem = false;
						foreach (LII item in task.Items)
						{
							if (item.Z != MII.FB)
							{
								if (item.Z != MII.DB)
								{
									item.Z = MII.DB;
									if (string.IsNullOrEmpty(item.Message))
									{
										item.Message = MKI.I(15405);
									}
								}
							}
							else
							{
								hasCompletedItem = true;
							}
						}
						// The per-task result is canceled, partial when at least one item reached
						// FB, or failed.
						allSucceeded = false;
						if (IsTransferCanceled)
						{
							result = MKI.I(15442);
						}
						else if (hasCompletedItem)
						{
							partlySucceeded = true;
							result = MKI.I(15455);
						}
						else
						{
							result = MKI.I(15464);
						}
					}
					else
					{
						task.HB = TII.DB;
						result = MKI.I(15477);
					}
					SendTaskEvent(task, result);
					// Unless Stop was called, any item still not finished or failed is marked
					// failed once its task is over.
					if (!_isStopped)
					{
						foreach (LII item in task.Items)
						{
							if (item.Z != MII.FB && item.Z != MII.DB)
							{
								item.Z = MII.DB;
							}
						}
					}
					// Only groups whose task did not end in EB are set to Finished. The rest keep
					// their last group state.
					if (task.HB != TII.EB)
					{
						SetCategoryState(task.hf, TransferGroupState.kTransferGroupState_Finished);
					}
				}
				// The overall result is chosen in this order: canceled, all succeeded, partly
				// succeeded, failed.
				if (IsTransferCanceled)
				{
					result = MKI.I(15442);
				}
				else if (allSucceeded)
				{
					result = MKI.I(15477);
				}
				else if (partlySucceeded)
				{
					result = MKI.I(15455);
				}
				else
				{
					result = MKI.I(15464);
				}
				SendTaskEvent(null, result);
				BJI.I(MKI.I(15492));
				// EB is called on every task, and exceptions are swallowed so one task cannot stop
				// the rest.
				foreach (SII task in _tasks)
				{
					try
					{
						task.EB();
					}
					catch (Exception)
					{
					}
				}
				BJI.I(MKI.I(15531));
			}
			catch (Exception)
			{
				// An unexpected error during a running transfer marks it failed. A canceled state
				// is left as it is.
				if (_state == HII.Z)
				{
					_state = HII.BB;
				}
			}
			finally
			{
				// Always runs: a suspended driver install is set back to Normal, and paused sync
				// services are resumed and waited on.
				DriverStatus driver = _targetDevice.FC.DriverInfo as DriverStatus;
				if (driver != null)
				{
					if (driver.InstallState == DeviceDriverInstallState.Suspended)
					{
						driver.InstallState = DeviceDriverInstallState.Normal;
					}
				}
				if (pausedTarget != null)
				{
					_currentOperation = SyncServices.Resume(pausedTarget, true, null, null);
					if (_currentOperation != null)
					{
						_currentOperation.BE();
						_currentOperation = null;
					}
				}
			}
			if (!IsTransferCanceled)
			{
				// Cleared first so that later action requests are no longer cancelled by
				// OnDeviceActionRequested.
				_deferDeviceActions = false;
				// Run the device action that was held back during the transfer.
				if (_hasDeferredAction)
				{
					_hasDeferredAction = false;
					// The target is held exclusively across the deferred action and the reconnect
					// wait, and released in finally even if either throws.
					_targetDevice.FC.BeginExclusive(LockFlags.All);
					try
					{
						BeginInvokeOnMainThread(() =>
						{
							Console.WriteLine(MKI.I(5331));
							_view.SetTranferState(TransferState.kTransferState_iOSRebooting);
						});
						_currentOperation = _targetDevice.FC.AC((FWD)2, null, null);
						// The reconnect is waited on only when the action's operation returns true
						// from BE.
						if (_currentOperation.BE())
						{
							AGK reconnectOperation = _targetDevice.FC.WaitForReconnect(ReconnectMode.Auto, ReconnectOption.None, null, null);
							_currentOperation = reconnectOperation;
							if (reconnectOperation != null)
							{
								reconnectOperation.BE();
								_currentOperation = null;
							}
						}
					}
					finally
					{
						_targetDevice.FC.EndExclusive(false);
						BeginInvokeOnMainThread(() =>
						{
							Console.WriteLine(MKI.I(16865));
							_view.SetTranferState(TransferState.kTransferState_Normal);
						});
					}
				}
			}
			using (new NSAutoreleasePool())
			{
				CJI.BB(MKI.I(15568), MKI.I(15593));
				CJI.BB(MKI.I(13821), MKI.I(15636));
			}
			// Only a running transfer becomes completed. A failed or canceled state stays.
			if (_state == HII.Z)
			{
				_state = HII.AB;
			}
			_isFinished = true;
			_isRunning = false;
			// The item handler is detached before the final view update, so later item changes no
			// longer reach the view.
			LII.StateChanged -= OnItemStateChanged;
			FinishOnMainThread(true);
		}

		/// <summary>
		/// A null task sends the overall summary. Task types with no entry here send nothing.
		/// Matches use else-if, so the first matching type wins.
		/// </summary>
		private void SendTaskEvent(SII task, string result)
		{
			string action = null;
			if (task == null)
			{
				action = MKI.I(15688);
			}
			else if (task is AII)
			{
				action = MKI.I(13544);
			}
			else if (task is ZII)
			{
				action = MKI.I(15721);
			}
			else if (task is XII)
			{
				action = MKI.I(15736);
			}
			else if (task is AJI)
			{
				action = MKI.I(15749);
			}
			else if (task is WHI)
			{
				action = MKI.I(15762);
			}
			else if (task is YHI)
			{
				action = MKI.I(13178);
			}
			else if (task is XHI)
			{
				action = MKI.I(15773);
			}
			else if (task is ZHI)
			{
				action = MKI.I(15790);
			}
			if (action != null)
			{
				GKI.ka.I(MKI.I(15661), action, result, null);
			}
		}

		/// <summary>
		/// Queues the final view update. _exitCode becomes 1 only when Stop was not called.
		/// Progress is set to full and the view state to Succeed in every case.
		/// </summary>
		private void FinishOnMainThread(object state)
		{
			BeginInvokeOnMainThread(() =>
			{
				if (!_isStopped)
				{
					_exitCode = 1;
				}
				else
				{
					_view.SetTranferState(TransferState.kTransferState_DidCancel);
				}
				_view.SetTransferProgress(1f);
				_view.SetTranferState(TransferState.kTransferState_Succeed);
			});
		}

		/// <summary>
		/// sender is cast to NSNotification, and closes of other windows are ignored. EndSheet
		/// fires the sheet's completion handler, which stops the modal loop in Start.
		/// </summary>
		public void TransferWindowWillClose(object sender, EventArgs e)
		{
			NSNotification notification = (NSNotification)sender;
			NSWindow window = (NSWindow)notification.Object;
			if (window == _view.TransferWindow)
			{
				Console.WriteLine(MKI.I(15797));
				NSApplication.SharedApplication.EndSheet(_view.TransferWindow);
				Cleanup();
			}
		}

		/// <summary>
		/// A null device returns false. Once the transfer is canceled no connect is attempted, and
		/// the device's current connection flag is returned as it stands.
		/// </summary>
		private bool EnsureConnected(CBI device)
		{
			if (device != null)
			{
				if (!IsTransferCanceled)
				{
					if (!device.FC.CD)
					{
						AGK operation = device.FC.BeginConnect(ConnectPurpose.Transfer, IntPtr.Zero, ConnectFlags.None, null, null);
						if (operation != null)
						{
							_currentOperation = operation;
							operation.BE();
							_currentOperation = null;
						}
					}
				}
				return device.FC.CD;
			}
			return false;
		}

		/// <summary>
		/// Syncs target storage, with a second attempt when the state is still None after the
		/// first. If storage is still not synced, free space is taken as unlimited.
		/// </summary>
		private void RefreshTargetFreeSpace()
		{
			if (_targetDevice.CC.SyncState != ZGK.Synced)
			{
				_currentOperation = _targetDevice.CC.Z(null, null);
				_currentOperation.BE();
				_currentOperation = null;
				if (_targetDevice.CC.SyncState == ZGK.None)
				{
					BJI.I(MKI.I(15850));
					_currentOperation = _targetDevice.CC.Z(null, null);
					_currentOperation.BE();
					_currentOperation = null;
				}
			}
			if (_targetDevice.CC.SyncState == ZGK.Synced)
			{
				_availableSpace = _targetDevice.CC.FreeSpace;
			}
			else
			{
				BJI.I(MKI.I(15971));
				_availableSpace = long.MaxValue;
			}
		}

		/// <summary>
		/// Needs strictly more free space than size. With 100 bytes left, a request for 100 fails
		/// and triggers the low-space notice.
		/// </summary>
		public bool TryReserveSpace(long size)
		{
			bool enough = _availableSpace > size;
			if (enough)
			{
				_availableSpace -= size;
			}
			else
			{
				NotifyLowSpace();
			}
			return enough;
		}

		/// <summary>
		/// InvokeOnMainThread blocks the calling thread until the handler has run on the main
		/// thread.
		/// </summary>
		private void NotifyLowSpace()
		{
			if (!_lowSpaceNotified)
			{
				_lowSpaceNotified = true;
				InvokeOnMainThread(() => HandleLowSpace());
			}
		}

		private void HandleLowSpace()
		{
		}

		/// <summary>
		/// Accumulates steps from all tasks. With 200 total steps and 50 completed, the view gets
		/// 0.25.
		/// </summary>
		public void ReportProgress(int taskId, int steps)
		{
			_completedSteps += steps;
			BeginInvokeOnMainThread(() => _view.SetTransferProgress((float)_completedSteps / (float)_totalSteps));
		}

		/// <summary>
		/// Runs the view updates on the main thread. A finished item adds to its group's count only
		/// once, guarded by ProgressFinished. A failed item shows its error only when its message
		/// is non-empty.
		/// </summary>
		private void OnItemStateChanged(object sender, KII e)
		{
			BeginInvokeOnMainThread(() =>
			{
				switch (e.State)
				{
					case MII.I:
					case MII.Z:
						_view.SetTaskState(e.ItemId, TransferTaskState.kTransferTaskState_Waiting);
						break;
					case MII.AB:
						_view.SetTaskState(e.ItemId, TransferTaskState.kTransferTaskState_Transfering);
						break;
					case MII.BB:
					case MII.CB:
						_view.SetTaskState(e.ItemId, TransferTaskState.kTransferTaskState_Transfering);
						break;
					case MII.FB:
						_view.SetTaskState(e.ItemId, TransferTaskState.kTransferTaskState_TransferSucceed);
						LII completedItem = sender as LII;
						if (!completedItem.ProgressFinished)
						{
							completedItem.ProgressFinished = true;
							_view.AddGroupFinishItemCount(completedItem.Category);
						}
						break;
					case MII.DB:
					case MII.EB:
						_taskSucceeded = false;
						_view.SetTaskState(e.ItemId, TransferTaskState.kTransferTaskState_TransferFailed);
						LII failedItem = sender as LII;
						if (failedItem.Message != null)
						{
							if (failedItem.Message != string.Empty)
							{
								ShowItemError(failedItem.Id, failedItem.Message);
							}
						}
						break;
				}
			});
		}

		/// <summary>
		/// A known error key is shown as its error code. Any other text, including null, is passed
		/// to the view as the description.
		/// </summary>
		private void ShowItemError(int itemId, string errorKey)
		{
			BJI.I(string.Format(MKI.I(16082), itemId, errorKey));
			Console.WriteLine(MKI.I(16082), itemId, errorKey);
			KnowedTaskErrorCode code;
			if (errorKey != null && ErrorCodes.TryGetValue(errorKey, out code))
			{
				_view.SetTaskFailErrorCode(itemId, code);
				return;
			}
			_view.SetTaskFailErrorDescription(itemId, errorKey);
		}

		/// <summary>
		/// Call log, SMS and calendar groups count finished items instead of showing per-item
		/// percent. For SMS and calendar on an Android or Windows Phone target, ProgressPercentage
		/// is used as the absolute finished count.
		/// </summary>
		private void OnTaskProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			BeginInvokeOnMainThread(() =>
			{
				SII task = (SII)sender;
				if (task.hp == TransferContent.kTransferContent_Calllog || task.hp == TransferContent.kTransferContent_SMS || task.hp == TransferContent.kTransfercontent_Calendar)
				{
					if (task.hp == TransferContent.kTransferContent_Calllog)
					{
						_view.AddGroupFinishItemCount(task.hf);
					}
					else
					{
						if (_targetDevice.SC.KU == TUD.Android || _targetDevice.SC.KU == TUD.WindowsPhone)
						{
							_view.SetGroupFinishItemCount(task.hf, e.ProgressPercentage);
						}
						else
						{
							_view.AddGroupFinishItemCount(task.hf);
						}
						if (ProgressTag == MKI.I(18616))
						{
							Console.WriteLine(MKI.I(5331));
							_view.SetTranferState(TransferState.kTransferState_iOSRebooting);
							_showingBusy = true;
						}
					}
				}
				else
				{
					if (_showingBusy)
					{
						_view.SetTranferState(TransferState.kTransferState_Normal);
						_showingBusy = false;
					}
					// Per-item progress is shown only when UserState is an LII, scaled from
					// percent to a 0 to 1 fraction.
					LII item = e.UserState as LII;
					if (item != null)
					{
						_view.SetTaskProgress(item.Id, e.ProgressPercentage / 100f);
					}
				}
			});
		}

		/// <summary>
		/// InvokeOnMainThread makes the worker wait until the group state is set, so view updates
		/// keep task order.
		/// </summary>
		private void SetCategoryState(int categoryId, TransferGroupState state)
		{
			InvokeOnMainThread(() => _view.SetGroupState(categoryId, state));
		}

		/// <summary>
		/// A limited transfer returns 0 at once without preparing tasks or checking space. The
		/// check runs on the main thread because it may show modal alerts, and the synchronous
		/// invoke sets result before the return.
		/// </summary>
		private int PrepareTransfer()
		{
			int result = 0;
			if (IsLimited())
			{
				return result;
			}
			// Child items are hidden while tasks prepare and the source storage syncs, then shown
			// again.
			_view.DisplayChildItem(false);
			PrepareTasks();
			SyncSourceStorage();
			_view.DisplayChildItem(true);
			InvokeOnMainThread(() =>
			{
				result = CheckFreeSpace();
				// On failure the exit code is 0 and the window is closed, which ends the sheet and
				// runs Cleanup through TransferWindowWillClose.
				if (result != 0)
				{
					_exitCode = 0;
					_view.TransferWindow.Close();
				}
			});
			return result;
		}

		private void PrepareTasks()
		{
			foreach (SII task in _tasks)
			{
				task.Z();
			}
		}

		/// <summary>
		/// Makes a single sync attempt. The result is not checked here.
		/// </summary>
		private void SyncSourceStorage()
		{
			if (_sourceDevice.CC.SyncState != ZGK.Synced)
			{
				_currentOperation = _sourceDevice.CC.Z(null, null);
				_currentOperation.BE();
				_currentOperation = null;
			}
		}

		private int CheckFreeSpace()
		{
			if (!HasEnoughSpace())
			{
				BJI.I(MKI.I(16287));
				return -1;
			}
			return 0;
		}

		/// <summary>
		/// Sums each task's CB size, which HasEnoughSpace counts as free when the target is cleared
		/// first.
		/// </summary>
		private long GetClearableSize()
		{
			long size = 0L;
			foreach (SII task in _tasks)
			{
				size += task.CB;
			}
			return size;
		}

		/// <summary>
		/// Returns false when the target is missing or disconnected. On success the required bytes
		/// are subtracted from _availableSpace as a reservation. For example, 500 MB free plus 200
		/// MB clearable against 600 MB required leaves 100 MB.
		/// </summary>
		public bool HasEnoughSpace()
		{
			int response = 0;
			bool enough = false;
			bool retry = false;
			do
			{
				if (_targetDevice == null || !_targetDevice.FC.CD)
				{
					Console.WriteLine(MKI.I(16380));
					BJI.I(MKI.I(16380));
					break;
				}
				RefreshTargetFreeSpace();
				if (_isClearData && _availableSpace != long.MaxValue)
				{
					// When the target is cleared first, the space held by existing data counts as
					// free. This sum is taken before the required sizes are compared; free space
					// taken as unlimited stays so.
					_availableSpace += GetClearableSize();
				}
				long required = 0L;
				foreach (SII task in _tasks)
				{
					required += task.BB;
				}
				// A total requirement of zero counts as enough even when no space is free.
				enough = required == 0L || _availableSpace > required;
				if (enough)
				{
					_availableSpace -= required;
					break;
				}
				// The message reports the target's raw free space in whole MiB, not the adjusted
				// _availableSpace.
				string message = string.Format(MKI.I(16505), _targetDevice.CC.FreeSpace / 1048576L, required / 1048576L);
				if (_sourceDevice != null && _targetDevice.FC.DE.ConnectionType == ConnectionType.Network)
				{
					CJI.BB(MKI.I(16556), MKI.I(16589));
					CJI.Z(MKI.I(16556), message);
				}
				else
				{
					CJI.BB(MKI.I(16630), message);
				}
				BJI.I(string.Format(MKI.I(16669), required, _availableSpace));
				// A Windows Phone target gets a stop alert and always returns false.
				if (_targetDevice.SC.KU == TUD.WindowsPhone)
				{
					NSAlert stopAlert = _view.CommonAlertWithString(TransferAlertID.kTransferAlertID_DiskNotEnoughError, MKI.I(16801));
					response = stopAlert.RunModal();
					enough = false;
					break;
				}
				NSAlert alert = _view.CommonAlertWithString(TransferAlertID.kTransferAlertID_SpaceNotEnoughError, MKI.I(16832));
				response = alert.RunModal();
				// On other targets, alert response 0 lets the transfer go ahead despite the
				// shortfall.
				if (response == 0)
				{
					enough = true;
				}
			} while (retry);
			return enough;
		}

		public HII State
		{
			get { return _state; }
		}

		/// <summary>
		/// True only after the worker moved a running transfer to AB at the end of RunTasks.
		/// </summary>
		[Browsable(false)]
		public bool IsCompleted
		{
			get { return _state == HII.AB; }
		}

		[Browsable(false)]
		public bool IsFailed
		{
			get { return _state == HII.BB; }
		}

		[Browsable(false)]
		public bool IsTransferCanceled
		{
			get { return _state == HII.CB; }
		}

		public bool IsClearData
		{
			get { return _isClearData; }
		}

		/// <summary>
		/// The setter ignores null or empty values, so the last non-empty tag stays in place.
		/// </summary>
		public string ProgressTag
		{
			get { return _progressTag; }
			set
			{
				if (!string.IsNullOrEmpty(value))
				{
					_progressTag = value;
				}
			}
		}

		public Transface View
		{
			get { return _view; }
		}

		public bool IsConnected
		{
			get { return _sourceDevice.FC.CD && _targetDevice.FC.CD; }
		}

		/// <summary>
		/// The explicit GII members forward to the public members above, including space
		/// reservation and progress reporting.
		/// </summary>
		bool GII.FB { get { return IsClearData; } }

		HII GII.CB { get { return State; } }

		bool GII.DB { get { return IsCompleted; } }

		bool GII.EB { get { return IsTransferCanceled; } }

		string GII.GB { get { return ProgressTag; } set { ProgressTag = value; } }

		Transface GII.HB { get { return View; } }

		bool GII.IB { get { return IsConnected; } }

		void GII.I() { Cancel(); }

		bool GII.Z(long size) { return TryReserveSpace(size); }

		void GII.AB(int taskId, int steps) { ReportProgress(taskId, steps); }
	}
}
