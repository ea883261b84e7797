/*
 * Drives one transfer from a source YMP to a target YMP. It builds KYP tasks from the NZP options
 * and fills the MZN view, then runs the tasks on a thread-pool worker while the main thread waits
 * in a modal sheet; pk returns a result code once the sheet closes. Before any task runs, the
 * worker checks space and syncs the devices. It then runs the tasks in list order and settles each
 * task and its AYP items, and finally performs any target disconnect that was held back. Item and
 * progress events are marshalled to the main thread for the view, and the shared state field, read
 * through BL, NL and QL, carries stop and failure into the worker loop.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using MonoMac.AppKit;
using MonoMac.Foundation;
using WMM.Device;

namespace A
{
	public class XYP : NSObject, NYP
	{
		private YMP target;
		private YMP source;
		private bool clearBeforeCopy;
		private NZP options;
		/// <summary>
		/// int.MaxValue means no single backup was chosen. Any other value makes IsSingleRestore
		/// true, which limits the run to the restore task and skips the space check.
		/// </summary>
		private int backupIndex;
		private int startTick;
		/// <summary>
		/// The operation the worker is waiting on, kept so IL() can reach it from the main thread;
		/// the worker sets it to null after each wait.
		/// </summary>
		private XJN currentOperation;
		private IYP state;
		private bool finished;
		private bool running;
		/// <summary>
		/// Cleared on the main thread by OnItemStateChanged when an item fails, and combined with
		/// the task's own return value in RunTransfer.
		/// </summary>
		private bool taskSucceeded;
		private bool cancelRequested;
		/// <summary>
		/// Bytes left on the target after reservations. It is long.MaxValue when the target's sync
		/// state could not be read, so any smaller request fits.
		/// </summary>
		private long availableSpace;
		private bool spaceWarningShown;
		/// <summary>
		/// While true, a target disconnect of kind LDB.DL is canceled and remembered in
		/// disconnectDeferred. It is cleared once the worker ends a run that was not stopped.
		/// </summary>
		private bool suppressDisconnect;
		private IList<KYP> tasks;
		private int progressTotal;
		private string transferMode;
		private MZN view;
		private int totalItems;
		private int completedItems;
		/// <summary>
		/// Value pk returns: ShowCompletion sets it to 1 unless the run was canceled, and IL() or a
		/// failed space check sets it to 0.
		/// </summary>
		private int transferResult;
		/// <summary>
		/// Static, so item ids keep growing across transfers in the same process; see CreateTasks.
		/// </summary>
		private static int taskIdSeed;
		/// <summary>
		/// Set when a task-level progress report switches the view to EZN.fj; the next item-level
		/// report switches it back.
		/// </summary>
		private bool progressIndeterminate;
		private bool disconnectDeferred;
		public WGN gk;
		/// <summary>
		/// Table from known item error strings to UZN codes, built on first use and shared by all
		/// instances.
		/// </summary>
		private static Dictionary<string, UZN> errorCodes;

		public XYP(YMP target, YMP source, NZP options, int backupIndex, MZN view)
		{
			suppressDisconnect = true;
			progressTotal = 100;
			// Both devices' identities are logged and the disconnect handlers are attached only
			// when source and target are both non-null; TrackLastUse runs in every case.
			using (new NSAutoreleasePool())
			{
				this.target = target;
				this.source = source;
				clearBeforeCopy = options.OL;
				this.options = options;
				tasks = new List<KYP>();
				this.backupIndex = backupIndex;
				this.view = view;
				if (target != null)
				{
					if (source != null)
					{
						OEP.Z(JKP.I(16231), NFP.I(source.AW.Manufacturer.ToLower(), JKP.I(3693), source.AW.Model.ToLower()));
						OEP.Z(JKP.I(16254), NFP.I(target.AW.Manufacturer.ToLower(), JKP.I(3693), target.AW.Model.ToLower()));
						string[] pair = new string[7];
						pair[0] = source.AW.Manufacturer.ToLower();
						pair[1] = JKP.I(3693);
						pair[2] = source.AW.Model.ToLower();
						pair[3] = JKP.I(16324);
						pair[4] = target.AW.Manufacturer.ToLower();
						pair[5] = JKP.I(3693);
						pair[6] = target.AW.Model.ToLower();
						OEP.Z(JKP.I(16287), GDS.I(pair));
						target.VW.ZQ += OnTargetDisconnecting;
						target.VW.HQ += OnTargetDisconnected;
						source.VW.HQ += OnSourceDisconnected;
					}
				}
				TrackLastUse();
			}
		}

		/// <summary>
		/// Logs the whole days since the stored last use, then stores now; for example, 3.6 days
		/// logs 3. TimeSpan.Days truncates, so only a stored time at least a full day in the future
		/// skips the log, and the timestamp is reset either way.
		/// </summary>
		private void TrackLastUse()
		{
			DateTime lastUse = KEP.I.Z.I;
			TimeSpan elapsed = DateTime.Now - lastUse;
			if (elapsed.Days >= 0)
			{
				OEP.Z(JKP.I(13326), elapsed.Days.ToString());
			}
			KEP.I.Z.I = DateTime.Now;
		}

		/// <summary>
		/// Detaches the item-state and device handlers and logs the run time in whole minutes since
		/// startTick; for example, 150000 ms gives 2. A disconnect still deferred at this point is
		/// carried out through ESP.I on the target.
		/// </summary>
		private void Cleanup()
		{
			using (new NSAutoreleasePool())
			{
				AYP.Z -= OnItemStateChanged;
				if (target != null)
				{
					target.VW.ZQ -= OnTargetDisconnecting;
					target.VW.HQ -= OnTargetDisconnected;
				}
				if (source != null)
				{
					source.VW.HQ -= OnSourceDisconnected;
				}
				int now = Environment.TickCount;
				int minutes = (now - startTick) / 1000 / 60;
				OEP.Z(JKP.I(13343), ZEP.I(minutes, 10L));
			}
			if (disconnectDeferred)
			{
				ESP.I(target.VW, null, null);
			}
		}

		/// <summary>
		/// Only logs the source's identity when it drops; this handler does not stop the transfer.
		/// </summary>
		private void OnSourceDisconnected(object sender, EventArgs e)
		{
			NSAutoreleasePool pool = new NSAutoreleasePool();
			try
			{
				if (source != null)
				{
					OEP.Z(JKP.I(13362), NFP.I(source.AW.Manufacturer, JKP.I(3693), source.AW.Model));
				}
			}
			finally
			{
				if (pool != null)
				{
					pool.Dispose();
				}
			}
		}

		private void OnTargetDisconnected(object sender, EventArgs e)
		{
			NSAutoreleasePool pool = new NSAutoreleasePool();
			try
			{
				if (target != null)
				{
					OEP.Z(JKP.I(13362), NFP.I(target.AW.Manufacturer, JKP.I(3693), target.AW.Model));
				}
			}
			finally
			{
				if (pool != null)
				{
					pool.Dispose();
				}
			}
		}

		/// <summary>
		/// While suppressDisconnect is set, cancels a disconnect request of kind LDB.DL so that
		/// RunTransfer or Cleanup can perform it later; other kinds pass through.
		/// </summary>
		private void OnTargetDisconnecting(object sender, DDB e)
		{
			if (suppressDisconnect)
			{
				if (e.I == LDB.DL)
				{
					disconnectDeferred = true;
					e.Cancel = true;
				}
			}
		}

		private bool IsSingleRestore()
		{
			return backupIndex != int.MaxValue;
		}

		/// <summary>
		/// Moves state to WL only if the run has not already reached DL or LL, then detaches
		/// handlers. CreateTasks calls it when no items exist.
		/// </summary>
		public void I()
		{
			IYP current = state;
			if (current == IYP.I || current == IYP.Z)
			{
				state = IYP.WL;
			}
			Cleanup();
		}

		/// <summary>
		/// Cancels a run from the UI: sets state WL, calls DL and VB on the worker's current
		/// operation, calls VL on every task, and sets cancelRequested so ShowCompletion leaves
		/// transferResult at 0.
		/// </summary>
		public void IL()
		{
			IYP current = state;
			if (current == IYP.I || current == IYP.Z)
			{
				state = IYP.WL;
			}
			OEP.LL(JKP.I(13393), JKP.I(13416));
			// Copied to a local because the worker sets currentOperation to null after each wait.
			XJN operation = currentOperation;
			operation?.DL();
			operation?.VB();
			foreach (KYP task in this.tasks)
			{
				task.VL();
			}
			cancelRequested = true;
			transferResult = 0;
		}

		/// <summary>
		/// Entry point on the main thread. It builds the tasks and the view and starts the worker
		/// only if state is still IYP.I, then shows the transfer window as a sheet and blocks in
		/// RunModalForWindow. Closing that window ends the sheet, whose callback calls StopModal,
		/// so control returns here and transferResult is read.
		/// </summary>
		public int pk()
		{
			XEP.I(false);
			startTick = Environment.TickCount;
			CreateTasks();
			InitializeView();
			if (state == IYP.I)
			{
				ThreadPool.QueueUserWorkItem(TransferThread, null);
			}
			view.TransferWindow.WillClose += IL;
			NSApplication.SharedApplication.BeginSheet(view.TransferWindow, view.ConnectWindow, () => NSApplication.SharedApplication.StopModal());
			NSApplication.SharedApplication.RunModalForWindow(view.ConnectWindow);
			Console.WriteLine(JKP.I(13447));
			view.TransferWindow.WillClose -= IL;
			return transferResult;
		}

		/// <summary>
		/// Each task gets the current taskIdSeed as its first id, and the seed then advances by the
		/// task's item count plus one: a seed of 1 and a task of 5 items leaves 7 for the next
		/// task. Every task adds its item count to totalItems and gets OnTaskProgressChanged
		/// attached.
		/// </summary>
		private void CreateTasks()
		{
			totalItems = 0;
			completedItems = 0;
			taskIdSeed++;
			try
			{
				AYP.Z += OnItemStateChanged;
				NZP selected = options;
				if (selected.I)
				{
					KYP restoreTask = new BYP(taskIdSeed, source, target, this, backupIndex, IsSingleRestore());
					totalItems += restoreTask.PL;
					taskIdSeed += restoreTask.PL + 1;
					restoreTask.PL += OnTaskProgressChanged;
					tasks.Add(restoreTask);
				}
				// A single-backup restore runs only the restore task; the finally block still sets
				// progressTotal.
				if (IsSingleRestore())
				{
					Console.WriteLine(JKP.I(13490));
					return;
				}
				KYP movableTask = null;
				if (selected.DL)
				{
					KYP qepTask = new QEP(taskIdSeed, source, target, this);
					qepTask.PL += OnTaskProgressChanged;
					tasks.Add(qepTask);
					totalItems += qepTask.PL;
					taskIdSeed += qepTask.PL + 1;
					movableTask = qepTask;
				}
				if (selected.Z)
				{
					KYP wypTask = new WYP(taskIdSeed, source, target, this);
					totalItems += wypTask.PL;
					taskIdSeed += wypTask.PL + 1;
					wypTask.PL += OnTaskProgressChanged;
					tasks.Add(wypTask);
				}
				if (selected.LL)
				{
					KYP qypTask = new QYP(taskIdSeed, source, target, this);
					totalItems += qypTask.PL;
					taskIdSeed += qypTask.PL + 1;
					qypTask.PL += OnTaskProgressChanged;
					tasks.Add(qypTask);
				}
				if (selected.WL)
				{
					KYP dypTask = new DYP(taskIdSeed, source, target, this);
					totalItems += dypTask.PL;
					taskIdSeed += dypTask.PL + 1;
					dypTask.PL += OnTaskProgressChanged;
					tasks.Add(dypTask);
				}
				// For a HOB.Z target with both QL and VL selected, the order becomes LYP, BEP, LEP
				// instead of LEP, LYP, BEP. VL is already known to be true here, so its inner test
				// always passes.
				if (selected.QL && selected.VL && target.AW != null && target.AW.PH == HOB.Z)
				{
					if (selected.BL)
					{
						KYP lypTask = new LYP(taskIdSeed, source, target, this);
						totalItems += lypTask.PL;
						taskIdSeed += lypTask.PL + 1;
						lypTask.PL += OnTaskProgressChanged;
						tasks.Add(lypTask);
					}
					if (selected.VL)
					{
						KYP bepTask = new BEP(taskIdSeed, source, target, this);
						totalItems += bepTask.PL;
						taskIdSeed += bepTask.PL + 1;
						bepTask.PL += OnTaskProgressChanged;
						tasks.Add(bepTask);
					}
					if (selected.QL)
					{
						KYP lepTask = new LEP(taskIdSeed, source, target, this);
						totalItems += lepTask.PL;
						taskIdSeed += lepTask.PL + 1;
						lepTask.PL += OnTaskProgressChanged;
						tasks.Add(lepTask);
					}
				}
				else
				{
					if (selected.QL)
					{
						KYP lepTask = new LEP(taskIdSeed, source, target, this);
						totalItems += lepTask.PL;
						taskIdSeed += lepTask.PL + 1;
						lepTask.PL += OnTaskProgressChanged;
						tasks.Add(lepTask);
					}
					if (selected.BL)
					{
						KYP lypTask = new LYP(taskIdSeed, source, target, this);
						totalItems += lypTask.PL;
						taskIdSeed += lypTask.PL + 1;
						lypTask.PL += OnTaskProgressChanged;
						tasks.Add(lypTask);
					}
					if (selected.VL)
					{
						KYP bepTask = new BEP(taskIdSeed, source, target, this);
						totalItems += bepTask.PL;
						taskIdSeed += bepTask.PL + 1;
						bepTask.PL += OnTaskProgressChanged;
						tasks.Add(bepTask);
					}
				}
				// On a HOB.BL target the QEP task is moved to the end of the list, so it runs
				// after all others.
				if (movableTask != null)
				{
					if (target.AW.PH == HOB.BL)
					{
						tasks.Remove(movableTask);
						tasks.Add(movableTask);
					}
				}
				// With no items, I() moves state to WL, so pk's IYP.I check does not queue the
				// worker.
				if (totalItems > 0)
				{
					progressTotal = totalItems;
				}
				else
				{
					I();
				}
			}
			finally
			{
				progressTotal = totalItems;
			}
		}

		/// <summary>
		/// Adds one view row per task with its id and items and puts each row in KZN.Z. It must run
		/// after CreateTasks.
		/// </summary>
		private void InitializeView()
		{
			view.TQ(gk);
			foreach (KYP task in this.tasks)
			{
				view.Z(task.XL, task.PL, task.PL);
				foreach (AYP item in task.PL)
				{
					view.DL(item.Z, item.WL, task.XL);
				}
				view.LQ(task.XL, KZN.Z);
			}
			view.MQ();
			view.XQ(EZN.NL);
		}

		/// <summary>
		/// Counts the source's contacts by LTP kind and their media by MediaType, walking the
		/// groups only when UR is positive. For a HOB.BL source the first count is the LTP.DL
		/// total, or LTP.Z when that total is zero; other sources use LTP.Z. Media counts go out in
		/// the fixed order Z, NL, LL, RL, I, Unknown.
		/// </summary>
		private void ReportContactStatistics()
		{
			string eventName = JKP.I(13519);
			int kindICount = 0;
			int kindZCount = 0;
			int kindDLCount = 0;
			int mediaZCount = 0;
			int mediaNLCount = 0;
			int mediaLLCount = 0;
			int mediaRLCount = 0;
			int mediaICount = 0;
			int unknownMediaCount = 0;
			if (source.TL != null)
			{
				if (source.TL.UR > 0)
				{
					foreach (FAP group in source.TL.OG)
					{
						foreach (DTP contact in group.IG)
						{
							switch (contact.LJ)
							{
								case LTP.I:
								{
									kindICount++;
									break;
								}
								case LTP.Z:
								{
									kindZCount++;
									break;
								}
								case LTP.DL:
								{
									kindDLCount++;
									break;
								}
							}
							foreach (WTP media in contact.XG)
							{
								switch (media.LW)
								{
									case MediaType.Z:
									{
										mediaZCount++;
										break;
									}
									case MediaType.NL:
									{
										mediaNLCount++;
										break;
									}
									case MediaType.LL:
									{
										mediaLLCount++;
										break;
									}
									case MediaType.RL:
									{
										mediaRLCount++;
										break;
									}
									case MediaType.I:
									{
										mediaICount++;
										break;
									}
									case MediaType.Unknown:
									{
										unknownMediaCount++;
										break;
									}
								}
							}
						}
					}
				}
			}
			if (source.AW.PH == HOB.BL)
			{
				int count = 0;
				if (kindDLCount != 0)
				{
					count = kindDLCount;
				}
				else
				{
					count = kindZCount;
				}
				OEP.Z(eventName, string.Format(JKP.I(13534), count, kindICount));
			}
			else
			{
				OEP.Z(eventName, string.Format(JKP.I(13571), kindZCount, kindICount));
			}
			string mediaEventName = JKP.I(13598);
			string mediaFormat = JKP.I(13625);
			object[] mediaCounts = new object[6];
			mediaCounts[0] = mediaZCount;
			mediaCounts[1] = mediaNLCount;
			mediaCounts[2] = mediaLLCount;
			mediaCounts[3] = mediaRLCount;
			mediaCounts[4] = mediaICount;
			mediaCounts[5] = unknownMediaCount;
			OEP.Z(mediaEventName, string.Format(mediaFormat, mediaCounts));
		}

		/// <summary>
		/// Each of the seven type checks that matches overwrites the name and value, so the last
		/// match wins; a task matching none logs nothing.
		/// </summary>
		private void ReportTaskResult(KYP task, bool succeeded)
		{
			string eventName = string.Empty;
			string eventValue = string.Empty;
			if (XDS.I(task) != null)
			{
				eventName = JKP.I(13734);
				eventValue = !succeeded ? JKP.I(13814) : JKP.I(13773);
			}
			if (PDS.I(task) != null)
			{
				eventName = JKP.I(13853);
				eventValue = !succeeded ? JKP.I(13913) : JKP.I(13882);
			}
			if (NDS.I(task) != null)
			{
				eventName = JKP.I(13942);
				eventValue = !succeeded ? JKP.I(14010) : JKP.I(13975);
			}
			if (IDS.I(task) != null)
			{
				eventName = JKP.I(14043);
				eventValue = !succeeded ? JKP.I(14111) : JKP.I(14076);
			}
			if (RDS.I(task) != null)
			{
				eventName = JKP.I(14144);
				eventValue = !succeeded ? JKP.I(14212) : JKP.I(14177);
			}
			if (MDS.I(task) != null)
			{
				eventName = JKP.I(14245);
				eventValue = !succeeded ? JKP.I(14321) : JKP.I(14282);
			}
			if (JDS.I(task) != null)
			{
				eventName = JKP.I(14358);
				eventValue = !succeeded ? JKP.I(14422) : JKP.I(14389);
			}
			if (!string.IsNullOrEmpty(eventName))
			{
				if (!string.IsNullOrEmpty(eventValue))
				{
					OEP.LL(eventName, eventValue);
				}
			}
		}

		/// <summary>
		/// Worker entry with its own autorelease pool. A failed pre-check puts state back to IYP.I
		/// and returns without running any task; CheckBeforeTransfer has already closed the window.
		/// </summary>
		private void TransferThread(object unused)
		{
			NSAutoreleasePool pool = new NSAutoreleasePool();
			try
			{
				running = true;
				if (state == IYP.I)
				{
					state = IYP.Z;
				}
				if (CheckBeforeTransfer() != 0)
				{
					state = IYP.I;
					return;
				}
				RunTransfer();
			}
			finally
			{
				if (pool != null)
				{
					pool.Dispose();
				}
			}
		}

		/// <summary>
		/// Acts only when RUP yields a preparer for the target: it passes in the source device,
		/// then runs the target synchronizer's operation through VB before any task starts.
		/// </summary>
		private void PrepareTarget()
		{
			QRN preparer = RUP.I(target.AW);
			if (preparer != null)
			{
				preparer.CQ(source.AW);
				FIN synchronizer = SDS.I(target.AW);
				if (synchronizer != null)
				{
					currentOperation = synchronizer.LL(null, null);
					if (currentOperation != null)
					{
						currentOperation.VB();
					}
					currentOperation = null;
				}
			}
		}

		/// <summary>
		/// BL and NL read this transfer's state, not a task's, so either every task is marked or
		/// none is. Marked tasks get status FYP.I, and each of their items not in TYP.VL is set to
		/// TYP.QL.
		/// </summary>
		private void MarkTasksStopped()
		{
			foreach (KYP task in tasks)
			{
				if (!BL)
				{
					if (!NL)
					{
						continue;
					}
				}
				task.PL = FYP.I;
				Console.WriteLine(string.Format(JKP.I(14453), BL, NL, cancelRequested));
				VEP.I(string.Format(JKP.I(14570), BL, NL));
				foreach (AYP item in task.PL)
				{
					if (item.Z != TYP.VL)
					{
						item.Z = TYP.QL;
					}
				}
			}
		}

		/// <summary>
		/// If the run is already stopped, every task is marked and given FYP.BL without running.
		/// Otherwise the tasks run in list order, and a stop or failure seen between tasks skips
		/// the rest while still settling their items and rows. Afterwards each task's BL runs, any
		/// deferred disconnect is performed, and completion is posted to the main thread.
		/// </summary>
		private void RunTransfer()
		{
			if (BL)
			{
				MarkTasksStopped();
				state = IYP.WL;
				AYP.Z -= OnItemStateChanged;
				foreach (KYP task in tasks)
				{
					task.PL = FYP.BL;
				}
				OnTransferCompleted(true);
				return;
			}
			EMP backupSession = null;
			// Bit 0x800000 of the target's PL flags decides whether a backup session wraps the
			// tasks; the finally block closes it.
			if (((int)target.PL & 0x800000) == 0x800000)
			{
				backupSession = ODS.I(target);
				backupSession?.I();
			}
			try
			{
				PrepareTarget();
				foreach (KYP task in tasks)
				{
					// Connection is checked and, if needed, retried once per task. If either
					// device stays disconnected and the run was not stopped, state becomes LL, so
					// this task and later ones are skipped.
					if (!BL && !NL)
					{
						bool connected = EnsureConnected(source) && EnsureConnected(target);
						if (!connected && !BL)
						{
							state = IYP.LL;
						}
					}
					SetTaskState(task.XL, KZN.I);
					if (!BL && !NL)
					{
						taskSucceeded = true;
						try
						{
							JKN.I(string.Format(JKP.I(14645), task.PL), MKN.Z);
							Stopwatch watch = Stopwatch.StartNew();
							// DL runs before taskSucceeded is read, so a false already set by the
							// item-state handler is kept.
							taskSucceeded = task.DL() && taskSucceeded;
							watch.Stop();
							JKN.I(string.Format(JKP.I(14682), task.PL, watch.Elapsed.ToString(JKP.I(14773)), task.PL, XEP.LL(task.LL, 1024L)), MKN.Z);
							if (taskSucceeded)
							{
								task.PL = FYP.QL;
							}
							else
							{
								task.PL = FYP.BL;
							}
							ReportTaskResult(task, taskSucceeded);
							// Contact statistics are logged only for a task PDS recognizes and a
							// source of kind HOB.Z or HOB.BL.
							if (PDS.I(task) != null)
							{
								if (source.AW.PH == HOB.Z || source.AW.PH == HOB.BL)
								{
									ReportContactStatistics();
								}
							}
						}
						catch (Exception ex)
						{
							// A task that throws before it has finished is failed.
							if (task.PL != FYP.QL)
							{
								task.PL = FYP.BL;
							}
							OEP.DL(JKP.I(14794), LFP.I(task.PL, ex.Message));
							if (source != null)
							{
								if (target.AW != null && source.AW != null)
								{
									if (target.AW != null)
									{
										string details = string.Format(JKP.I(14829), AZN.Z(), AZN.DL(), AZN.I());
										OEP.Z(JKP.I(14864), string.Format(JKP.I(14885), source.AW.DisplayName, target.AW.DisplayName, details));
									}
								}
							}
						}
					}
					// A failure (NL) always gives FYP.BL. A stop gives FYP.BL unless the task had
					// already reached FYP.QL, in which case it becomes FYP.I. Unsettled items are
					// failed, with default error text if they have none.
					if (BL || NL)
					{
						if (NL)
						{
							task.PL = FYP.BL;
						}
						else if (BL && task.PL != FYP.QL)
						{
							task.PL = FYP.BL;
						}
						else
						{
							task.PL = FYP.I;
						}
						Console.WriteLine(string.Format(JKP.I(14453), BL, NL, cancelRequested));
						VEP.I(string.Format(JKP.I(14570), BL, NL));
						foreach (AYP item in task.PL)
						{
							if (item.Z != TYP.VL)
							{
								if (item.Z != TYP.QL)
								{
									item.Z = TYP.QL;
									if (string.IsNullOrEmpty(item.DL))
									{
										item.DL = JKP.I(14912);
									}
								}
							}
						}
					}
					else if (task.PL != FYP.BL)
					{
						task.PL = FYP.QL;
					}
					// Unless the run was canceled, any item still neither finished nor failed is
					// marked failed, so no item stays pending.
					if (!cancelRequested)
					{
						foreach (AYP item in task.PL)
						{
							if (item.Z != TYP.VL && item.Z != TYP.QL)
							{
								item.Z = TYP.QL;
							}
						}
					}
					// A failed task keeps row state KZN.I; every other task moves to KZN.RL.
					if (task.PL != FYP.BL)
					{
						SetTaskState(task.XL, KZN.RL);
					}
				}
				VEP.I(JKP.I(14949));
				// BL runs on every task even after a stop, and its exceptions are ignored so later
				// tasks still get theirs.
				foreach (KYP task in tasks)
				{
					try
					{
						task.BL();
					}
					catch (Exception)
					{
					}
				}
				VEP.I(JKP.I(14988));
			}
			catch (Exception)
			{
				// An exception outside the per-task handler marks a running transfer failed; a
				// stopped one keeps WL.
				if (state == IYP.Z)
				{
					state = IYP.LL;
				}
			}
			finally
			{
				DPB driver = TCP.I(target.VW.DB);
				if (driver != null)
				{
					if (driver.CY == DeviceDriverInstallState.I)
					{
						driver.CY = DeviceDriverInstallState.Z;
					}
				}
				if (backupSession != null)
				{
					currentOperation = backupSession.Z(true, null, null);
					if (currentOperation != null)
					{
						currentOperation.VB();
						currentOperation = null;
					}
				}
			}
			// Only a run that was not stopped performs the deferred disconnect here, and a stopped
			// run leaves it to Cleanup. After the LDB.DL operation succeeds, a reconnect with
			// KUQ.I and SDB.Z follows, and NW(false) and hiding the busy state run even if this
			// throws.
			if (!BL)
			{
				suppressDisconnect = false;
				if (disconnectDeferred)
				{
					disconnectDeferred = false;
					suppressDisconnect = false;
					target.VW.XW(JUQ.nj);
					try
					{
						this.BeginInvokeOnMainThread(ShowReconnecting);
						currentOperation = target.VW.QW(LDB.DL, null, null);
						if (currentOperation.VB())
						{
							XJN reconnect = target.VW.UL(KUQ.I, SDB.Z, null, null);
							currentOperation = reconnect;
							if (reconnect != null)
							{
								reconnect.VB();
								currentOperation = null;
							}
						}
					}
					finally
					{
						target.VW.NW(false);
						this.BeginInvokeOnMainThread(HideReconnecting);
					}
				}
			}
			using (new NSAutoreleasePool())
			{
				OEP.LL(JKP.I(15025), JKP.I(15050));
				OEP.LL(JKP.I(13393), JKP.I(15093));
			}
			// Only a run still in Z counts as done; LL and WL are kept.
			if (state == IYP.Z)
			{
				state = IYP.DL;
			}
			finished = true;
			running = false;
			AYP.Z -= OnItemStateChanged;
			OnTransferCompleted(true);
		}

		private void OnTransferCompleted(object unused)
		{
			this.BeginInvokeOnMainThread(ShowCompletion);
		}

		/// <summary>
		/// WillClose handler attached in pk. Closing the transfer window ends the sheet, which lets
		/// pk's modal loop stop, and then detaches handlers; other windows are ignored.
		/// </summary>
		public void IL(object sender, EventArgs e)
		{
			NSNotification notification = sender as NSNotification;
			NSWindow window = notification.Object as NSWindow;
			if (window == view.TransferWindow)
			{
				Console.WriteLine(JKP.I(15118));
				NSApplication.SharedApplication.EndSheet(view.TransferWindow);
				Cleanup();
			}
		}

		/// <summary>
		/// Returns whether the device is connected, first trying once to connect through ESP.I
		/// unless the run is stopped. A null device counts as not connected.
		/// </summary>
		private bool EnsureConnected(YMP device)
		{
			if (device != null)
			{
				if (!BL)
				{
					if (!device.VW.VQ)
					{
						XJN operation = ESP.I(device.VW, null, null);
						if (operation != null)
						{
							currentOperation = operation;
							operation.VB();
							currentOperation = null;
						}
					}
				}
				return device.VW.VQ;
			}
			return false;
		}

		/// <summary>
		/// Syncs the target when its state is not EIN.Z and retries once if it ends in EIN.DL. Free
		/// space is read only from a synced target; otherwise availableSpace becomes long.MaxValue.
		/// </summary>
		private void RefreshTargetSpace()
		{
			if (target.QW.SyncState != EIN.Z)
			{
				currentOperation = target.QW.I(null, null);
				currentOperation.VB();
				currentOperation = null;
				if (target.QW.SyncState == EIN.DL)
				{
					VEP.I(JKP.I(15171));
					currentOperation = target.QW.I(null, null);
					currentOperation.VB();
					currentOperation = null;
				}
			}
			if (target.QW.SyncState == EIN.Z)
			{
				availableSpace = target.QW.QA.Z;
			}
			else
			{
				VEP.I(JKP.I(15292));
				availableSpace = long.MaxValue;
			}
		}

		/// <summary>
		/// Reserves size bytes only when the remaining space is strictly greater, so 100 left and a
		/// request of 100 fails. A refused request reserves nothing and triggers the warning.
		/// </summary>
		public bool Z(long size)
		{
			bool fits = availableSpace > size;
			if (fits)
			{
				availableSpace -= size;
			}
			else
			{
				WarnSpaceExhausted();
			}
			return fits;
		}

		private void WarnSpaceExhausted()
		{
			// spaceWarningShown limits the warning to once per transfer, and InvokeOnMainThread
			// blocks until the main thread has run it.
			if (!spaceWarningShown)
			{
				spaceWarningShown = true;
				this.InvokeOnMainThread(NotifySpaceExhausted);
			}
		}

		private void OnSpaceExhausted()
		{
		}

		/// <summary>
		/// Adds count to completedItems and redraws the fraction on the main thread.
		/// </summary>
		public void DL(int index, int count)
		{
			completedItems += count;
			this.BeginInvokeOnMainThread(UpdateProgress);
		}

		/// <summary>
		/// Maps an item's new TYP state to a YZN view state on the main thread. A finished item
		/// (TYP.VL) reports its final progress only once, guarded by ProgressFinished. A failed
		/// item (QL or BL) clears taskSucceeded and shows its error text when that text is
		/// non-empty.
		/// </summary>
		private void OnItemStateChanged(object sender, JYP e)
		{
			this.BeginInvokeOnMainThread(() =>
			{
				switch (e.I)
				{
					case TYP.I:
					case TYP.Z:
					{
						view.SQ(e.I, YZN.I);
						break;
					}
					case TYP.DL:
					{
						view.SQ(e.I, YZN.Z);
						break;
					}
					case TYP.LL:
					case TYP.WL:
					{
						view.SQ(e.I, YZN.Z);
						break;
					}
					case TYP.VL:
					{
						view.SQ(e.I, YZN.DL);
						AYP finishedItem = sender as AYP;
						if (!finishedItem.ProgressFinished)
						{
							finishedItem.ProgressFinished = true;
							view.I(finishedItem.DL);
						}
						break;
					}
					case TYP.QL:
					case TYP.BL:
					{
						taskSucceeded = false;
						view.SQ(e.I, YZN.VL);
						AYP failedItem = sender as AYP;
						if (failedItem.DL != null)
						{
							if (failedItem.DL != string.Empty)
							{
								ShowItemError(failedItem.Z, failedItem.DL);
							}
						}
						break;
					}
				}
			});
		}

		/// <summary>
		/// Known error strings are shown as a UZN code through VQ; anything else, including null,
		/// goes to OQ as raw text.
		/// </summary>
		private void ShowItemError(int index, string error)
		{
			VEP.I(string.Format(JKP.I(15403), index, error));
			Console.WriteLine(JKP.I(15403), index, error);
			if (error != null)
			{
				if (errorCodes == null)
				{
					Dictionary<string, UZN> codes = new Dictionary<string, UZN>(17);
					codes.Add(JKP.I(15488), UZN.Z);
					codes.Add(JKP.I(15535), UZN.VL);
					codes.Add(JKP.I(11033), UZN.LL);
					codes.Add(JKP.I(11115), UZN.WL);
					codes.Add(JKP.I(11211), UZN.VB);
					codes.Add(JKP.I(11297), UZN.LK);
					codes.Add(JKP.I(11401), UZN.mk);
					codes.Add(JKP.I(11525), UZN.VQ);
					codes.Add(JKP.I(11613), UZN.GF);
					codes.Add(JKP.I(11691), UZN.lE);
					codes.Add(JKP.I(11797), UZN.uw);
					codes.Add(JKP.I(11925), UZN.MK);
					codes.Add(JKP.I(12049), UZN.Invited);
					codes.Add(JKP.I(12163), UZN.GLB);
					codes.Add(JKP.I(12271), UZN.EN);
					codes.Add(JKP.I(12377), UZN.PE);
					codes.Add(JKP.I(12501), UZN.PF);
					errorCodes = codes;
				}
				UZN code;
				if (errorCodes.TryGetValue(error, out code))
				{
					view.VQ(index, code);
					return;
				}
			}
			view.OQ(index, error);
		}

		/// <summary>
		/// Task-level states HZN.Z, xI and RL update the task's row and return: HOB.BL and HOB.xi
		/// targets get the percentage through UW, all others get view.I. When transferMode equals a
		/// certain value, the view goes indeterminate until the next item-level report. Item-level
		/// reports scale the percentage, for example 45 to 0.45.
		/// </summary>
		private void OnTaskProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			this.BeginInvokeOnMainThread(() =>
			{
				KYP task = sender as KYP;
				if (task.PL == HZN.Z || task.PL == HZN.xI || task.PL == HZN.RL)
				{
					if (task.PL == HZN.Z)
					{
						view.I(task.XL);
					}
					else
					{
						if (target.AW.PH == HOB.BL || target.AW.PH == HOB.xi)
						{
							view.UW(task.XL, e.ProgressPercentage);
						}
						else
						{
							view.I(task.XL);
						}
						if (OL == JKP.I(17866))
						{
							Console.WriteLine(JKP.I(5392));
							view.XQ(EZN.fj);
							progressIndeterminate = true;
						}
					}
					return;
				}
				if (progressIndeterminate)
				{
					view.XQ(EZN.NL);
					progressIndeterminate = false;
				}
				AYP item = e.UserState as AYP;
				if (item != null)
				{
					view.PQ(item.Z, e.ProgressPercentage / 100f);
				}
			});
		}

		/// <summary>
		/// The blocking InvokeOnMainThread makes the row state change before the worker continues.
		/// </summary>
		private void SetTaskState(int index, KZN taskState)
		{
			this.InvokeOnMainThread(() => view.LQ(index, taskState));
		}

		/// <summary>
		/// Skipped for a single restore. Otherwise it prepares every task and syncs the source
		/// between DW(false) and DW(true), then runs the space check on the main thread and waits
		/// for it. A nonzero result sets transferResult to 0 and closes the transfer window, which
		/// ends the sheet.
		/// </summary>
		private int CheckBeforeTransfer()
		{
			int check = 0;
			if (IsSingleRestore())
			{
				return check;
			}
			view.DW(false);
			PrepareTasks();
			SyncSource();
			view.DW(true);
			this.InvokeOnMainThread(() =>
			{
				check = CheckSpace();
				if (check != 0)
				{
					transferResult = 0;
					view.TransferWindow.Close();
				}
			});
			return check;
		}

		private void PrepareTasks()
		{
			foreach (KYP task in tasks)
			{
				task.Z();
			}
		}

		private void SyncSource()
		{
			if (source.QW.SyncState != EIN.Z)
			{
				currentOperation = source.QW.I(null, null);
				currentOperation.VB();
				currentOperation = null;
			}
		}

		private int CheckSpace()
		{
			if (!Z())
			{
				VEP.I(JKP.I(15608));
				return -1;
			}
			return 0;
		}

		/// <summary>
		/// Sum of each task's WL, counted as free space when clear-before-copy is on.
		/// </summary>
		private long GetReclaimableSize()
		{
			long size = 0L;
			foreach (KYP task in tasks)
			{
				size += task.WL;
			}
			return size;
		}

		/// <summary>
		/// Returns whether the tasks fit and reserves their total PL size when they do; a total of
		/// 0 always fits. A missing or disconnected target gives false without a prompt. A
		/// shortfall is logged in whole MiB, so 3221225472 bytes shows as 3072. A HOB.xi target
		/// then gets an alert and is refused; any other target gets an alert, and a RunModal result
		/// of 0 goes ahead anyway.
		/// </summary>
		public bool Z()
		{
			int choice = 0;
			bool enough = false;
			bool retry = false;
			do
			{
				if (target == null || !target.VW.VQ)
				{
					Console.WriteLine(JKP.I(15701));
					VEP.I(JKP.I(15701));
					break;
				}
				RefreshTargetSpace();
				if (clearBeforeCopy && availableSpace != long.MaxValue)
				{
					// With clear-before-copy enabled, the space the tasks would free on the target
					// counts as available before the requirement is compared; space treated as
					// unlimited stays so.
					availableSpace += GetReclaimableSize();
				}
				long required = 0L;
				foreach (KYP task in tasks)
				{
					long size = task.PL;
					required += size;
				}
				enough = required == 0L || availableSpace > required;
				if (enough)
				{
					availableSpace -= required;
					break;
				}
				string message = string.Format(JKP.I(15826), target.QW.QA.Z / 1048576L, required / 1048576L);
				if (source != null && target.VW.NQ == GUQ.mj)
				{
					OEP.LL(JKP.I(15877), JKP.I(15910));
					OEP.Z(JKP.I(15877), message);
				}
				else
				{
					OEP.LL(JKP.I(15951), message);
				}
				VEP.I(string.Format(JKP.I(15990), required, availableSpace));
				if (target.AW.PH == HOB.xi)
				{
					NSAlert alert = view.YL(FZN.tj, JKP.I(16122));
					choice = alert.RunModal();
					enough = false;
					break;
				}
				NSAlert warning = view.YL(FZN.mj, JKP.I(16153));
				choice = warning.RunModal();
				if (choice == 0)
				{
					enough = true;
				}
			}
			while (retry);
			return enough;
		}

		public IYP WL => state;

		/// <summary>
		/// True once a run has ended in state DL.
		/// </summary>
		[Browsable(false)]
		public bool QL => state == IYP.DL;

		/// <summary>
		/// True after a failure has set state LL.
		/// </summary>
		[Browsable(false)]
		public bool NL => state == IYP.LL;

		/// <summary>
		/// True after I() or IL() has set state WL; the worker checks it between tasks.
		/// </summary>
		[Browsable(false)]
		public bool BL => state == IYP.WL;

		public bool VL => clearBeforeCopy;

		/// <summary>
		/// Null or empty assignments are ignored, so the previous mode stays.
		/// </summary>
		public string OL
		{
			get
			{
				return transferMode;
			}
			set
			{
				if (!string.IsNullOrEmpty(value))
				{
					transferMode = value;
				}
			}
		}

		public MZN PL => view;

		/// <summary>
		/// True only when both devices report VQ.
		/// </summary>
		public bool SL => source.VW.VQ && target.VW.VQ;

		private void ShowReconnecting()
		{
			Console.WriteLine(JKP.I(5392));
			view.XQ(EZN.fj);
		}

		private void HideReconnecting()
		{
			Console.WriteLine(JKP.I(16186));
			view.XQ(EZN.NL);
		}

		/// <summary>
		/// Runs on the main thread at the end of RunTransfer. Any run not canceled through IL()
		/// yields 1, even if tasks failed; progress is then shown as full and the view moves to
		/// EZN.DL.
		/// </summary>
		private void ShowCompletion()
		{
			if (!cancelRequested)
			{
				transferResult = 1;
			}
			else
			{
				view.XQ(EZN.RL);
			}
			view.NQ(1f);
			view.XQ(EZN.DL);
		}

		private void NotifySpaceExhausted()
		{
			OnSpaceExhausted();
		}

		/// <summary>
		/// Fraction of items done; for example, 30 of 120 gives 0.25.
		/// </summary>
		private void UpdateProgress()
		{
			view.NQ(completedItems / (float)totalItems);
		}
	}
}
