using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using MonoMac.AppKit;
using MonoMac.Foundation;
using WMM.Device;

namespace MobileTrans
{
	/// <summary>
	/// Runs the transfer tasks between a source and a target device.
	/// </summary>
	public class DeviceToDeviceMediator : NSObject, ITransferSession
	{
		// Target device.
		private TransferDevice _targetDevice;
		// Source device.
		private TransferDevice _sourceDevice;
		private bool _isClearData;
		private TransferOptions _options;
		private int _transferLimit;
		private int _startTick;
		private AsyncOperation _currentOperation;
		private TransferState _state;
		private bool _isFinished;
		private bool _isRunning;
		private bool _taskSucceeded;
		private bool _isStopped;
		private long _availableSpace;
		private bool _lowSpaceNotified;
		private bool _deferDeviceActions = true;
		private IList<TransferTask> _tasks;
		private int _progressTotal = 100;
		private string _progressTag;
		private ITransferView _view;
		private int _totalSteps;
		private int _completedSteps;
		private int _exitCode;
		private static int _nextTaskId;
		private bool _showingBusy;
		private bool _hasDeferredAction;

		public TransferViewOptions ViewOptions;

		private static readonly Dictionary<string, TransferErrorCode> ErrorCodes = new Dictionary<string, TransferErrorCode>(17)
		{
			{ ResourceStrings.Get(16167), TransferErrorCode.Unknown },
			{ ResourceStrings.Get(16214), TransferErrorCode.NotSupported },
			{ ResourceStrings.Get(11363), TransferErrorCode.ReadFailed },
			{ ResourceStrings.Get(11445), TransferErrorCode.WriteFailed },
			{ ResourceStrings.Get(11541), TransferErrorCode.NoSpace },
			{ ResourceStrings.Get(11627), TransferErrorCode.DeviceLocked },
			{ ResourceStrings.Get(11731), TransferErrorCode.Disconnected },
			{ ResourceStrings.Get(11855), TransferErrorCode.Timeout },
			{ ResourceStrings.Get(11943), TransferErrorCode.AccessDenied },
			{ ResourceStrings.Get(12021), TransferErrorCode.AccountRequired },
			{ ResourceStrings.Get(12127), TransferErrorCode.FormatNotSupported },
			{ ResourceStrings.Get(12255), TransferErrorCode.ServiceUnavailable },
			{ ResourceStrings.Get(12379), TransferErrorCode.DataCorrupted },
			{ ResourceStrings.Get(12493), TransferErrorCode.SyncFailed },
			{ ResourceStrings.Get(12601), TransferErrorCode.InstallFailed },
			{ ResourceStrings.Get(12707), TransferErrorCode.AppNotInstalled },
			{ ResourceStrings.Get(12831), TransferErrorCode.AppVersionNotSupported }
		};

		public DeviceToDeviceMediator(TransferDevice target, TransferDevice source, TransferOptions options, int transferLimit, ITransferView view)
		{
			// The pool releases autoreleased native objects created while logging device
			// properties. The constructor can run off the main loop's pool.
			using (new NSAutoreleasePool())
			{
				_targetDevice = target;
				_sourceDevice = source;
				_isClearData = options.ClearData;
				_options = options;
				_tasks = new List<TransferTask>();
				_transferLimit = transferLimit;
				_view = view;
				if (target != null && source != null)
				{
					// Device descriptions are recorded only when both devices exist. The same
					// condition guards the event subscriptions that Cleanup removes.
					Statistics.SetProperty(ResourceStrings.Get(16910), string.Concat(source.Info.Manufacturer.ToLower(), ResourceStrings.Get(3616), source.Info.Model.ToLower()));
					Statistics.SetProperty(ResourceStrings.Get(16933), string.Concat(target.Info.Manufacturer.ToLower(), ResourceStrings.Get(3616), target.Info.Model.ToLower()));
					Statistics.SetProperty(ResourceStrings.Get(16966), string.Concat(new string[]
					{
						source.Info.Manufacturer.ToLower(),
						ResourceStrings.Get(3616),
						source.Info.Model.ToLower(),
						ResourceStrings.Get(17003),
						target.Info.Manufacturer,
						ResourceStrings.Get(3616),
						target.Info.Model.ToLower()
					}));
					target.Device.ActionRequested += OnDeviceActionRequested;
					target.Device.Disconnected += OnTargetDisconnected;
					source.Device.Disconnected += OnSourceDisconnected;
				}
				RecordLastUse();
			}
		}

		private void RecordLastUse()
		{
			DateTime lastUseTime = AppSettings.Instance.Usage.LastUseTime;
			TimeSpan elapsed = DateTime.Now - lastUseTime;
			// A negative day count means the stored last-use time lies in the future, for example
			// after a clock change, and it is not recorded.
			if (elapsed.Days >= 0)
			{
				Statistics.SetProperty(ResourceStrings.Get(13754), elapsed.Days.ToString());
			}
			AppSettings.Instance.Usage.LastUseTime = DateTime.Now;
		}

		private void Cleanup()
		{
			using (new NSAutoreleasePool())
			{
				if (_targetDevice != null)
				{
					_targetDevice.Device.ActionRequested -= OnDeviceActionRequested;
					_targetDevice.Device.Disconnected -= OnTargetDisconnected;
				}
				if (_sourceDevice != null)
				{
					_sourceDevice.Device.Disconnected -= OnSourceDisconnected;
				}
				int tick = Environment.TickCount;
				// Environment.TickCount is a signed millisecond count that wraps around.
				// Subtracting the start value still gives the elapsed time across a single wrap.
				// For example, 150000 ms gives 2 minutes.
				int minutes = (tick - _startTick) / 1000 / 60;
				Statistics.SetProperty(ResourceStrings.Get(13771), Statistics.GetRange((long)minutes, 10L));
			}
			// A restart that was held back and never replayed still gets a reconnect attempt on
			// the target when the session closes.
			if (_hasDeferredAction)
			{
				DeviceService.BeginReconnect(_targetDevice.Device, null, null);
			}
		}

		private void OnSourceDisconnected(object sender, EventArgs e)
		{
			using (new NSAutoreleasePool())
			{
				if (_sourceDevice != null)
				{
					Statistics.SetProperty(ResourceStrings.Get(13790), string.Concat(_sourceDevice.Info.Manufacturer, ResourceStrings.Get(3616), _sourceDevice.Info.Model));
				}
			}
		}

		private void OnTargetDisconnected(object sender, EventArgs e)
		{
			using (new NSAutoreleasePool())
			{
				if (_targetDevice != null)
				{
					Statistics.SetProperty(ResourceStrings.Get(13790), string.Concat(_targetDevice.Info.Manufacturer, ResourceStrings.Get(3616), _targetDevice.Info.Model));
				}
			}
		}

		private void OnDeviceActionRequested(object sender, DeviceActionEventArgs e)
		{
			// Only restarts are held back, and only until the tasks finish. The cancelled request
			// is replayed after the run, or a reconnect is started in Cleanup.
			if (_deferDeviceActions && e.Action == DeviceAction.Restart)
			{
				_hasDeferredAction = true;
				e.Cancel = true;
			}
		}

		private bool IsLimited()
		{
			return _transferLimit != int.MaxValue;
		}

		public void Cancel()
		{
			TransferState state = _state;
			// The state moves to Canceled only from None or Running. Completed, Failed and Aborted
			// sessions keep their state.
			if (state == TransferState.None || state == TransferState.Running)
			{
				_state = TransferState.Canceled;
			}
			Cleanup();
		}

		public void Stop()
		{
			TransferState state = _state;
			if (state == TransferState.None || state == TransferState.Running)
			{
				_state = TransferState.Canceled;
			}
			Statistics.AddEvent(ResourceStrings.Get(13821), ResourceStrings.Get(13844));
			// Stop blocks until the current device operation has cancelled, then cancels every
			// task. It is called from the UI, so a long wait would hold the main thread.
			AsyncOperation operation = _currentOperation;
			if (operation != null)
			{
				operation.Cancel();
				operation.Wait();
			}
			foreach (TransferTask task in _tasks)
			{
				task.Cancel();
			}
			_isStopped = true;
			_exitCode = 0;
		}

		public int Start()
		{
			SystemHelper.AllowSleep(false);
			_startTick = Environment.TickCount;
			BuildTasks();
			SetupView();
			if (_state == TransferState.None)
			{
				// The worker is queued only when BuildTasks did not cancel, so an empty task list
				// never reaches TransferWorker.
				ThreadPool.QueueUserWorkItem(new WaitCallback(TransferWorker), null);
			}
			_view.TransferWindow.WillClose += TransferWindowWillClose;
			// BeginSheet attaches the transfer window to the connect window, and RunModalForWindow
			// blocks here until StopModal runs from the sheet's end handler. Start therefore
			// returns only after the transfer window is closed.
			NSApplication.SharedApplication.BeginSheet(_view.TransferWindow, _view.ConnectWindow, () => NSApplication.SharedApplication.StopModal());
			NSApplication.SharedApplication.RunModalForWindow(_view.ConnectWindow);
			Console.WriteLine(ResourceStrings.Get(13875));
			_view.TransferWindow.WillClose -= TransferWindowWillClose;
			return _exitCode;
		}

		private void AddTask(TransferTask task)
		{
			_totalSteps += task.Weight;
			// Each task takes a block of Weight + 1 ids, so the next task's id lies past the ids
			// this task may use. For example, with a start id of 5 and a weight of 3, the next
			// task gets 9.
			_nextTaskId = _nextTaskId + task.Weight + 1;
			task.ProgressChanged += OnTaskProgressChanged;
			_tasks.Add(task);
		}

		private void BuildTasks()
		{
			_totalSteps = 0;
			_completedSteps = 0;
			// The static id counter carries on across sessions, so category ids from different
			// runs do not repeat.
			_nextTaskId++;
			try
			{
				TransferItem.StateChanged += OnItemStateChanged;
				TransferOptions options = _options;
				if (options.TransferContacts)
				{
					AddTask(new ContactTransferTask(_nextTaskId, _sourceDevice, _targetDevice, this, _transferLimit, IsLimited()));
				}
				// A limited transfer carries contacts only. The early return still passes through
				// finally, so _progressTotal is set.
				if (IsLimited())
				{
					Console.WriteLine(ResourceStrings.Get(13918));
					return;
				}
				TransferTask appTask = null;
				if (options.TransferApps)
				{
					appTask = new AppTransferTask(_nextTaskId, _sourceDevice, _targetDevice, this);
					AddTask(appTask);
				}
				if (options.TransferMessages)
				{
					AddTask(new MessageTransferTask(_nextTaskId, _sourceDevice, _targetDevice, this));
				}
				if (options.TransferCallLogs)
				{
					AddTask(new CallLogTransferTask(_nextTaskId, _sourceDevice, _targetDevice, this));
				}
				if (options.TransferCalendar)
				{
					AddTask(new CalendarTransferTask(_nextTaskId, _sourceDevice, _targetDevice, this));
				}
				if (options.TransferMusic && options.TransferVideos && _targetDevice.Info != null && _targetDevice.Info.Platform == DevicePlatform.Ios)
				{
					if (options.TransferPhotos)
					{
						AddTask(new PhotoTransferTask(_nextTaskId, _sourceDevice, _targetDevice, this));
					}
					if (options.TransferVideos)
					{
						AddTask(new VideoTransferTask(_nextTaskId, _sourceDevice, _targetDevice, this));
					}
					if (options.TransferMusic)
					{
						AddTask(new MusicTransferTask(_nextTaskId, _sourceDevice, _targetDevice, this));
					}
				}
				else
				{
					if (options.TransferMusic)
					{
						AddTask(new MusicTransferTask(_nextTaskId, _sourceDevice, _targetDevice, this));
					}
					if (options.TransferPhotos)
					{
						AddTask(new PhotoTransferTask(_nextTaskId, _sourceDevice, _targetDevice, this));
					}
					if (options.TransferVideos)
					{
						AddTask(new VideoTransferTask(_nextTaskId, _sourceDevice, _targetDevice, this));
					}
				}
				// Apps go last on an Android target.
				if (appTask != null && _targetDevice.Info.Platform == DevicePlatform.Android)
				{
					_tasks.Remove(appTask);
					_tasks.Add(appTask);
				}
				if (_totalSteps > 0)
				{
					_progressTotal = _totalSteps;
				}
				else
				{
					// With no weighted tasks, the session is marked canceled, which stops Start
					// from queuing the worker.
					Cancel();
				}
			}
			finally
			{
				// This runs on every path, including the early return, so _progressTotal always
				// equals the summed weights, even when that is 0.
				_progressTotal = _totalSteps;
			}
		}

		private void SetupView()
		{
			_view.Initialize(ViewOptions);
			foreach (TransferTask task in _tasks)
			{
				_view.AddCategory(task.Id, task.Name, task.Weight);
				foreach (TransferItem item in task.Items)
				{
					_view.AddItem(item.Id, item.Title, task.Id);
				}
				_view.SetCategoryState(task.Id, CategoryState.Waiting);
			}
			_view.EndUpdate();
			_view.SetState(ViewState.Normal);
		}

		private void RecordMediaStatistics()
		{
			string key = ResourceStrings.Get(13947);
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
			if (_sourceDevice.Info.Platform == DevicePlatform.Android)
			{
				int playlistCount = 0;
				// On Android sources, the folder count is used as the playlist count when it is
				// non-zero. Otherwise the smart count is used.
				if (folderCount != 0)
				{
					playlistCount = folderCount;
				}
				else
				{
					playlistCount = smartCount;
				}
				Statistics.SetProperty(key, string.Format(ResourceStrings.Get(13962), playlistCount, normalCount));
			}
			else
			{
				Statistics.SetProperty(key, string.Format(ResourceStrings.Get(13999), smartCount, normalCount));
			}
			Statistics.SetProperty(ResourceStrings.Get(14026), string.Format(ResourceStrings.Get(14053), audiobookCount, podcastCount, videoCount, tvShowCount, musicCount, otherCount));
		}

		private void RecordTaskResult(TransferTask task, bool succeeded)
		{
			string category = string.Empty;
			string result = string.Empty;
			if (task is ContactTransferTask)
			{
				category = ResourceStrings.Get(14162);
				result = succeeded ? ResourceStrings.Get(14201) : ResourceStrings.Get(14242);
			}
			if (task is MusicTransferTask)
			{
				category = ResourceStrings.Get(14281);
				result = succeeded ? ResourceStrings.Get(14310) : ResourceStrings.Get(14341);
			}
			if (task is MessageTransferTask)
			{
				category = ResourceStrings.Get(14370);
				result = succeeded ? ResourceStrings.Get(14403) : ResourceStrings.Get(14438);
			}
			if (task is CallLogTransferTask)
			{
				category = ResourceStrings.Get(14471);
				result = succeeded ? ResourceStrings.Get(14504) : ResourceStrings.Get(14539);
			}
			if (task is NoteTransferTask)
			{
				category = ResourceStrings.Get(14572);
				result = succeeded ? ResourceStrings.Get(14605) : ResourceStrings.Get(14640);
			}
			if (task is PhotoTransferTask)
			{
				category = ResourceStrings.Get(14673);
				result = succeeded ? ResourceStrings.Get(14710) : ResourceStrings.Get(14749);
			}
			if (task is VideoTransferTask)
			{
				category = ResourceStrings.Get(14786);
				result = succeeded ? ResourceStrings.Get(14817) : ResourceStrings.Get(14850);
			}
			if (!string.IsNullOrEmpty(category) && !string.IsNullOrEmpty(result))
			{
				Statistics.AddEvent(category, result);
			}
		}

		private void TransferWorker(object state)
		{
			using (new NSAutoreleasePool())
			{
				_isRunning = true;
				if (_state == TransferState.None)
				{
					_state = TransferState.Running;
				}
				if (PrepareTransfer() != 0)
				{
					_state = TransferState.Aborted;
					return;
				}
				RunTasks();
			}
		}

		private void PrepareTarget()
		{
			ITransferPeer peer = _targetDevice.Info as ITransferPeer;
			if (peer != null)
			{
				peer.SetPeer(_sourceDevice.Info);
				IPreparable preparable = _targetDevice.Info as IPreparable;
				if (preparable != null)
				{
					// The operation is awaited on the worker thread and kept in _currentOperation,
					// so Stop can cancel it in the meantime.
					_currentOperation = preparable.BeginPrepare(null, null);
					if (_currentOperation != null)
					{
						_currentOperation.Wait();
					}
					_currentOperation = null;
				}
			}
		}

		private void MarkCanceled()
		{
			foreach (TransferTask task in _tasks)
			{
				if (!IsTransferCanceled && !IsFailed)
				{
					continue;
				}
				task.State = TaskState.Canceled;
				Console.WriteLine(string.Format(ResourceStrings.Get(14881), IsTransferCanceled, IsFailed, _isStopped));
				DebugLog.Write(string.Format(ResourceStrings.Get(14998), IsTransferCanceled, IsFailed));
				foreach (TransferItem item in task.Items)
				{
					if (item.State != ItemState.Completed)
					{
						item.State = ItemState.Failed;
					}
				}
			}
		}

		private void RunTasks()
		{
			if (IsTransferCanceled)
			{
				MarkCanceled();
				_state = TransferState.Canceled;
				TransferItem.StateChanged -= OnItemStateChanged;
				foreach (TransferTask task in _tasks)
				{
					task.State = TaskState.Failed;
				}
				FinishOnMainThread(true);
				return;
			}
			bool allSucceeded = true;
			bool partlySucceeded = false;
			string result;
			string sourcePlatform = _sourceDevice.Info.Platform.ToString();
			string targetPlatform = _targetDevice.Info.Platform.ToString();
			Analytics.Instance.SendEvent(ResourceStrings.Get(15073), ResourceStrings.Get(15100), string.Concat(sourcePlatform, ResourceStrings.Get(15129), targetPlatform), null);
			IosTransferDevice pausedTarget = null;
			// Bit 0x1000000 in Capabilities marks a target whose sync services must be paused
			// during the transfer. They are resumed in finally.
			if ((_targetDevice.Capabilities & 16777216) == 16777216)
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
				foreach (TransferTask task in _tasks)
				{
					result = string.Empty;
					// Connections are checked before each task. A lost connection fails the
					// session unless it was canceled, and that failure skips all remaining tasks.
					if (!IsTransferCanceled && !IsFailed)
					{
						bool connected = EnsureConnected(_sourceDevice) && EnsureConnected(_targetDevice);
						if (!connected && !IsTransferCanceled)
						{
							_state = TransferState.Failed;
						}
					}
					SetCategoryState(task.Id, CategoryState.Running);
					if (!IsTransferCanceled && !IsFailed)
					{
						// This is set to true before Execute. OnItemStateChanged clears it from
						// the main thread when any item fails.
						_taskSucceeded = true;
						try
						{
							AppLog.Write(string.Format(ResourceStrings.Get(15138), task.Name), LogLevel.Info);
							Stopwatch watch = Stopwatch.StartNew();
							_taskSucceeded = task.Execute();
							watch.Stop();
							AppLog.Write(string.Format(ResourceStrings.Get(15175), task.Name, watch.Elapsed.ToString(ResourceStrings.Get(15266)), task.TransferredCount, SystemHelper.FormatSize(task.Size, 1024L)), LogLevel.Info);
							if (_taskSucceeded)
							{
								task.State = TaskState.Succeeded;
							}
							else
							{
								task.State = TaskState.Failed;
							}
							RecordTaskResult(task, _taskSucceeded);
							if (task is MusicTransferTask)
							{
								if (_sourceDevice.Info.Platform == DevicePlatform.Ios || _sourceDevice.Info.Platform == DevicePlatform.Android)
								{
									RecordMediaStatistics();
								}
							}
						}
						catch (Exception ex)
						{
							task.State = TaskState.Succeeded;
							Statistics.AddError(ResourceStrings.Get(15287), task.Name + ex.Message);
							if (_sourceDevice != null && _targetDevice.Info != null && _sourceDevice.Info != null)
							{
								string systemInfo = string.Format(ResourceStrings.Get(15322), SystemInfo.GetOSName(), SystemInfo.GetOSVersion(), SystemInfo.GetLanguage());
								Statistics.SetProperty(ResourceStrings.Get(15357), string.Format(ResourceStrings.Get(15378), _sourceDevice.Info.DisplayName, _targetDevice.Info.DisplayName, systemInfo));
							}
						}
					}
					// Once the session is canceled or failed, each remaining task is still walked,
					// so its category and items end up in a final state and an analytics event is
					// sent.
					if (IsTransferCanceled || IsFailed)
					{
						if (IsFailed)
						{
							task.State = TaskState.Failed;
						}
						else if (task.State != TaskState.Succeeded)
						{
							task.State = TaskState.Failed;
						}
						else
						{
							task.State = TaskState.Canceled;
						}
						Console.WriteLine(string.Format(ResourceStrings.Get(14881), IsTransferCanceled, IsFailed, _isStopped));
						DebugLog.Write(string.Format(ResourceStrings.Get(14998), IsTransferCanceled, IsFailed));
						bool hasCompletedItem = false;
						foreach (TransferItem item in task.Items)
						{
							if (item.State != ItemState.Completed)
							{
								if (item.State != ItemState.Failed)
								{
									item.State = ItemState.Failed;
									if (string.IsNullOrEmpty(item.Message))
									{
										item.Message = ResourceStrings.Get(15405);
									}
								}
							}
							else
							{
								hasCompletedItem = true;
							}
						}
						// Any task reached after a cancel or failure counts against the overall
						// result. A task with at least one completed item counts as a partial
						// success.
						allSucceeded = false;
						if (IsTransferCanceled)
						{
							result = ResourceStrings.Get(15442);
						}
						else if (hasCompletedItem)
						{
							partlySucceeded = true;
							result = ResourceStrings.Get(15455);
						}
						else
						{
							result = ResourceStrings.Get(15464);
						}
					}
					else
					{
						task.State = TaskState.Succeeded;
						result = ResourceStrings.Get(15477);
					}
					SendTaskEvent(task, result);
					// When the user did not stop the run, items left in a pending state are marked
					// failed so the view does not show them as still waiting.
					if (!_isStopped)
					{
						foreach (TransferItem item in task.Items)
						{
							if (item.State != ItemState.Completed && item.State != ItemState.Failed)
							{
								item.State = ItemState.Failed;
							}
						}
					}
					if (task.State != TaskState.Failed)
					{
						SetCategoryState(task.Id, CategoryState.Done);
					}
				}
				if (IsTransferCanceled)
				{
					result = ResourceStrings.Get(15442);
				}
				else if (allSucceeded)
				{
					result = ResourceStrings.Get(15477);
				}
				else if (partlySucceeded)
				{
					result = ResourceStrings.Get(15455);
				}
				else
				{
					result = ResourceStrings.Get(15464);
				}
				SendTaskEvent(null, result);
				DebugLog.Write(ResourceStrings.Get(15492));
				// Every task is given a chance to complete. One task's exception must not stop the
				// others from finishing.
				foreach (TransferTask task in _tasks)
				{
					try
					{
						task.Complete();
					}
					catch (Exception)
					{
					}
				}
				DebugLog.Write(ResourceStrings.Get(15531));
			}
			catch (Exception)
			{
				if (_state == TransferState.Running)
				{
					_state = TransferState.Failed;
				}
			}
			finally
			{
				// A driver install that was suspended during the transfer is set back to normal on
				// every exit path.
				DriverStatus driver = _targetDevice.Device.DriverInfo as DriverStatus;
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
						_currentOperation.Wait();
						_currentOperation = null;
					}
				}
			}
			// The held-back restart is replayed only when the run was not canceled.
			// _deferDeviceActions is cleared first so that a restart requested now goes through.
			if (!IsTransferCanceled)
			{
				_deferDeviceActions = false;
				// Run the device action that was held back during the transfer.
				if (_hasDeferredAction)
				{
					// The exclusive lock keeps other device work out while the target restarts and
					// reconnects. EndExclusive in finally releases it even if the wait throws.
					_targetDevice.Device.BeginExclusive(LockFlags.All);
					try
					{
						BeginInvokeOnMainThread(() =>
						{
							Console.WriteLine(ResourceStrings.Get(5331));
							_view.SetState(ViewState.Busy);
						});
						_currentOperation = _targetDevice.Device.PerformAction(DeviceAction.Restart, null, null);
						// A reconnect is awaited only when the restart operation reports success.
						if (_currentOperation.Wait())
						{
							AsyncOperation reconnectOperation = _targetDevice.Device.WaitForReconnect(ReconnectMode.Auto, ReconnectOption.None, null, null);
							_currentOperation = reconnectOperation;
							if (reconnectOperation != null)
							{
								reconnectOperation.Wait();
								_currentOperation = null;
							}
						}
					}
					finally
					{
						_targetDevice.Device.EndExclusive(false);
						BeginInvokeOnMainThread(() =>
						{
							Console.WriteLine(ResourceStrings.Get(16865));
							_view.SetState(ViewState.Normal);
						});
					}
				}
			}
			using (new NSAutoreleasePool())
			{
				Statistics.AddEvent(ResourceStrings.Get(15568), ResourceStrings.Get(15593));
				Statistics.AddEvent(ResourceStrings.Get(13821), ResourceStrings.Get(15636));
			}
			// The Completed state is set only from Running. Canceled, Failed and Aborted states
			// are kept as they are.
			if (_state == TransferState.Running)
			{
				_state = TransferState.Completed;
			}
			_isFinished = true;
			_isRunning = false;
			// The static handler is removed here so that a later session does not receive item
			// events for this one.
			TransferItem.StateChanged -= OnItemStateChanged;
			FinishOnMainThread(true);
		}

		private void SendTaskEvent(TransferTask task, string result)
		{
			string action = null;
			if (task == null)
			{
				action = ResourceStrings.Get(15688);
			}
			else if (task is ContactTransferTask)
			{
				action = ResourceStrings.Get(13544);
			}
			else if (task is MusicTransferTask)
			{
				action = ResourceStrings.Get(15721);
			}
			else if (task is MessageTransferTask)
			{
				action = ResourceStrings.Get(15736);
			}
			else if (task is CallLogTransferTask)
			{
				action = ResourceStrings.Get(15749);
			}
			else if (task is CalendarTransferTask)
			{
				action = ResourceStrings.Get(15762);
			}
			else if (task is AppTransferTask)
			{
				action = ResourceStrings.Get(13178);
			}
			else if (task is PhotoTransferTask)
			{
				action = ResourceStrings.Get(15773);
			}
			else if (task is VideoTransferTask)
			{
				action = ResourceStrings.Get(15790);
			}
			if (action != null)
			{
				Analytics.Instance.SendEvent(ResourceStrings.Get(15661), action, result, null);
			}
		}

		private void FinishOnMainThread(object state)
		{
			BeginInvokeOnMainThread(() =>
			{
				// An exit code of 1 marks a run that was not stopped. Stop sets 0 and leaves
				// _isStopped true, so the view shows Stopped before Finished.
				if (!_isStopped)
				{
					_exitCode = 1;
				}
				else
				{
					_view.SetState(ViewState.Stopped);
				}
				_view.SetOverallProgress(1f);
				_view.SetState(ViewState.Finished);
			});
		}

		public void TransferWindowWillClose(object sender, EventArgs e)
		{
			NSNotification notification = (NSNotification)sender;
			NSWindow window = (NSWindow)notification.Object;
			if (window == _view.TransferWindow)
			{
				Console.WriteLine(ResourceStrings.Get(15797));
				NSApplication.SharedApplication.EndSheet(_view.TransferWindow);
				Cleanup();
			}
		}

		private bool EnsureConnected(TransferDevice device)
		{
			if (device != null)
			{
				if (!IsTransferCanceled)
				{
					if (!device.Device.IsConnected)
					{
						AsyncOperation operation = DeviceService.BeginReconnect(device.Device, null, null);
						if (operation != null)
						{
							_currentOperation = operation;
							operation.Wait();
							_currentOperation = null;
						}
					}
				}
				return device.Device.IsConnected;
			}
			return false;
		}

		private void RefreshTargetFreeSpace()
		{
			// A failed sync is retried once. If it is still not complete, free space is treated as
			// unlimited rather than blocking the transfer.
			if (_targetDevice.Storage.SyncState != SyncState.Completed)
			{
				_currentOperation = _targetDevice.Storage.BeginSync(null, null);
				_currentOperation.Wait();
				_currentOperation = null;
				if (_targetDevice.Storage.SyncState == SyncState.Failed)
				{
					DebugLog.Write(ResourceStrings.Get(15850));
					_currentOperation = _targetDevice.Storage.BeginSync(null, null);
					_currentOperation.Wait();
					_currentOperation = null;
				}
			}
			if (_targetDevice.Storage.SyncState == SyncState.Completed)
			{
				_availableSpace = _targetDevice.Storage.FreeSpace.Bytes;
			}
			else
			{
				DebugLog.Write(ResourceStrings.Get(15971));
				_availableSpace = long.MaxValue;
			}
		}

		public bool TryReserveSpace(long size)
		{
			// The comparison is strict, so a size equal to the remaining space is refused. On
			// refusal nothing is subtracted, and the user is notified at most once per session.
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

		private void NotifyLowSpace()
		{
			// This flag keeps repeated refusals from queuing more than one main-thread
			// notification.
			if (!_lowSpaceNotified)
			{
				_lowSpaceNotified = true;
				InvokeOnMainThread(() => HandleLowSpace());
			}
		}

		private void HandleLowSpace()
		{
		}

		public void ReportProgress(int taskId, int steps)
		{
			// This may be called from worker threads. The fraction is read when the main thread
			// runs the lambda, so it shows the latest total. _totalSteps is 0 only when there are
			// no tasks, and then no worker runs.
			_completedSteps += steps;
			BeginInvokeOnMainThread(() => _view.SetOverallProgress((float)_completedSteps / (float)_totalSteps));
		}

		private void OnItemStateChanged(object sender, ItemStateChangedEventArgs e)
		{
			BeginInvokeOnMainThread(() =>
			{
				switch (e.State)
				{
					case ItemState.None:
					case ItemState.Waiting:
						_view.SetItemStatus(e.ItemId, ItemStatus.Waiting);
						break;
					case ItemState.Preparing:
						_view.SetItemStatus(e.ItemId, ItemStatus.Running);
						break;
					case ItemState.Transferring:
					case ItemState.Processing:
						_view.SetItemStatus(e.ItemId, ItemStatus.Running);
						break;
					case ItemState.Completed:
						_view.SetItemStatus(e.ItemId, ItemStatus.Done);
						TransferItem completedItem = sender as TransferItem;
						// ProgressFinished makes sure each completed item's message is shown once,
						// even if Completed is raised more than once.
						if (!completedItem.ProgressFinished)
						{
							completedItem.ProgressFinished = true;
							_view.ShowMessage(completedItem.Message);
						}
						break;
					case ItemState.Failed:
					case ItemState.Error:
						_taskSucceeded = false;
						_view.SetItemStatus(e.ItemId, ItemStatus.Failed);
						TransferItem failedItem = sender as TransferItem;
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

		private void ShowItemError(int itemId, string errorKey)
		{
			DebugLog.Write(string.Format(ResourceStrings.Get(16082), itemId, errorKey));
			Console.WriteLine(ResourceStrings.Get(16082), itemId, errorKey);
			TransferErrorCode code;
			// Messages that match a known error key are shown as a coded error. Any other text is
			// shown as it is.
			if (errorKey != null && ErrorCodes.TryGetValue(errorKey, out code))
			{
				_view.SetItemError(itemId, code);
				return;
			}
			_view.SetItemErrorText(itemId, errorKey);
		}

		private void OnTaskProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			BeginInvokeOnMainThread(() =>
			{
				TransferTask task = (TransferTask)sender;
				// Indeterminate, overall and bulk tasks report per category. Every other kind
				// reports per item through UserState.
				if (task.Kind == TaskKind.Indeterminate || task.Kind == TaskKind.Overall || task.Kind == TaskKind.Bulk)
				{
					if (task.Kind == TaskKind.Indeterminate)
					{
						_view.RefreshCategory(task.Id);
					}
					else
					{
						// Only Android and Windows Phone targets get a numeric category
						// percentage. Other targets only have the category refreshed.
						if (_targetDevice.Info.Platform == DevicePlatform.Android || _targetDevice.Info.Platform == DevicePlatform.WindowsPhone)
						{
							_view.SetCategoryProgress(task.Id, e.ProgressPercentage);
						}
						else
						{
							_view.RefreshCategory(task.Id);
						}
						// When the tag matches this marker, the view switches to a busy state. The
						// next per-item progress event switches it back to normal.
						if (ProgressTag == ResourceStrings.Get(18616))
						{
							Console.WriteLine(ResourceStrings.Get(5331));
							_view.SetState(ViewState.Busy);
							_showingBusy = true;
						}
					}
				}
				else
				{
					if (_showingBusy)
					{
						_view.SetState(ViewState.Normal);
						_showingBusy = false;
					}
					TransferItem item = e.UserState as TransferItem;
					if (item != null)
					{
						// ProgressPercentage runs from 0 to 100, and the view expects a value from
						// 0 to 1. For example, 45 becomes 0.45.
						_view.SetItemProgress(item.Id, e.ProgressPercentage / 100f);
					}
				}
			});
		}

		private void SetCategoryState(int categoryId, CategoryState state)
		{
			// This call is synchronous, so the category state is on screen before the worker
			// starts the task.
			InvokeOnMainThread(() => _view.SetCategoryState(categoryId, state));
		}

		private int PrepareTransfer()
		{
			int result = 0;
			// A limited transfer skips task preparation, source sync and the space check entirely,
			// and always reports success.
			if (IsLimited())
			{
				return result;
			}
			_view.SetInteractive(false);
			PrepareTasks();
			SyncSourceStorage();
			_view.SetInteractive(true);
			// The free-space check shows modal alerts, so it has to run on the main thread.
			// InvokeOnMainThread is synchronous, so result is set before it is returned below.
			InvokeOnMainThread(() =>
			{
				result = CheckFreeSpace();
				if (result != 0)
				{
					_exitCode = 0;
					// Closing the window raises WillClose, which ends the sheet and runs Cleanup.
					// That in turn stops the modal loop inside Start, which returns the 0 exit
					// code.
					_view.TransferWindow.Close();
				}
			});
			return result;
		}

		private void PrepareTasks()
		{
			foreach (TransferTask task in _tasks)
			{
				task.Prepare();
			}
		}

		private void SyncSourceStorage()
		{
			if (_sourceDevice.Storage.SyncState != SyncState.Completed)
			{
				_currentOperation = _sourceDevice.Storage.BeginSync(null, null);
				_currentOperation.Wait();
				_currentOperation = null;
			}
		}

		private int CheckFreeSpace()
		{
			if (!HasEnoughSpace())
			{
				DebugLog.Write(ResourceStrings.Get(16287));
				return -1;
			}
			return 0;
		}

		private long GetClearableSize()
		{
			long size = 0L;
			foreach (TransferTask task in _tasks)
			{
				size += task.ExistingSize;
			}
			return size;
		}

		public bool HasEnoughSpace()
		{
			int response = 0;
			bool enough = false;
			bool retry = false;
			do
			{
				if (_targetDevice == null || !_targetDevice.Device.IsConnected)
				{
					Console.WriteLine(ResourceStrings.Get(16380));
					DebugLog.Write(ResourceStrings.Get(16380));
					break;
				}
				RefreshTargetFreeSpace();
				if (_isClearData)
				{
					// When the target is cleared first, the space held by existing data counts as
					// free. This sum is taken before the required sizes are compared.
					_availableSpace += GetClearableSize();
				}
				long required = 0L;
				foreach (TransferTask task in _tasks)
				{
					required += task.RequiredSpace;
				}
				// A required size of zero counts as enough even when the free space is unknown or
				// zero. When the sync fails, free space is taken as long.MaxValue, so the check
				// passes.
				enough = required == 0L || _availableSpace > required;
				if (enough)
				{
					// Whatever is left after the reservation is what later TryReserveSpace calls
					// draw from.
					_availableSpace -= required;
					break;
				}
				// The message uses the device's reported free bytes and whole mebibytes, rounded
				// down. For example, 1610612736 bytes is shown as 1536.
				string message = string.Format(ResourceStrings.Get(16505), _targetDevice.Storage.FreeSpace.Bytes / 1048576L, required / 1048576L);
				if (_sourceDevice != null && _targetDevice.Device.ConnectionType == ConnectionType.Wifi)
				{
					Statistics.AddEvent(ResourceStrings.Get(16556), ResourceStrings.Get(16589));
					Statistics.SetProperty(ResourceStrings.Get(16556), message);
				}
				else
				{
					Statistics.AddEvent(ResourceStrings.Get(16630), message);
				}
				DebugLog.Write(string.Format(ResourceStrings.Get(16669), required, _availableSpace));
				// A Windows Phone target only gets an informational alert. The result is always
				// false here, whatever the user chooses.
				if (_targetDevice.Info.Platform == DevicePlatform.WindowsPhone)
				{
					NSAlert stopAlert = _view.CreateAlert(AlertKind.LowSpaceUnsupported, ResourceStrings.Get(16801));
					response = stopAlert.RunModal();
					enough = false;
					break;
				}
				NSAlert alert = _view.CreateAlert(AlertKind.LowSpace, ResourceStrings.Get(16832));
				response = alert.RunModal();
				// A response of 0 from the low-space alert is treated as permission to go on
				// despite the shortage.
				if (response == 0)
				{
					enough = true;
				}
			} while (retry);
			return enough;
		}

		public TransferState State
		{
			get { return _state; }
		}

		[Browsable(false)]
		public bool IsCompleted
		{
			get { return _state == TransferState.Completed; }
		}

		[Browsable(false)]
		public bool IsFailed
		{
			get { return _state == TransferState.Failed; }
		}

		[Browsable(false)]
		public bool IsTransferCanceled
		{
			get { return _state == TransferState.Canceled; }
		}

		public bool IsClearData
		{
			get { return _isClearData; }
		}

		public string ProgressTag
		{
			get { return _progressTag; }
			set
			{
				// Null and empty values are ignored, so the last non-empty tag is kept.
				if (!string.IsNullOrEmpty(value))
				{
					_progressTag = value;
				}
			}
		}

		public ITransferView View
		{
			get { return _view; }
		}

		public bool IsConnected
		{
			get { return _sourceDevice.Device.IsConnected && _targetDevice.Device.IsConnected; }
		}
	}
}
