/*
 * Drives one side of a device-transfer window for a single connected phone, chosen as the Target
 * or Source panel by m_role. Assigning Device subscribes to that device's connection events,
 * starts a connect, and moves the panel through welcome, connecting, succeeded, failed or Windows
 * Phone states via SetStatus. Connection steps that need the user (USB debugging, trust, unlock,
 * reconnect, connector install) run modal sheets on the main thread, using the connection's
 * PromptState so the same prompt is not stacked. CloseSheets stops whichever alert or sheet is
 * running. Once connected, device and vendor details are passed to CJI.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using MonoMac.Foundation;
using MonoMac.AppKit;
using WMM.Device;
using A;
using MobileTrans.UI;

namespace MobileTrans
{

	/// <summary>
	/// A controller for a connected mobile device.
	/// </summary>
	public partial class DeviceController : NSObject, HGI
	{
		#region Fields

		/// <summary>
		/// Static, so one lock is shared by every controller; only OnConnectionStopped takes it.
		/// </summary>
		private static readonly object SyncObject = new object();

		private string m_title;

		/// <summary>
		/// The device being shown; replaced only through the Device setter, which moves event
		/// subscriptions along with it.
		/// </summary>
		private CBI m_device;

		/// <summary>
		/// Task returned by the last BeginConnect; cleared in HandleConnectionStopped and aborted
		/// by Cancel.
		/// </summary>
		private AGK m_connectTask;

		/// <summary>
		/// Last status given to SetStatus; Refresh applies it again.
		/// </summary>
		private IGI m_status;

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

		/// <summary>
		/// Image path used for BlackBerry devices in UpdateDeviceImage.
		/// </summary>
		private string m_sonyandriodImages;

		/// <summary>
		/// Device ids in the order SelectDevice handed them out, oldest first; it is created on the
		/// first SelectDevice call.
		/// </summary>
		private List<string> m_lockedModelList;

		/// <summary>
		/// Window controller.
		/// </summary>
		public Transface m_windowController;

		/// <summary>
		/// VFI.Z makes this controller update the Target panel; any other value updates the Source
		/// panel.
		/// </summary>
		public VFI m_role;

		/// <summary>
		/// The window RunSheet is currently running, kept so CloseSheets can stop and close it.
		/// </summary>
		private NSWindow m_sheetWindow;

		/// <summary>
		/// The alert currently running as a sheet, if any; CloseSheets and HideDeviceBusy use it to
		/// dismiss that alert.
		/// </summary>
		private NSAlert m_alertForDevice;

		/// <summary>
		/// Set to false when Android authorization starts and to true when a grab or sync reports
		/// IHK.I.
		/// </summary>
		private bool m_syncCompleted;

		/// <summary>
		/// True only while the Android authorization sheet is running.
		/// </summary>
		public bool IsAndroidAuthorizing;

		/// <summary>
		/// View state picked by SetStatus and read later on the main thread by ApplyViewState.
		/// </summary>
		private MobileState m_viewState;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the 'DeviceController' class.
		/// </summary>
		public DeviceController()
		{
			// New controllers default to the Target panel.
			m_role = VFI.Z;
			m_iosImages = string.Concat(NSBundle.MainBundle.ResourcePath, MKI.I(5541));
			m_andriodImages = string.Concat(NSBundle.MainBundle.ResourcePath, MKI.I(5558));
			m_sonyandriodImages = string.Concat(NSBundle.MainBundle.ResourcePath, MKI.I(5583));
		}

		#endregion

		#region Events

		/// <summary>
		/// Raised after a new Device has been wired up and UpdateForDevice has run.
		/// </summary>
		public event EventHandler DeviceChanged;

		/// <summary>
		/// Raised by Connect when the device is already connected and by OnConnected.
		/// </summary>
		public event EventHandler Connected;

		/// <summary>
		/// Raised only for disconnects of the current device's connection.
		/// </summary>
		public event EventHandler Disconnected;

		#endregion

		#region Properties

		public VFI Role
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
				// Only a real change refreshes the name label.
				if (value != m_title)
				{
					m_title = value;
					UpdateDeviceName();
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public IGI Status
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
		public CBI Device
		{
			get
			{
				return m_device;
			}
			set
			{
				// Assigning the same device again does nothing, so handlers are never subscribed
				// twice.
				if (value != m_device)
				{
					if (m_device != null)
					{
						// Unhook the old device first so its late events cannot change this panel.
						m_device.FC.HasInitialized -= OnConnectionReady;
						m_device.FC.QD -= OnDisconnected;
						m_device.FC.Connecting -= OnConnecting;
						m_device.FC.StepChanged -= OnConnectionStepChanged;
						m_device.FC.InitializeFail -= OnConnectionStopped;
						m_device.FC.DE.NameChanged -= OnDeviceNameChanged;
						// The panel falls back to the welcome state and the old device's progress
						// is cleared on the main thread.
						SetStatus(IGI.I);
						BeginInvokeOnMainThread(ResetDeviceView);
					}
					m_device = value;
					if (m_device != null)
					{
						// The image is loaded before subscribing; LoadDeviceImage waits for the
						// main thread to run.
						UpdateDeviceImage();
						m_device.FC.HasInitialized += OnConnectionReady;
						m_device.FC.QD += OnDisconnected;
						m_device.FC.Connecting += OnConnecting;
						m_device.FC.StepChanged += OnConnectionStepChanged;
						m_device.FC.InitializeFail += OnConnectionStopped;
						m_device.FC.DE.NameChanged += OnDeviceNameChanged;
					}
					// Triggers UpdateForDevice, which starts connecting the new device or shows
					// welcome when it is null.
					OnDeviceChanged(EventArgs.Empty);
				}
			}
		}

		#endregion

		private void OnApplicationConflict(object sender, DeviceStateEventArgs e)
		{
			// Waits for the main thread, so the caller blocks until the prompt is answered.
			InvokeOnMainThread(delegate
			{
				ShowApplicationConflict(sender, e);
			});
		}

		private void ShowApplicationConflict(object sender, DeviceStateEventArgs e)
		{
			int response = 0;
			string deviceName = e.Device.SC.DisplayName;
			int flags = e.State;
			bool showPrompt = e.Enabled;
			m_alertForDevice = null;
			// Both bits 0x10000 and 0x1 must be set; 0x10000 and 0x2 select the second prompt. The
			// first test wins, so 65539 (0x10003) shows only the first alert.
			if ((flags & 65537) == 65537)
			{
				if (showPrompt)
				{
					m_alertForDevice = m_windowController.CommonAlertWithString(TransferAlertID.kTransferAlertID_CloseiTunesTip, deviceName);
					response = m_alertForDevice.RunSheetModal(m_windowController.ConnectWindow);
				}
			}
			else if ((flags & 65538) == 65538)
			{
				if (showPrompt)
				{
					m_alertForDevice = m_windowController.CommonAlertWithString(TransferAlertID.kTransferAlertID_CloseiCloud, deviceName);
					response = m_alertForDevice.RunSheetModal(m_windowController.ConnectWindow);
				}
			}
			// A response of 1 launches the application named by MKI.I(2936); with no prompt shown,
			// response stays 0 and nothing is launched.
			if (response == 1)
			{
				NSWorkspace.SharedWorkspace.LaunchApplication(MKI.I(2936));
			}
			m_alertForDevice = null;
		}

		private void SetStatus(IGI status)
		{
			m_status = status;
			MobileState viewState = MobileState.kMobileState_Welcome;
			// Values not listed here keep the welcome default.
			switch (status)
			{
				case IGI.I:
					Console.WriteLine(MKI.I(2949));
					viewState = MobileState.kMobileState_Welcome;
					break;
				case IGI.Z:
					Console.WriteLine(MKI.I(3020));
					viewState = MobileState.kMobileState_Connecting;
					break;
				case IGI.AB:
					Console.WriteLine(MKI.I(3097));
					viewState = MobileState.kMobileState_ConnectSucceed;
					break;
				case IGI.BB:
					Console.WriteLine(MKI.I(3162));
					viewState = MobileState.kMobileState_ConnectFailed;
					break;
				case IGI.CB:
					Console.WriteLine(MKI.I(3229));
					viewState = MobileState.kMobileState_WinPhone;
					break;
			}
			m_viewState = viewState;
			Console.WriteLine(m_viewState);
			// Queued rather than run now, so ApplyViewState reads m_viewState when it runs; two
			// quick calls both show the later state.
			BeginInvokeOnMainThread(ApplyViewState);
		}

		private void RefreshWindow()
		{
			if (m_windowController != null)
			{
				Refresh();
			}
		}

		public void Refresh()
		{
			// Clearing the cached image name forces the next image update to count as new.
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
				// Connect is queued so it runs on the main thread after the connecting state is
				// applied.
				SetStatus(IGI.Z);
				BeginInvokeOnMainThread(Connect);
			}
			else
			{
				SetStatus(IGI.I);
			}
		}

		/// <summary>
		/// Shows the capacity of the device on its panel.
		/// </summary>
		private void RefreshDeviceInfo()
		{
			CBI device = m_device;
			if (device != null && m_windowController != null)
			{
				// Capacity and panel are read now, so the queued update does not depend on
				// m_device changing later.
				long capacity = device.CC.UQ.I;
				MobileIdentifier panel = m_role == VFI.Z ? MobileIdentifier.kMobileIdentifier_Target : MobileIdentifier.kMobileIdentifier_Source;
				BeginInvokeOnMainThread(delegate
				{
					m_windowController.ChangeMobileTotalCapacity(panel, capacity);
				});
			}
		}

		private void UpdateDeviceName()
		{
			// With no device the label is set to an empty string, clearing the old name.
			string deviceName = string.Empty;
			if (m_device != null)
			{
				DeviceInfo info = m_device.SC;
				deviceName = string.Format(MKI.I(3302), info.DisplayName);
				Console.WriteLine(MKI.I(3309), deviceName);
			}
			if (m_windowController != null)
			{
				BeginInvokeOnMainThread(delegate
				{
					if (m_role == VFI.Z)
					{
						m_windowController.ChangeMobileName(MobileIdentifier.kMobileIdentifier_Target, deviceName);
					}
					else
					{
						m_windowController.ChangeMobileName(MobileIdentifier.kMobileIdentifier_Source, deviceName);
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
			// Android and BlackBerry have their own images; every other platform gets the iOS
			// image.
			if (m_device.SC.KU == TUD.Android)
			{
				m_lastImageName = m_andriodImages;
			}
			else if (m_device.SC.KU == TUD.BlackBerry)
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
			// No lock around the synchronous hand-off: a pool thread holding one while it waits for
			// the main thread would block a slot assignment on the main thread for good. A failure
			// to load the image is logged and the current image stays in place.
			{
				InvokeOnMainThread(delegate
				{
					try
					{
						NSImage image = new NSImage(imagePath);
						if (m_role == VFI.Z)
						{
							m_windowController.ChangeMobileIcon(MobileIdentifier.kMobileIdentifier_Target, image);
						}
						else
						{
							m_windowController.ChangeMobileIcon(MobileIdentifier.kMobileIdentifier_Source, image);
						}
					}
					catch (Exception)
					{
						Console.WriteLine(MKI.I(22206));
					}
				});
			}
		}

		private void LoadDeviceImageAsync(string imagePath)
		{
			// The image path travels as the work-item state object and is cast back in
			// LoadDeviceImageWorker.
			ThreadPool.QueueUserWorkItem(LoadDeviceImageWorker, imagePath);
		}

		private void LoadDeviceImageWorker(object state)
		{
			LoadDeviceImage((string)state);
		}

		public void Disconnect()
		{
			if (m_device == null)
			{
				return;
			}
			m_device.FC.Disconnect(null, null);
		}

		public void Connect()
		{
			if (m_device == null)
			{
				return;
			}
			// Already connected: show success at once (or the Windows Phone view for BlackBerry)
			// and raise Connected without a new connect.
			if (m_device.FC.State == ConnectionState.Connected)
			{
				if (m_device.SC.KU == TUD.BlackBerry)
				{
					SetStatus(IGI.CB);
				}
				else
				{
					SetStatus(IGI.AB);
				}
				RaiseConnected(EventArgs.Empty);
			}
			else if (m_device.FC.State == ConnectionState.Connecting)
			{
				SetStatus(IGI.Z);
			}
			else
			{
				SetStatus(IGI.Z);
				BeginConnecting();
			}
		}

		private void BeginConnecting()
		{
			Console.WriteLine(MKI.I(3477), m_device.SC.DisplayName);
			if (m_device != null)
			{
				// The returned task is stored so Cancel can abort it; its progress is forwarded to
				// the panel.
				AGK task = m_device.FC.BeginConnect(ConnectPurpose.Transfer, IntPtr.Zero, ConnectFlags.None, null, null);
				m_connectTask = task;
				if (task != null)
				{
					task.EE += OnConnectProgress;
				}
			}
		}

		private void OnConnectProgress(object sender, ProgressChangedEventArgs e)
		{
			BeginInvokeOnMainThread(delegate
			{
				Console.WriteLine(MKI.I(22219), e.ProgressPercentage);
				if (m_windowController != null)
				{
					if (m_role == VFI.Z)
					{
						// Percentages are scaled to a 0..1 fraction, for example 45 becomes 0.45.
						m_windowController.ChangeMobileConnectProgress(MobileIdentifier.kMobileIdentifier_Target, e.ProgressPercentage / 100f);
					}
					else
					{
						m_windowController.ChangeMobileConnectProgress(MobileIdentifier.kMobileIdentifier_Source, e.ProgressPercentage / 100f);
					}
				}
			});
		}

		private void ReportConnectFailure()
		{
			// Cocoa objects created by the calls below are released when the pool ends.
			using (new NSAutoreleasePool())
			{
				CBI device = m_device;
				// A device that reached Connected meanwhile is not reported as failed.
				if (device != null && device.FC.State != ConnectionState.Connected)
				{
					CJI.BB(MKI.I(3540), string.Empty);
					CJI.Z(MKI.I(3581), string.Concat(device.SC.Manufacturer, MKI.I(3616), device.SC.Model));
					CJI.AB(MKI.I(3619), MKI.I(3650));
					SetStatus(IGI.BB);
				}
			}
		}

		private void OnConnectionReady(object sender, EventArgs e)
		{
			Console.WriteLine(MKI.I(3677));
			// A device that is not yet synced gets SC.Z started and BE called on the returned task
			// before the connected checks below.
			if (m_device.SC.SyncState != ZGK.Synced)
			{
				AGK task = m_device.SC.Z(null, null);
				if (task != null)
				{
					task.BE();
				}
			}
			// Statistics and the connected state follow only when FC.CD is true.
			if (m_device != null && m_device.FC.CD)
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
			Console.WriteLine(MKI.I(3754), m_device.SC.DisplayName);
			if (m_device.SC.KU == TUD.BlackBerry)
			{
				SetStatus(IGI.CB);
			}
			else
			{
				SetStatus(IGI.AB);
			}
			RaiseConnected(e);
		}

		private void OnDisconnected(object sender, EventArgs e)
		{
			Console.WriteLine(MKI.I(3827));
			// Disconnects from any connection other than the current device's are ignored.
			if (m_device != null && sender == m_device.FC)
			{
				SetStatus(IGI.BB);
				EventHandler handler = Disconnected;
				if (handler != null)
				{
					handler(this, e);
				}
			}
		}

		private void OnConnecting(object sender, EventArgs e)
		{
			Console.WriteLine(MKI.I(3862));
			SetStatus(IGI.Z);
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
			Console.WriteLine(MKI.I(3897));
			// A local copy keeps the rest of this step on the device that was current when it
			// began, even if Device changes while a sheet runs.
			CBI device = m_device;
			// Steps are ignored once FC.CD is true.
			if (device == null || device.FC.CD)
			{
				return;
			}
			EGI result = EGI.BB;
			switch (e.Step)
			{
				case ConnectionStep.WaitingForUsbDebugging:
					// PromptState is set before the sheet and reset after it, so a repeated step
					// report while the sheet is up does not open it again.
					if (device.FC.PromptState != PromptKind.UsbDebugging)
					{
						device.FC.PromptState = PromptKind.UsbDebugging;
						CloseSheets();
						// RunSheet blocks until the sheet ends; EGI.CB stops the connect.
						result = RunSheet(m_windowController.USBDebugTipWindow, GetSheetParent());
						if (result == EGI.CB && device != null)
						{
							device.FC.StopConnecting();
						}
						if (device != null)
						{
							device.FC.PromptState = PromptKind.None;
						}
					}
					break;
				case ConnectionStep.PairingRejected:
					// Only iOS pairing rejection closes prompts and stops connecting; other
					// platforms ignore this step.
					if (device.SC.KU == TUD.IOS)
					{
						CloseSheets();
						device.FC.StopConnecting();
						if (device != null)
						{
							device.FC.PromptState = PromptKind.None;
						}
					}
					break;
				case ConnectionStep.WaitingForAuthorization:
					if (device.FC.PromptState != PromptKind.Authorization)
					{
						device.FC.PromptState = PromptKind.Authorization;
						CloseSheets();
						if (device.SC.KU == TUD.IOS)
						{
							Console.WriteLine(MKI.I(4061), device.SC.IU.Major);
							result = PromptTrust(device.SC.IU.Major);
							if (result == EGI.CB && device != null)
							{
								device.FC.StopConnecting();
							}
						}
						else
						{
							Console.WriteLine(MKI.I(3948));
							result = ShowAndroidAuthorization();
							// For Android the stopping result is EGI.AB, not EGI.CB as in the
							// other prompts.
							if (result == EGI.AB && device != null)
							{
								device.FC.StopConnecting();
							}
						}
						if (device != null)
						{
							device.FC.PromptState = PromptKind.None;
						}
					}
					break;
				case ConnectionStep.WaitingForUnlock:
					if (device.FC.PromptState != PromptKind.Unlock)
					{
						device.FC.PromptState = PromptKind.Unlock;
						CloseSheets();
						Console.WriteLine(MKI.I(4182));
						if (PromptUnlock() == EGI.CB && device != null)
						{
							device.FC.StopConnecting();
						}
						if (device != null)
						{
							device.FC.PromptState = PromptKind.None;
						}
					}
					break;
				case ConnectionStep.WaitingForReconnect:
					if (device.FC.PromptState != PromptKind.Reconnect)
					{
						device.FC.PromptState = PromptKind.Reconnect;
						CloseSheets();
						Console.WriteLine(MKI.I(4283));
						result = RunSheet(m_windowController.AndroidReconnectTipWindow, GetSheetParent());
						// Here PromptState is reset before the result is checked; the effect is
						// the same since StopConnecting does not read it.
						device.FC.PromptState = PromptKind.None;
						if (result == EGI.CB && device != null)
						{
							device.FC.StopConnecting();
						}
					}
					break;
				case ConnectionStep.AuthorizationAccepted:
					CloseSheets();
					break;
				case ConnectionStep.ConnectorBlocked:
					if (device.FC.PromptState != PromptKind.ConnectorBlocked)
					{
						device.FC.PromptState = PromptKind.ConnectorBlocked;
						CloseSheets();
						result = EGI.BB;
						NSWindow attachedSheet = m_windowController.ConnectWindow.AttachedSheet;
						// The alert is shown only if nothing is attached to the connect window or
						// the attached sheet is the transfer window; otherwise result stays
						// EGI.BB.
						if (attachedSheet == null || attachedSheet == m_windowController.TransferWindow)
						{
							m_alertForDevice = m_windowController.CommonAlertWithString(TransferAlertID.kTransferAlertID_AllowUnmarketInstall, device.SC.DisplayName);
							result = (EGI)m_alertForDevice.RunSheetModal(GetSheetParent());
							if (result == EGI.CB && device != null)
							{
								device.FC.StopConnecting();
							}
						}
						if (device != null)
						{
							device.FC.PromptState = PromptKind.None;
						}
					}
					break;
				case ConnectionStep.InstallingConnector:
				case ConnectionStep.UpdatingConnector:
					// Both install and update steps show the connector-install indicator on this
					// controller's panel.
					m_windowController.ChangeMobileInstallDeamon(m_role != VFI.Z ? MobileIdentifier.kMobileIdentifier_Source : MobileIdentifier.kMobileIdentifier_Target, true);
					break;
				case ConnectionStep.ConnectorRejected:
					if (device.FC.PromptState != PromptKind.ConnectorRejected)
					{
						device.FC.PromptState = PromptKind.ConnectorRejected;
						CloseSheets();
						result = EGI.BB;
						NSWindow attachedSheet = m_windowController.ConnectWindow.AttachedSheet;
						if (attachedSheet == null || attachedSheet == m_windowController.TransferWindow)
						{
							m_alertForDevice = m_windowController.CommonAlertWithString(TransferAlertID.kTransferAlertID_AllowReinstallApplication, device.SC.DisplayName);
							result = (EGI)m_alertForDevice.RunSheetModal(GetSheetParent());
							if (result == EGI.CB && device != null)
							{
								device.FC.StopConnecting();
							}
						}
						if (device != null)
						{
							device.FC.PromptState = PromptKind.None;
						}
					}
					break;
			}
		}

		private void OnConnectionStopped(object sender, EventArgs e)
		{
			// Only one thread at a time, across all controllers, waits here for the main thread to
			// run the handler.
			lock (SyncObject)
			{
				InvokeOnMainThread(delegate
				{
					HandleConnectionStopped(sender, e);
				});
			}
		}

		private void HandleConnectionStopped(object sender, EventArgs e)
		{
			// The connect task has ended, so Cancel no longer has anything to abort.
			m_connectTask = null;
			Console.WriteLine(MKI.I(4378));
			CBI device = m_device;
			// Nothing is shown while XHE reports shutdown or if the device did connect after all.
			if (device != null && !XHE.IsShuttingDown && device.FC.State != ConnectionState.Connected)
			{
				if (device.FC.State == ConnectionState.DriverMissing)
				{
					// The driver view appears only when the connect window has no sheet, so it
					// never stacks on another prompt.
					if (m_windowController.ConnectWindow.AttachedSheet == null)
					{
						NSWindow driverWindow;
						if (device.FC.DE.ConnectionType == ConnectionType.Network)
						{
							// Network connections pass 1 to the recovery view and other connection
							// types pass 0.
							driverWindow = m_windowController.displayiOSRecoveryModeView(1);
						}
						else
						{
							driverWindow = m_windowController.displayiOSRecoveryModeView(0);
						}
						device.FC.PromptState = PromptKind.Driver;
						EGI result = RunSheet(driverWindow, m_windowController.ConnectWindow);
						device.FC.PromptState = PromptKind.None;
						if (result == EGI.AB)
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
			// Runs on every path so no prompt outlives the stopped connection.
			CloseSheets();
		}

		private void OnRetryRequested(object sender, CancelEventArgs e)
		{
			Console.WriteLine(MKI.I(4413));
			// An uncancelled retry reconnects on the main thread; a cancelled one is reported as a
			// failure.
			if (!e.Cancel)
			{
				BeginInvokeOnMainThread(Connect);
			}
			else
			{
				ReportConnectFailure();
			}
		}

		private void GrabLoadDataCompleted(object sender, SyncCompletedEventArgs e)
		{
			if (e.Result == IHK.I)
			{
				BeginInvokeOnMainThread(delegate
				{
					CloseSheets();
					m_syncCompleted = true;
					// Connect now finds a connected device and shows success, or starts another
					// connect.
					Connect();
				});
			}
		}

		private void GrabSyncCompleted(object sender, SyncCompletedEventArgs e)
		{
			if (e.Result == IHK.I)
			{
				BeginInvokeOnMainThread(delegate
				{
					CloseSheets();
					m_syncCompleted = true;
					Connect();
				});
			}
			else if (e.Result == IHK.Z)
			{
				BeginInvokeOnMainThread(CloseSheets);
				// Runs on the calling thread, while closing the sheets is queued to the main
				// thread.
				ReportConnectFailure();
			}
		}

		private void OnDeviceNameChanged(object sender, EventArgs e)
		{
			Console.WriteLine(MKI.I(4448));
			UpdateDeviceName();
		}

		private void OnDeviceChanged(EventArgs e)
		{
			// The view is updated before listeners hear of the change.
			UpdateForDevice();
			EventHandler handler = DeviceChanged;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void RaiseConnected(EventArgs e)
		{
			Console.WriteLine(MKI.I(4501));
			EventHandler handler = Connected;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		public void Cancel()
		{
			if (m_device != null)
			{
				m_device.FC.StopConnecting();
			}
			// Both the connection and its task are stopped, since either may still be running.
			AGK task = m_connectTask;
			if (task != null)
			{
				task.AB();
			}
		}

		private EGI RunSheet(NSWindow window, NSWindow parentWindow)
		{
			EGI result = EGI.BB;
			NSWindow attachedSheet = m_windowController.ConnectWindow.AttachedSheet;
			// Same gate as the alerts: a sheet runs only on a free connect window or over the
			// transfer window, else EGI.BB is returned without showing anything.
			if (attachedSheet == null || attachedSheet == m_windowController.TransferWindow)
			{
				IJI.I().DocWindow = parentWindow;
				// Recorded so CloseSheets can stop this modal run from elsewhere; cleared as soon
				// as it returns.
				m_sheetWindow = window;
				result = (EGI)IJI.I().I(window);
				m_sheetWindow = null;
			}
			return result;
		}

		private EGI ShowAndroidAuthorization()
		{
			EGI result = EGI.BB;
			m_syncCompleted = false;
			IsAndroidAuthorizing = true;
			result = RunSheet(m_windowController.AndroidAuthorizeTipWindow, GetSheetParent());
			IsAndroidAuthorizing = false;
			// Reaching Authorized while the sheet was up overrides the user's answer with EGI.EB,
			// so the caller does not stop connecting.
			if (m_device != null && m_device.FC.State == ConnectionState.Authorized)
			{
				result = EGI.EB;
			}
			return result;
		}

		private EGI ShowTrustAlert(int majorVersion)
		{
			m_device.FC.PromptState = PromptKind.Authorization;
			// Major version 11 or later selects the iOS 11 text; for example 10 selects the iOS 7
			// text.
			if (majorVersion >= 11)
			{
				m_alertForDevice = m_windowController.CommonAlertWithString(TransferAlertID.kTransferAlertID_iOS11Authorization, m_device.SC.DisplayName);
			}
			else
			{
				m_alertForDevice = m_windowController.CommonAlertWithString(TransferAlertID.kTransferAlertID_iOS7Authorization, m_device.SC.DisplayName);
			}
			// Blocks until the alert ends, either by the user or by CloseSheets stopping it with
			// -1002.
			EGI result = (EGI)m_alertForDevice.RunSheetModal(GetSheetParent());
			// The device may have been cleared while the alert was up, so it is checked before
			// PromptState is reset.
			if (m_device != null)
			{
				m_device.FC.PromptState = PromptKind.None;
			}
			m_alertForDevice = null;
			return result;
		}

		private EGI PromptTrust(int majorVersion)
		{
			EGI result = EGI.BB;
			NSWindow attachedSheet = m_windowController.ConnectWindow.AttachedSheet;
			if (attachedSheet == null || attachedSheet == m_windowController.TransferWindow)
			{
				result = ShowTrustAlert(majorVersion);
			}
			return result;
		}

		private EGI ShowUnlockAlert()
		{
			m_device.FC.PromptState = PromptKind.Unlock;
			m_alertForDevice = m_windowController.CommonAlertWithString(TransferAlertID.kTransferAlertID_iOSUnkeepPasscode, m_device.SC.DisplayName);
			EGI result = (EGI)m_alertForDevice.RunSheetModal(GetSheetParent());
			if (m_device != null)
			{
				m_device.FC.PromptState = PromptKind.None;
			}
			m_alertForDevice = null;
			return result;
		}

		private EGI PromptUnlock()
		{
			EGI result = EGI.BB;
			NSWindow attachedSheet = m_windowController.ConnectWindow.AttachedSheet;
			if (attachedSheet == null || attachedSheet == m_windowController.TransferWindow)
			{
				result = ShowUnlockAlert();
			}
			return result;
		}

		private NSWindow GetSheetParent()
		{
			// Prompts attach to the connect window's current sheet when there is one, else to the
			// connect window itself.
			NSWindow attachedSheet = m_windowController.ConnectWindow.AttachedSheet;
			if (attachedSheet != null)
			{
				return attachedSheet;
			}
			return m_windowController.ConnectWindow;
		}

		private void CloseSheets()
		{
			NSAlert alert = m_alertForDevice;
			if (alert != null)
			{
				// Ending the sheet and stopping the modal loop makes the pending RunSheetModal
				// return -1002 to its caller.
				NSApplication.SharedApplication.EndSheet((NSWindow)alert.Window);
				NSApplication.SharedApplication.StopModalWithCode(-1002);
				m_alertForDevice = null;
			}
			NSWindow sheetWindow = m_sheetWindow;
			if (sheetWindow != null)
			{
				// Stops the RunSheet modal run with the same code before closing its window.
				NSApplication.SharedApplication.StopModalWithCode(-1002);
				sheetWindow.Close();
				m_sheetWindow = null;
			}
		}

		/// <summary>
		/// Picks a device not equal to either excluded one, preferring devices never handed out.
		/// With devices A and B and an empty list: first call picks A (list [A]), second picks B
		/// ([A, B]), third finds both listed, picks A and moves it to the end ([B, A]).
		/// </summary>
		public void SelectDevice(CBI firstExcluded, CBI secondExcluded)
		{
			if (m_lockedModelList == null)
			{
				m_lockedModelList = new List<string>();
			}
			// Ids no longer present are dropped from the list; if every device is excluded, Device
			// is left as it was.
			CBI[] devices = XHE.I.BB();
			foreach (CBI device in devices)
			{
				string deviceId = device.FC.DE.XX;
				if (device != firstExcluded && device != secondExcluded)
				{
					if (!m_lockedModelList.Contains(deviceId))
					{
						Device = device;
						m_lockedModelList.Add(deviceId);
						return;
					}
				}
			}
			// Iterates a copy because entries are removed and re-added inside the loop.
			foreach (string deviceId in m_lockedModelList.ToArray())
			{
				CBI device = FindDevice(deviceId, devices);
				if (device != null)
				{
					if (device != firstExcluded && device != secondExcluded)
					{
						Device = device;
						m_lockedModelList.Remove(deviceId);
						// Moving the id to the end makes it the last choice next time.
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

		/// <summary>
		/// Linear, ordinal match on FC.DE.XX; returns null when no device has that id.
		/// </summary>
		private static CBI FindDevice(string deviceId, CBI[] devices)
		{
			foreach (CBI device in devices)
			{
				string uniqueId = device.FC.DE.XX;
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
				TUD platform = m_device.SC.KU;
				if (platform == TUD.Android)
				{
					CJI.BB(MKI.I(4536), MKI.I(4569));
				}
				else if (platform == TUD.IOS)
				{
					CJI.BB(MKI.I(4536), MKI.I(4612));
				}
				else if (platform == TUD.WindowsPhone)
				{
					CJI.BB(MKI.I(4536), MKI.I(4653));
				}
			}
		}

		private void ReportVendorStatistics()
		{
			using (new NSAutoreleasePool())
			{
				TUD platform = m_device.SC.KU;
				if (platform == TUD.IOS)
				{
					// Only iOS info of type IosDeviceInfo contributes its WebName.
					IosDeviceInfo iosInfo = m_device.SC as IosDeviceInfo;
					if (iosInfo != null)
					{
						CJI.BB(MKI.I(4696), string.Concat(MKI.I(4723), iosInfo.WebName));
						Console.WriteLine(MKI.I(4730));
					}
				}
				else if (platform == TUD.WindowsPhone)
				{
					string manufacturer = m_device.SC.Manufacturer;
					if (!string.IsNullOrEmpty(manufacturer))
					{
						// Windows Phone devices are reported only when the manufacturer contains
						// the MKI.I(4787) text, ignoring case.
						if (manufacturer.IndexOf(MKI.I(4787), StringComparison.CurrentCultureIgnoreCase) >= 0)
						{
							CJI.BB(MKI.I(4696), MKI.I(4798));
							Console.WriteLine(MKI.I(4815));
						}
					}
				}
			}
		}

		private void ReportDeviceStatistics()
		{
			using (new NSAutoreleasePool())
			{
				TUD platform = m_device.SC.KU;
				switch (platform)
				{
					case TUD.Android:
						string androidKey = MKI.I(4880);
						TUD androidPlatform = m_device.SC.KU;
						CJI.Z(androidKey, OJI.ql(string.Concat(androidPlatform.ToString(), MKI.I(3616), m_device.SC.OSVersion)));
						if (m_device.SC.HasRoot)
						{
							CJI.BB(MKI.I(4925), MKI.I(4946));
						}
						else
						{
							CJI.BB(MKI.I(4925), MKI.I(4955));
						}
						break;
					case TUD.IOS:
						string iosKey = MKI.I(4968);
						TUD iosPlatform = m_device.SC.KU;
						CJI.Z(iosKey, OJI.ql(string.Concat(iosPlatform.ToString(), MKI.I(3616), m_device.SC.OSVersion)));
						break;
					case TUD.WindowsPhone:
						CJI.Z(MKI.I(5005), OJI.ql(string.Concat(m_device.SC.KU.ToString(), MKI.I(3616), m_device.SC.OSVersion)));
						break;
				}
				string model = OJI.ql(string.Concat(m_device.SC.Manufacturer, MKI.I(3409), m_device.SC.Model));
				CJI.Z(MKI.I(5050), model.ToUpper());
				// A null manufacturer is sent as an empty string instead of failing on ToUpper.
				CJI.Z(MKI.I(5083), (m_device.SC.Manufacturer ?? string.Empty).ToUpper());
				if (!string.IsNullOrEmpty(m_device.SC.Carrier))
				{
					CJI.Z(MKI.I(5106), m_device.SC.Carrier.ToUpper());
				}
				CJI.Z(MKI.I(5133), string.Format(MKI.I(5166), m_device.SC.ScreenSize.Width, m_device.SC.ScreenSize.Height));
				// The size sent is the sum of the UQ, SystemSpace and VQ capacities, formatted by
				// FormatSize.
				CJI.Z(MKI.I(5181), FormatSize(m_device.CC.UQ.I + m_device.CC.SystemSpace.I + m_device.CC.VQ.I));
				if (m_device.CC.UQ.I > 0L)
				{
					CJI.BB(MKI.I(5208), MKI.I(5221));
				}
				if (m_device.CC.VQ.I > 0L)
				{
					CJI.BB(MKI.I(5208), MKI.I(5236));
				}
				// Sent only when both UQ and VQ are zero or negative, so it never joins the two
				// flags above.
				if (m_device.CC.VQ.I <= 0L && m_device.CC.UQ.I <= 0L)
				{
					CJI.BB(MKI.I(5208), MKI.I(5255));
				}
				// Integer division truncates to whole gibibytes: 64,000,000,000 bytes gives 59.
				CJI.Z(MKI.I(5264), OJI.I(m_device.CC.UQ.I / 1024L / 1024L / 1024L, 2L));
			}
		}

		/// <summary>
		/// Picks a unit by range and divides with truncation, for example 1536 gives 1 in the
		/// kilobyte format. Sizes of zero or less, or of 1 TiB and more, return an empty string.
		/// </summary>
		private string FormatSize(long size)
		{
			string text = string.Empty;
			if (size > 0L && size < 1024L)
			{
				text = string.Format(MKI.I(5289), size);
			}
			else if (size >= 1024L && size < 1048576L)
			{
				text = string.Format(MKI.I(5298), size / 1024L);
			}
			else if (size >= 1048576L && size < 1073741824L)
			{
				text = string.Format(MKI.I(5309), size / 1048576L);
			}
			else if (size >= 1073741824L && size < 1099511627776L)
			{
				text = string.Format(MKI.I(5320), size / 1073741824L);
			}
			return text;
		}

		private void ApplyViewState()
		{
			if (m_role == VFI.Z)
			{
				if (m_windowController != null)
				{
					m_windowController.ChangeMobileState(MobileIdentifier.kMobileIdentifier_Target, m_viewState);
				}
			}
			else if (m_windowController != null)
			{
				m_windowController.ChangeMobileState(MobileIdentifier.kMobileIdentifier_Source, m_viewState);
			}
		}

		private void ShowDeviceBusy()
		{
			// Only the Target panel reacts; the copy button is disabled even when no alert
			// follows.
			if (m_role == VFI.Z && m_windowController != null)
			{
				Console.WriteLine(MKI.I(5331));
				m_windowController.ChangeStartCopyEnabled(false);
				if (m_device.FC.State == ConnectionState.Occupied)
				{
					Console.WriteLine(MKI.I(5382));
					// The alert attaches to the transfer window when the connect window already
					// has a sheet.
					if (m_windowController.ConnectWindow.AttachedSheet == null)
					{
						m_alertForDevice = m_windowController.CommonAlertWithString(TransferAlertID.kTransferAlertID_DeviceDisconnect, m_device.SC.DisplayName);
						m_alertForDevice.RunSheetModal(m_windowController.ConnectWindow);
						m_alertForDevice = null;
					}
					else
					{
						m_alertForDevice = m_windowController.CommonAlertWithString(TransferAlertID.kTransferAlertID_DeviceDisconnect, m_device.SC.DisplayName);
						m_alertForDevice.RunSheetModal(m_windowController.TransferWindow);
						m_alertForDevice = null;
					}
				}
				else
				{
					Console.WriteLine(MKI.I(5421));
				}
			}
		}

		private void HideDeviceBusy()
		{
			Console.WriteLine(MKI.I(5482));
			// Re-enables copy and ends any running alert regardless of role.
			m_windowController.ChangeStartCopyEnabled(true);
			if (m_alertForDevice != null)
			{
				NSApplication.SharedApplication.EndSheet((NSWindow)m_alertForDevice.Window);
				NSApplication.SharedApplication.StopModal();
				m_alertForDevice = null;
			}
		}

		private void ResetDeviceView()
		{
			// Queued from the Device setter when a device is replaced or removed, so its prompts
			// close and progress returns to zero.
			CloseSheets();
			if (m_role == VFI.Z)
			{
				m_windowController.ChangeMobileConnectProgress(MobileIdentifier.kMobileIdentifier_Target, 0f);
			}
			else
			{
				m_windowController.ChangeMobileConnectProgress(MobileIdentifier.kMobileIdentifier_Source, 0f);
			}
		}
	}
}
