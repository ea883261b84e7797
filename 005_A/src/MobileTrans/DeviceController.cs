using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using MonoMac.Foundation;
using MonoMac.AppKit;
using WMM.Device;

namespace MobileTrans
{

	/// <summary>
	/// A controller for a connected mobile device.
	/// </summary>
	public partial class DeviceController : NSObject, IDeviceController
	{
		#region Fields

		private static readonly object SyncObject = new object();

		private string m_title;

		private ConnectedDevice m_device;

		private DeviceTask m_connectTask;

		private ConnectionStatus m_status;

		/// <summary>
		/// The image name.
		/// </summary>
		private string m_lastImageName;

		/// <summary>
		/// The default device images.
		/// </summary>
		private string m_iosImages;

		/// <summary>
		/// The android device images.
		/// </summary>
		private string m_andriodImages;

		private string m_sonyandriodImages;

		private List<string> m_lockedModelList;

		/// <summary>
		/// Window controller.
		/// </summary>
		public WindowController m_windowController;

		public DeviceRole m_role;

		private NSWindow m_sheetWindow;

		private NSAlert m_alertForDevice;

		private bool m_syncCompleted;

		public bool IsAndroidAuthorizing;

		private ConnectViewState m_viewState;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the 'DeviceController' class.
		/// </summary>
		public DeviceController()
		{
			m_role = DeviceRole.Destination;
			m_iosImages = string.Concat(NSBundle.MainBundle.ResourcePath, ResourceStrings.Get(5541));
			m_andriodImages = string.Concat(NSBundle.MainBundle.ResourcePath, ResourceStrings.Get(5558));
			m_sonyandriodImages = string.Concat(NSBundle.MainBundle.ResourcePath, ResourceStrings.Get(5583));
		}

		#endregion

		#region Events

		public event EventHandler DeviceChanged;

		public event EventHandler Connected;

		public event EventHandler Disconnected;

		#endregion

		#region Properties

		public DeviceRole Role
		{
			get
			{
				return m_role;
			}
			set
			{
				m_role = value;
			}
		}

		public string Title
		{
			get
			{
				return m_title;
			}
			set
			{
				if (value != m_title)
				{
					m_title = value;
					UpdateDeviceName();
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public ConnectionStatus Status
		{
			get
			{
				return m_status;
			}
			set
			{
				SetStatus(value);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public ConnectedDevice Device
		{
			get
			{
				return m_device;
			}
			set
			{
				// Handlers move from the old device to the new one, so events from a replaced
				// device no longer reach this controller. Assigning the same device again does
				// nothing and raises no DeviceChanged.
				if (value != m_device)
				{
					if (m_device != null)
					{
						m_device.Connection.Connected -= OnConnectionReady;
						m_device.Connection.Disconnected -= OnDisconnected;
						m_device.Connection.Connecting -= OnConnecting;
						m_device.Connection.StepChanged -= OnConnectionStepChanged;
						m_device.Connection.ConnectionStopped -= OnConnectionStopped;
						m_device.Connection.Properties.NameChanged -= OnDeviceNameChanged;
						// Status is reset and the panel cleared before the field is replaced. The
						// view reset is queued on the main thread, so it can run after the new
						// device has already been set up.
						SetStatus(ConnectionStatus.Disconnected);
						BeginInvokeOnMainThread(ResetDeviceView);
					}
					m_device = value;
					if (m_device != null)
					{
						UpdateDeviceImage();
						m_device.Connection.Connected += OnConnectionReady;
						m_device.Connection.Disconnected += OnDisconnected;
						m_device.Connection.Connecting += OnConnecting;
						m_device.Connection.StepChanged += OnConnectionStepChanged;
						m_device.Connection.ConnectionStopped += OnConnectionStopped;
						m_device.Connection.Properties.NameChanged += OnDeviceNameChanged;
					}
					// UpdateForDevice runs inside OnDeviceChanged, so a non-null device starts
					// connecting on the main thread before DeviceChanged listeners are called.
					OnDeviceChanged(EventArgs.Empty);
				}
			}
		}

		#endregion

		private void OnApplicationConflict(object sender, ApplicationConflictEventArgs e)
		{
			InvokeOnMainThread(delegate
			{
				ShowApplicationConflict(sender, e);
			});
		}

		private void ShowApplicationConflict(object sender, ApplicationConflictEventArgs e)
		{
			int response = 0;
			string deviceName = e.Device.Info.DisplayName;
			int flags = e.Flags;
			bool showPrompt = e.ShowPrompt;
			m_alertForDevice = null;
			// Each test needs both bits of its mask to be set. The application check comes first,
			// so when both masks match only the application alert is shown. Response 1 launches an
			// application; with no alert the response stays 0.
			if ((flags & 65537) == 65537)
			{
				if (showPrompt)
				{
					m_alertForDevice = m_windowController.CreateAlert(AlertKind.ConflictingApplication, deviceName);
					response = m_alertForDevice.RunSheetModal(m_windowController.ConnectWindow);
				}
			}
			else if ((flags & 65538) == 65538)
			{
				if (showPrompt)
				{
					m_alertForDevice = m_windowController.CreateAlert(AlertKind.ConflictingService, deviceName);
					response = m_alertForDevice.RunSheetModal(m_windowController.ConnectWindow);
				}
			}
			if (response == 1)
			{
				NSWorkspace.SharedWorkspace.LaunchApplication(ResourceStrings.Get(2936));
			}
			m_alertForDevice = null;
		}

		/// <summary>
		/// May be called from any thread. The status is stored right away, but the panel is updated
		/// later on the main thread by ApplyViewState, which reads m_viewState as it is when it
		/// runs, so quick calls in a row show only the latest state.
		/// </summary>
		private void SetStatus(ConnectionStatus status)
		{
			m_status = status;
			ConnectViewState viewState = ConnectViewState.Waiting;
			switch (status)
			{
				case ConnectionStatus.Disconnected:
					Console.WriteLine(ResourceStrings.Get(2949));
					viewState = ConnectViewState.Waiting;
					break;
				case ConnectionStatus.Connecting:
					Console.WriteLine(ResourceStrings.Get(3020));
					viewState = ConnectViewState.Connecting;
					break;
				case ConnectionStatus.Connected:
					Console.WriteLine(ResourceStrings.Get(3097));
					viewState = ConnectViewState.Connected;
					break;
				case ConnectionStatus.Failed:
					Console.WriteLine(ResourceStrings.Get(3162));
					viewState = ConnectViewState.Failed;
					break;
				case ConnectionStatus.ConnectedAlternate:
					Console.WriteLine(ResourceStrings.Get(3229));
					viewState = ConnectViewState.ConnectedAlternate;
					break;
			}
			m_viewState = viewState;
			Console.WriteLine(m_viewState);
			BeginInvokeOnMainThread(ApplyViewState);
		}

		private void RefreshWindow()
		{
			if (m_windowController != null)
			{
				m_windowController.Refresh();
			}
		}

		/// <summary>
		/// Clearing m_lastImageName and passing the current status back through SetStatus makes the
		/// panel redraw every piece it shows.
		/// </summary>
		public void Refresh()
		{
			m_lastImageName = string.Empty;
			SetStatus(m_status);
			RefreshDeviceInfo();
			UpdateDeviceName();
		}

		private void UpdateForDevice()
		{
			RefreshDeviceInfo();
			UpdateDeviceName();
			if (m_device != null)
			{
				SetStatus(ConnectionStatus.Connecting);
				BeginInvokeOnMainThread(Connect);
			}
			else
			{
				SetStatus(ConnectionStatus.Disconnected);
			}
		}

		private void UpdateDeviceName()
		{
			string deviceName = string.Empty;
			if (m_device != null)
			{
				DeviceInfo info = m_device.Info;
				deviceName = string.Format(ResourceStrings.Get(3302), info.DisplayName);
				Console.WriteLine(ResourceStrings.Get(3309), deviceName);
			}
			if (m_windowController != null)
			{
				BeginInvokeOnMainThread(delegate
				{
					if (m_role == DeviceRole.Destination)
					{
						m_windowController.SetDeviceName(DevicePanel.Destination, deviceName);
					}
					else
					{
						m_windowController.SetDeviceName(DevicePanel.Source, deviceName);
					}
				});
			}
		}

		private void UpdateDeviceImage()
		{
			if (m_device == null)
			{
				return;
			}
			// BlackBerry uses its own image set. Any platform that is neither Android nor
			// BlackBerry falls back to the iOS images.
			if (m_device.Info.Platform == DevicePlatform.Android)
			{
				m_lastImageName = m_andriodImages;
			}
			else if (m_device.Info.Platform == DevicePlatform.BlackBerry)
			{
				m_lastImageName = m_sonyandriodImages;
			}
			else
			{
				m_lastImageName = m_iosImages;
			}
			LoadDeviceImage(m_lastImageName);
		}

		private void LoadDeviceImage(string imagePath)
		{
			// The lock only covers the synchronous hand-off to the main thread. A failure to load
			// the image is logged and the current image stays in place.
			lock (this)
			{
				InvokeOnMainThread(delegate
				{
					try
					{
						NSImage image = new NSImage(imagePath);
						if (m_role == DeviceRole.Destination)
						{
							m_windowController.SetDeviceImage(DevicePanel.Destination, image);
						}
						else
						{
							m_windowController.SetDeviceImage(DevicePanel.Source, image);
						}
					}
					catch (Exception)
					{
						Console.WriteLine(ResourceStrings.Get(22206));
					}
				});
			}
		}

		private void LoadDeviceImageAsync(string imagePath)
		{
			ThreadPool.QueueUserWorkItem(LoadDeviceImageWorker, imagePath);
		}

		public void Disconnect()
		{
			if (m_device == null)
			{
				return;
			}
			m_device.Connection.Disconnect(null, null);
		}

		public void Connect()
		{
			if (m_device == null)
			{
				return;
			}
			if (m_device.Connection.State == ConnectionState.Connected)
			{
				if (m_device.Info.Platform == DevicePlatform.BlackBerry)
				{
					SetStatus(ConnectionStatus.ConnectedAlternate);
				}
				else
				{
					SetStatus(ConnectionStatus.Connected);
				}
				RaiseConnected(EventArgs.Empty);
			}
			else if (m_device.Connection.State == ConnectionState.Connecting)
			{
				SetStatus(ConnectionStatus.Connecting);
			}
			else
			{
				SetStatus(ConnectionStatus.Connecting);
				BeginConnecting();
			}
		}

		/// <summary>
		/// DisplayName is read before the null test, so this method expects a device to be set. The
		/// task is kept so Cancel can cancel it.
		/// </summary>
		private void BeginConnecting()
		{
			Console.WriteLine(ResourceStrings.Get(3477), m_device.Info.DisplayName);
			if (m_device != null)
			{
				DeviceTask task = m_device.Connection.BeginConnect(ConnectPurpose.Transfer, IntPtr.Zero, ConnectFlags.None, null, null);
				m_connectTask = task;
				if (task != null)
				{
					task.ProgressChanged += OnConnectProgress;
				}
			}
		}

		private void OnConnectProgress(object sender, ProgressChangedEventArgs e)
		{
			BeginInvokeOnMainThread(delegate
			{
				Console.WriteLine(ResourceStrings.Get(22219), e.ProgressPercentage);
				if (m_windowController != null)
				{
					if (m_role == DeviceRole.Destination)
					{
						// Progress arrives as a percentage and is scaled to 0..1. For example, 45
						// becomes 0.45.
						m_windowController.SetProgress(DevicePanel.Destination, e.ProgressPercentage / 100f);
					}
					else
					{
						m_windowController.SetProgress(DevicePanel.Source, e.ProgressPercentage / 100f);
					}
				}
			});
		}

		/// <summary>
		/// Records a failure only when the device exists and is not connected, so a connection that
		/// succeeded late is not counted as a failure.
		/// </summary>
		private void ReportConnectFailure()
		{
			using (new NSAutoreleasePool())
			{
				ConnectedDevice device = m_device;
				if (device != null && device.Connection.State != ConnectionState.Connected)
				{
					StatisticsEvent.Send(ResourceStrings.Get(3540));
					Statistics.SetValue(ResourceStrings.Get(3581), string.Concat(device.Info.Manufacturer, ResourceStrings.Get(3616), device.Info.Model));
					Statistics.SetFlag(ResourceStrings.Get(3619), ResourceStrings.Get(3650));
					SetStatus(ConnectionStatus.Failed);
				}
			}
		}

		/// <summary>
		/// Blocks the calling thread until the device info sync finishes. Statistics and the
		/// Connected event are sent only if the device is still set and connected after that wait.
		/// </summary>
		private void OnConnectionReady(object sender, EventArgs e)
		{
			Console.WriteLine(ResourceStrings.Get(3677));
			if (m_device.Info.SyncState != SyncStatus.Completed)
			{
				DeviceTask task = m_device.Info.BeginSync(null, null);
				if (task != null)
				{
					task.Wait();
				}
			}
			if (m_device != null && m_device.Connection.IsConnected)
			{
				ReportVendorStatistics();
				ReportDeviceStatistics();
				OnConnected(sender, e);
			}
		}

		private void OnDeviceBusy(object sender, EventArgs e)
		{
			BeginInvokeOnMainThread(ShowDeviceBusy);
		}

		private void OnDeviceIdle(object sender, EventArgs e)
		{
			BeginInvokeOnMainThread(HideDeviceBusy);
		}

		private void OnConnected(object sender, EventArgs e)
		{
			UpdateDeviceName();
			RefreshDeviceInfo();
			Console.WriteLine(ResourceStrings.Get(3754), m_device.Info.DisplayName);
			if (m_device.Info.Platform == DevicePlatform.BlackBerry)
			{
				SetStatus(ConnectionStatus.ConnectedAlternate);
			}
			else
			{
				SetStatus(ConnectionStatus.Connected);
			}
			RaiseConnected(e);
		}

		private void OnDisconnected(object sender, EventArgs e)
		{
			Console.WriteLine(ResourceStrings.Get(3827));
			// Only disconnects from the current device's connection count. Any disconnect is shown
			// as Failed, not as Disconnected.
			if (m_device != null && sender == m_device.Connection)
			{
				SetStatus(ConnectionStatus.Failed);
				EventHandler handler = Disconnected;
				if (handler != null)
				{
					handler(this, e);
				}
			}
		}

		private void OnConnecting(object sender, EventArgs e)
		{
			Console.WriteLine(ResourceStrings.Get(3862));
			SetStatus(ConnectionStatus.Connecting);
		}

		private void OnConnectionStepChanged(object sender, ConnectionStepEventArgs e)
		{
			BeginInvokeOnMainThread(delegate
			{
				HandleConnectionStep(sender, e);
			});
		}

		private void HandleConnectionStep(object sender, ConnectionStepEventArgs e)
		{
			Console.WriteLine(ResourceStrings.Get(3897));
			ConnectedDevice device = m_device;
			// Prompts are only relevant while a connection is still pending. Once connected, late
			// step events are ignored.
			if (device == null || device.Connection.IsConnected)
			{
				return;
			}
			SheetResult result = SheetResult.None;
			switch (e.Step)
			{
				// Each prompt case first records its PromptState, so a repeated event for the same
				// step does not open a second sheet while the first is showing. The state is put
				// back to None once the sheet returns, so the same prompt can be shown again
				// later.
				case ConnectionStep.WaitingForUsbDebugging:
					if (device.Connection.PromptState != PromptKind.UsbDebugging)
					{
						device.Connection.PromptState = PromptKind.UsbDebugging;
						CloseSheets();
						result = RunSheet(m_windowController.USBDebugTipWindow, GetSheetParent());
						// The local copy cannot become null, so these null tests always pass.
						// StopConnecting runs only when the user cancels.
						if (result == SheetResult.Cancel && device != null)
						{
							device.Connection.StopConnecting();
						}
						if (device != null)
						{
							device.Connection.PromptState = PromptKind.None;
						}
					}
					break;
				case ConnectionStep.PairingRejected:
					if (device.Info.Platform == DevicePlatform.IOS)
					{
						CloseSheets();
						device.Connection.StopConnecting();
						if (device != null)
						{
							device.Connection.PromptState = PromptKind.None;
						}
					}
					break;
				case ConnectionStep.WaitingForAuthorization:
					if (device.Connection.PromptState != PromptKind.Authorization)
					{
						device.Connection.PromptState = PromptKind.Authorization;
						CloseSheets();
						if (device.Info.Platform == DevicePlatform.IOS)
						{
							Console.WriteLine(ResourceStrings.Get(4061), device.Connection.Properties.ProductVersion.Major);
							result = PromptTrust(device.Connection.Properties.ProductVersion.Major);
							if (result == SheetResult.Cancel && device != null)
							{
								device.Connection.StopConnecting();
							}
						}
						else
						{
							Console.WriteLine(ResourceStrings.Get(3948));
							result = ShowAndroidAuthorization();
							// The Android authorization sheet stops the connection on Closed
							// rather than on Cancel. ShowAndroidAuthorization replaces the result
							// with Authorized when the device already reports that state.
							if (result == SheetResult.Closed && device != null)
							{
								device.Connection.StopConnecting();
							}
						}
						if (device != null)
						{
							device.Connection.PromptState = PromptKind.None;
						}
					}
					break;
				case ConnectionStep.WaitingForUnlock:
					if (device.Connection.PromptState != PromptKind.Unlock)
					{
						device.Connection.PromptState = PromptKind.Unlock;
						CloseSheets();
						Console.WriteLine(ResourceStrings.Get(4182));
						if (PromptUnlock() == SheetResult.Cancel && device != null)
						{
							device.Connection.StopConnecting();
						}
						if (device != null)
						{
							device.Connection.PromptState = PromptKind.None;
						}
					}
					break;
				case ConnectionStep.WaitingForReconnect:
					if (device.Connection.PromptState != PromptKind.Reconnect)
					{
						device.Connection.PromptState = PromptKind.Reconnect;
						CloseSheets();
						Console.WriteLine(ResourceStrings.Get(4283));
						result = RunSheet(m_windowController.AndroidReconnectTipWindow, GetSheetParent());
						// PromptState is reset before the cancel check here, which is the reverse
						// of the order used in the other cases.
						device.Connection.PromptState = PromptKind.None;
						if (result == SheetResult.Cancel && device != null)
						{
							device.Connection.StopConnecting();
						}
					}
					break;
				case ConnectionStep.AuthorizationAccepted:
					CloseSheets();
					break;
				case ConnectionStep.ConnectorBlocked:
					if (device.Connection.PromptState != PromptKind.ConnectorBlocked)
					{
						device.Connection.PromptState = PromptKind.ConnectorBlocked;
						CloseSheets();
						result = SheetResult.None;
						NSWindow attachedSheet = m_windowController.ConnectWindow.AttachedSheet;
						if (attachedSheet == null || attachedSheet == m_windowController.TransferWindow)
						{
							m_alertForDevice = m_windowController.CreateAlert(AlertKind.ConnectorBlocked, device.Info.DisplayName);
							result = (SheetResult)m_alertForDevice.RunSheetModal(GetSheetParent());
							if (result == SheetResult.Cancel && device != null)
							{
								device.Connection.StopConnecting();
							}
						}
						if (device != null)
						{
							device.Connection.PromptState = PromptKind.None;
						}
					}
					break;
				case ConnectionStep.InstallingConnector:
				case ConnectionStep.UpdatingConnector:
					// The Source panel is chosen for any role other than Destination.
					m_windowController.SetWaiting(m_role != DeviceRole.Destination ? DevicePanel.Source : DevicePanel.Destination, true);
					break;
				case ConnectionStep.ConnectorRejected:
					if (device.Connection.PromptState != PromptKind.ConnectorRejected)
					{
						device.Connection.PromptState = PromptKind.ConnectorRejected;
						CloseSheets();
						result = SheetResult.None;
						NSWindow attachedSheet = m_windowController.ConnectWindow.AttachedSheet;
						if (attachedSheet == null || attachedSheet == m_windowController.TransferWindow)
						{
							m_alertForDevice = m_windowController.CreateAlert(AlertKind.ConnectorRejected, device.Info.DisplayName);
							result = (SheetResult)m_alertForDevice.RunSheetModal(GetSheetParent());
							if (result == SheetResult.Cancel && device != null)
							{
								device.Connection.StopConnecting();
							}
						}
						if (device != null)
						{
							device.Connection.PromptState = PromptKind.None;
						}
					}
					break;
			}
		}

		private void OnConnectionStopped(object sender, EventArgs e)
		{
			lock (SyncObject)
			{
				InvokeOnMainThread(delegate
				{
					HandleConnectionStopped(sender, e);
				});
			}
		}

		/// <summary>
		/// Runs on the main thread. When the driver is missing, the driver sheet is shown only if
		/// no other sheet is attached; closing it reports a failure. Nothing is reported during hub
		/// shutdown or when the device is connected. Sheets are closed in every case.
		/// </summary>
		private void HandleConnectionStopped(object sender, EventArgs e)
		{
			m_connectTask = null;
			Console.WriteLine(ResourceStrings.Get(4378));
			ConnectedDevice device = m_device;
			if (device != null && !DeviceHub.IsShuttingDown && device.Connection.State != ConnectionState.Connected)
			{
				if (device.Connection.State == ConnectionState.DriverMissing)
				{
					if (m_windowController.ConnectWindow.AttachedSheet == null)
					{
						NSWindow driverWindow;
						if (device.Connection.Properties.ConnectionType == ConnectionType.Network)
						{
							// Argument 1 selects the network-connection driver window and 0 the
							// wired one.
							driverWindow = m_windowController.CreateDriverWindow(1);
						}
						else
						{
							driverWindow = m_windowController.CreateDriverWindow(0);
						}
						device.Connection.PromptState = PromptKind.Driver;
						SheetResult result = RunSheet(driverWindow, m_windowController.ConnectWindow);
						device.Connection.PromptState = PromptKind.None;
						if (result == SheetResult.Closed)
						{
							ReportConnectFailure();
						}
					}
				}
				else
				{
					ReportConnectFailure();
				}
			}
			CloseSheets();
		}

		private void OnRetryRequested(object sender, CancelEventArgs e)
		{
			Console.WriteLine(ResourceStrings.Get(4413));
			if (!e.Cancel)
			{
				BeginInvokeOnMainThread(Connect);
			}
			else
			{
				ReportConnectFailure();
			}
		}

		/// <summary>
		/// Only a successful result closes sheets and reconnects. Other results are ignored here,
		/// unlike in GrabSyncCompleted.
		/// </summary>
		private void GrabLoadDataCompleted(object sender, SyncCompletedEventArgs e)
		{
			if (e.Result == ResultCode.Succesful)
			{
				BeginInvokeOnMainThread(delegate
				{
					CloseSheets();
					m_syncCompleted = true;
					Connect();
				});
			}
		}

		private void GrabSyncCompleted(object sender, SyncCompletedEventArgs e)
		{
			if (e.Result == ResultCode.Succesful)
			{
				BeginInvokeOnMainThread(delegate
				{
					CloseSheets();
					m_syncCompleted = true;
					Connect();
				});
			}
			else if (e.Result == ResultCode.Fail)
			{
				BeginInvokeOnMainThread(CloseSheets);
				ReportConnectFailure();
			}
		}

		private void OnDeviceNameChanged(object sender, EventArgs e)
		{
			Console.WriteLine(ResourceStrings.Get(4448));
			UpdateDeviceName();
		}

		private void OnDeviceChanged(EventArgs e)
		{
			UpdateForDevice();
			EventHandler handler = DeviceChanged;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void RaiseConnected(EventArgs e)
		{
			Console.WriteLine(ResourceStrings.Get(4501));
			EventHandler handler = Connected;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// Stops the device connection and also cancels the connect task if one exists, in case its
		/// connection has already been replaced.
		/// </summary>
		public void Cancel()
		{
			if (m_device != null)
			{
				m_device.Connection.StopConnecting();
			}
			DeviceTask task = m_connectTask;
			if (task != null)
			{
				task.Cancel();
			}
		}

		/// <summary>
		/// A sheet is shown only when nothing is attached to the connect window, or when the
		/// transfer window is what is attached. Otherwise None is returned at once. m_sheetWindow
		/// is set while the sheet runs so CloseSheets can end it.
		/// </summary>
		private SheetResult RunSheet(NSWindow window, NSWindow parentWindow)
		{
			SheetResult result = SheetResult.None;
			NSWindow attachedSheet = m_windowController.ConnectWindow.AttachedSheet;
			if (attachedSheet == null || attachedSheet == m_windowController.TransferWindow)
			{
				SheetRunner.GetInstance().DocWindow = parentWindow;
				m_sheetWindow = window;
				result = (SheetResult)SheetRunner.GetInstance().RunModal(window);
				m_sheetWindow = null;
			}
			return result;
		}

		private SheetResult ShowAndroidAuthorization()
		{
			SheetResult result = SheetResult.None;
			m_syncCompleted = false;
			IsAndroidAuthorizing = true;
			result = RunSheet(m_windowController.AndroidAuthorizeTipWindow, GetSheetParent());
			IsAndroidAuthorizing = false;
			if (m_device != null && m_device.Connection.State == ConnectionState.Authorized)
			{
				result = SheetResult.Authorized;
			}
			return result;
		}

		private SheetResult ShowTrustAlert(int majorVersion)
		{
			m_device.Connection.PromptState = PromptKind.Authorization;
			// System major version 11 and later uses a different trust alert.
			if (majorVersion >= 11)
			{
				m_alertForDevice = m_windowController.CreateAlert(AlertKind.TrustComputerNewSystem, m_device.Info.DisplayName);
			}
			else
			{
				m_alertForDevice = m_windowController.CreateAlert(AlertKind.TrustComputer, m_device.Info.DisplayName);
			}
			SheetResult result = (SheetResult)m_alertForDevice.RunSheetModal(GetSheetParent());
			if (m_device != null)
			{
				m_device.Connection.PromptState = PromptKind.None;
			}
			m_alertForDevice = null;
			return result;
		}

		private SheetResult PromptTrust(int majorVersion)
		{
			SheetResult result = SheetResult.None;
			NSWindow attachedSheet = m_windowController.ConnectWindow.AttachedSheet;
			if (attachedSheet == null || attachedSheet == m_windowController.TransferWindow)
			{
				result = ShowTrustAlert(majorVersion);
			}
			return result;
		}

		private SheetResult ShowUnlockAlert()
		{
			m_device.Connection.PromptState = PromptKind.Unlock;
			m_alertForDevice = m_windowController.CreateAlert(AlertKind.UnlockDevice, m_device.Info.DisplayName);
			SheetResult result = (SheetResult)m_alertForDevice.RunSheetModal(GetSheetParent());
			if (m_device != null)
			{
				m_device.Connection.PromptState = PromptKind.None;
			}
			m_alertForDevice = null;
			return result;
		}

		private SheetResult PromptUnlock()
		{
			SheetResult result = SheetResult.None;
			NSWindow attachedSheet = m_windowController.ConnectWindow.AttachedSheet;
			if (attachedSheet == null || attachedSheet == m_windowController.TransferWindow)
			{
				result = ShowUnlockAlert();
			}
			return result;
		}

		/// <summary>
		/// New sheets are stacked on the sheet already attached, if any, instead of on the connect
		/// window.
		/// </summary>
		private NSWindow GetSheetParent()
		{
			NSWindow attachedSheet = m_windowController.ConnectWindow.AttachedSheet;
			if (attachedSheet != null)
			{
				return attachedSheet;
			}
			return m_windowController.ConnectWindow;
		}

		/// <summary>
		/// Ends both the alert and the sheet modal session with code -1002, so a RunSheet or
		/// RunSheetModal call still waiting returns that code instead of a button result.
		/// </summary>
		private void CloseSheets()
		{
			NSAlert alert = m_alertForDevice;
			if (alert != null)
			{
				NSApplication.SharedApplication.EndSheet((NSWindow)alert.Window);
				NSApplication.SharedApplication.StopModalWithCode(-1002);
				m_alertForDevice = null;
			}
			NSWindow sheetWindow = m_sheetWindow;
			if (sheetWindow != null)
			{
				NSApplication.SharedApplication.StopModalWithCode(-1002);
				sheetWindow.Close();
				m_sheetWindow = null;
			}
		}

		/// <summary>
		/// Assigns this controller a device that is neither of the two excluded devices, so two
		/// controllers do not take the same phone. If every attached device is excluded, Device is
		/// left unchanged.
		/// </summary>
		public void SelectDevice(ConnectedDevice firstExcluded, ConnectedDevice secondExcluded)
		{
			if (m_lockedModelList == null)
			{
				m_lockedModelList = new List<string>();
			}
			ConnectedDevice[] devices = DeviceHub.Instance.GetDevices();
			foreach (ConnectedDevice device in devices)
			{
				string deviceId = device.Connection.Properties.UniqueId;
				if (device != firstExcluded && device != secondExcluded)
				{
					// A device not yet in the list is picked first and recorded; once every
					// candidate has been used, the loop below picks the least recently used one.
					if (!m_lockedModelList.Contains(deviceId))
					{
						Device = device;
						m_lockedModelList.Add(deviceId);
						return;
					}
				}
			}
			// Iterates over a copy because the list is changed inside the loop. A picked id is
			// moved to the end, so the list stays ordered from least to most recently used; ids
			// whose device is no longer attached are dropped.
			foreach (string deviceId in m_lockedModelList.ToArray())
			{
				ConnectedDevice device = FindDevice(deviceId, devices);
				if (device != null)
				{
					if (device != firstExcluded && device != secondExcluded)
					{
						Device = device;
						m_lockedModelList.Remove(deviceId);
						m_lockedModelList.Add(deviceId);
						return;
					}
				}
				else
				{
					m_lockedModelList.Remove(deviceId);
				}
			}
		}

		private static ConnectedDevice FindDevice(string deviceId, ConnectedDevice[] devices)
		{
			foreach (ConnectedDevice device in devices)
			{
				string uniqueId = device.Connection.Properties.UniqueId;
				if (string.Equals(uniqueId, deviceId))
				{
					return device;
				}
			}
			return null;
		}

		private void ReportPlatform()
		{
			using (new NSAutoreleasePool())
			{
				DevicePlatform platform = m_device.Info.Platform;
				if (platform == DevicePlatform.Android)
				{
					Statistics.AddValue(ResourceStrings.Get(4536), ResourceStrings.Get(4569));
				}
				else if (platform == DevicePlatform.IOS)
				{
					Statistics.AddValue(ResourceStrings.Get(4536), ResourceStrings.Get(4612));
				}
				else if (platform == DevicePlatform.WindowsPhone)
				{
					Statistics.AddValue(ResourceStrings.Get(4536), ResourceStrings.Get(4653));
				}
			}
		}

		private void ReportVendorStatistics()
		{
			using (new NSAutoreleasePool())
			{
				DevicePlatform platform = m_device.Info.Platform;
				if (platform == DevicePlatform.IOS)
				{
					IosDeviceInfo iosInfo = m_device.Info as IosDeviceInfo;
					if (iosInfo != null)
					{
						Statistics.AddValue(ResourceStrings.Get(4696), string.Concat(ResourceStrings.Get(4723), iosInfo.WebName));
						Console.WriteLine(ResourceStrings.Get(4730));
					}
				}
				else if (platform == DevicePlatform.WindowsPhone)
				{
					string manufacturer = m_device.Info.Manufacturer;
					if (!string.IsNullOrEmpty(manufacturer))
					{
						if (manufacturer.IndexOf(ResourceStrings.Get(4787), StringComparison.CurrentCultureIgnoreCase) >= 0)
						{
							Statistics.AddValue(ResourceStrings.Get(4696), ResourceStrings.Get(4798));
							Console.WriteLine(ResourceStrings.Get(4815));
						}
					}
				}
			}
		}

		private void ReportDeviceStatistics()
		{
			using (new NSAutoreleasePool())
			{
				DevicePlatform platform = m_device.Info.Platform;
				switch (platform)
				{
					case DevicePlatform.Android:
						string androidKey = ResourceStrings.Get(4880);
						DevicePlatform androidPlatform = m_device.Info.Platform;
						Statistics.SetValue(androidKey, TextUtil.Normalize(string.Concat(androidPlatform.ToString(), ResourceStrings.Get(3616), m_device.Info.OSVersion)));
						if (m_device.Info.HasRoot)
						{
							Statistics.AddValue(ResourceStrings.Get(4925), ResourceStrings.Get(4946));
						}
						else
						{
							Statistics.AddValue(ResourceStrings.Get(4925), ResourceStrings.Get(4955));
						}
						break;
					case DevicePlatform.IOS:
						string iosKey = ResourceStrings.Get(4968);
						DevicePlatform iosPlatform = m_device.Info.Platform;
						Statistics.SetValue(iosKey, TextUtil.Normalize(string.Concat(iosPlatform.ToString(), ResourceStrings.Get(3616), m_device.Info.OSVersion)));
						break;
					case DevicePlatform.WindowsPhone:
						Statistics.SetValue(ResourceStrings.Get(5005), TextUtil.Normalize(string.Concat(m_device.Info.Platform.ToString(), ResourceStrings.Get(3616), m_device.Info.OSVersion)));
						break;
				}
				string model = TextUtil.Normalize(string.Concat(m_device.Info.Manufacturer, ResourceStrings.Get(3409), m_device.Info.Model));
				Statistics.SetValue(ResourceStrings.Get(5050), model.ToUpper());
				Statistics.SetValue(ResourceStrings.Get(5083), m_device.Info.Manufacturer.ToUpper());
				if (!string.IsNullOrEmpty(m_device.Info.Carrier))
				{
					Statistics.SetValue(ResourceStrings.Get(5106), m_device.Info.Carrier.ToUpper());
				}
				Statistics.SetValue(ResourceStrings.Get(5133), string.Format(ResourceStrings.Get(5166), m_device.Info.ScreenSize.Width, m_device.Info.ScreenSize.Height));
				// The total is the sum of internal, system and external bytes. Internal space
				// alone is also reported in GiB, using integer division before formatting, so 3.5
				// GiB is reported as 3.
				Statistics.SetValue(ResourceStrings.Get(5181), FormatSize(m_device.Storage.InternalSpace.TotalBytes + m_device.Storage.SystemSpace.TotalBytes + m_device.Storage.ExternalSpace.TotalBytes));
				if (m_device.Storage.InternalSpace.TotalBytes > 0L)
				{
					Statistics.AddValue(ResourceStrings.Get(5208), ResourceStrings.Get(5221));
				}
				if (m_device.Storage.ExternalSpace.TotalBytes > 0L)
				{
					Statistics.AddValue(ResourceStrings.Get(5208), ResourceStrings.Get(5236));
				}
				// Both the internal and the external flag can be added. The third value is added
				// only when neither storage has any bytes.
				if (m_device.Storage.ExternalSpace.TotalBytes <= 0L && m_device.Storage.InternalSpace.TotalBytes <= 0L)
				{
					Statistics.AddValue(ResourceStrings.Get(5208), ResourceStrings.Get(5255));
				}
				Statistics.SetValue(ResourceStrings.Get(5264), TextUtil.FormatNumber(m_device.Storage.InternalSpace.TotalBytes / 1024L / 1024L / 1024L, 2L));
			}
		}

		/// <summary>
		/// Uses 1024-based units. For example, 5,000,000 becomes 4 in the MiB format. Returns an
		/// empty string for zero, negative values, or sizes of 1 TiB and above.
		/// </summary>
		private string FormatSize(long size)
		{
			string text = string.Empty;
			if (size > 0L && size < 1024L)
			{
				text = string.Format(ResourceStrings.Get(5289), size);
			}
			else if (size >= 1024L && size < 1048576L)
			{
				text = string.Format(ResourceStrings.Get(5298), size / 1024L);
			}
			else if (size >= 1048576L && size < 1073741824L)
			{
				text = string.Format(ResourceStrings.Get(5309), size / 1048576L);
			}
			else if (size >= 1073741824L && size < 1099511627776L)
			{
				text = string.Format(ResourceStrings.Get(5320), size / 1073741824L);
			}
			return text;
		}

		private void ApplyViewState()
		{
			if (m_role == DeviceRole.Destination)
			{
				if (m_windowController != null)
				{
					m_windowController.SetConnectState(DevicePanel.Destination, m_viewState);
				}
			}
			else if (m_windowController != null)
			{
				m_windowController.SetConnectState(DevicePanel.Source, m_viewState);
			}
		}

		private void ShowDeviceBusy()
		{
			// The busy alert appears only for the Destination role. It is shown on the connect
			// window when that window has no sheet, and on the transfer window otherwise.
			// RunSheetModal blocks until HideDeviceBusy ends it.
			if (m_role == DeviceRole.Destination && m_windowController != null)
			{
				Console.WriteLine(ResourceStrings.Get(5331));
				m_windowController.SetInteractionState(InteractionState.Blocked);
				if (m_device.Connection.State == ConnectionState.Occupied)
				{
					Console.WriteLine(ResourceStrings.Get(5382));
					if (m_windowController.ConnectWindow.AttachedSheet == null)
					{
						m_alertForDevice = m_windowController.CreateAlert(AlertKind.DeviceOccupied, m_device.Info.DisplayName);
						m_alertForDevice.RunSheetModal(m_windowController.ConnectWindow);
						m_alertForDevice = null;
					}
					else
					{
						m_alertForDevice = m_windowController.CreateAlert(AlertKind.DeviceOccupied, m_device.Info.DisplayName);
						m_alertForDevice.RunSheetModal(m_windowController.TransferWindow);
						m_alertForDevice = null;
					}
				}
				else
				{
					Console.WriteLine(ResourceStrings.Get(5421));
				}
			}
		}

		/// <summary>
		/// Unlike ShowDeviceBusy, this does not check the role or whether a window controller
		/// exists.
		/// </summary>
		private void HideDeviceBusy()
		{
			Console.WriteLine(ResourceStrings.Get(5482));
			m_windowController.SetInteractionState(InteractionState.Normal);
			if (m_alertForDevice != null)
			{
				NSApplication.SharedApplication.EndSheet((NSWindow)m_alertForDevice.Window);
				NSApplication.SharedApplication.StopModal();
				m_alertForDevice = null;
			}
		}

		private void ResetDeviceView()
		{
			CloseSheets();
			if (m_role == DeviceRole.Destination)
			{
				m_windowController.SetProgress(DevicePanel.Destination, 0f);
			}
			else
			{
				m_windowController.SetProgress(DevicePanel.Source, 0f);
			}
		}
	}
}
