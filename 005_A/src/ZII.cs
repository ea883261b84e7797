/*
 * Copies grouped items and their attached files from the hl side's data set into the hm side's
 * data set, and reports progress and status through the SII base. Z prepares both sides: it runs
 * helper and storage tasks and computes the byte totals exposed by BB and CB. AB then runs
 * PrepareDevices and TransferGroups in order, stopping as soon as hn.EB is set. Writes happen per
 * item, as one batch, or inside a transaction whose commit runs at the end. The shared fields
 * currentTask, ho, lastProgress and deferredCommit link the write loop to the completion and
 * progress callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;
using MobileTrans.UI;
using WMM.Device;

namespace A
{
	[DesignerCategory("Code")]
	public class ZII : SII
	{
		/// <summary>
		/// Last scaled progress value already added by OnCommitProgress or HandleWriteProgress, so
		/// that only the difference is added next time.
		/// </summary>
		private int lastProgress;
		private bool repeatGroupWrite = false;
		private long targetDataSize;
		/// <summary>
		/// Set from the transaction in TransferGroups. When true, write tasks are created but not
		/// started in the loop, and all writes take effect through the commit in the finally block.
		/// </summary>
		private bool deferredCommit = false;
		/// <summary>
		/// True when the transaction reports zero or fewer commit steps; OnCommitProgress then
		/// reports progress and OnItemWritten does not.
		/// </summary>
		private bool commitReportsProgress;
		private AGK currentTask;

		/// <summary>
		/// The four arguments go unchanged to the SII base; only the transfer content kind is set
		/// here.
		/// </summary>
		public ZII(int I, CBI Z, CBI AB, GII BB) : base(I, Z, AB, BB)
		{
			this.hp = TransferContent.kTransferContent_SMS;
		}

		protected override void I()
		{
			base.Name = BJN.I("global.dataListCount", "global.dataListCount");
			// Weight is the progress total that OnCommitProgress and HandleWriteProgress scale
			// against; it is 0 when the hl side has no KB.
			base.Weight = ((this.hl.KB != null) ? this.hl.KB.PO : 0);
		}

		public override void EB()
		{
			// The helper is looked up from the hm side's KB; when none is found, nothing runs.
			NBI helper = KMI.I(this.hm.KB);
			if (helper != null)
			{
				// After the task is started with BE, currentTask is reset to MLI.I so a later FB
				// does not reach a finished task.
				this.currentTask = helper.ZB(OBI.Cleanup, null, NLI.I);
				if (this.currentTask != null)
				{
					((IAsyncTaskEvents)this.currentTask).StepChanged += new IAsyncTaskStepEventHandler(base.OnTaskStep);
					this.currentTask.BE();
					this.currentTask = MLI.I;
				}
			}
		}

		public override bool AB()
		{
			// Short-circuit order matters: groups are transferred only if PrepareDevices returns
			// true and hn.EB is still clear afterwards.
			return this.PrepareDevices() && !this.hn.EB && this.TransferGroups();
		}

		public override void FB()
		{
			base.FB();
			if (this.currentTask != null)
			{
				this.currentTask.AB();
			}
		}

		public override void Z()
		{
			base.HB = TII.Z;
			NBI helper = KMI.I(this.hm.KB);
			if (helper != null)
			{
				OBI mode;
				// hn.FB selects whether the helper task covers both sides or only the source side.
				if (this.hn.FB)
				{
					mode = OBI.SourceAndTarget;
				}
				else
				{
					mode = OBI.Source;
				}
				this.currentTask = helper.ZB(mode, null, NLI.I);
				if (this.currentTask != null)
				{
					((IAsyncTaskEvents)this.currentTask).StepChanged += new IAsyncTaskStepEventHandler(base.OnTaskStep);
					this.currentTask.BE();
					this.currentTask = MLI.I;
				}
			}
			// hn.EB is checked again after each long task so that preparation can stop between
			// stages.
			if (this.hn.EB)
			{
				return;
			}
			if (this.hl.KB != null)
			{
				if (this.hl.KB.DBB.SyncState != ZGK.Synchronized)
				{
					if (this.hn.EB)
					{
						return;
					}
					OEI storage = NPI.I(this.hl.KB.DBB);
					if (storage != null)
					{
						// A storage task is run only when WO.CB is set or WO.Z is 0. Without a
						// storage object, the data set is loaded through DBB.Z instead.
						if (storage.WO.CB || storage.WO.Z == 0)
						{
							this.currentTask = storage.XO(null, NLI.I);
							if (this.currentTask != null)
							{
								this.currentTask.EE += new ProgressChangedEventHandler(base.OnTaskProgress);
								this.currentTask.BE();
							}
							this.currentTask = MLI.I;
						}
					}
					else
					{
						BJI.I("mk.info.model.read");
						this.currentTask = this.hl.KB.DBB.Z(null, NLI.I);
						this.currentTask.EE += new ProgressChangedEventHandler(base.OnTaskProgress);
						this.currentTask.BE();
						this.currentTask = MLI.I;
					}
				}
			}
			if (this.hn.EB)
			{
				return;
			}
			// The source total goes into the base field hq, which BB returns.
			this.CalculateDataSize(this.hl, ref this.hq);
			if (this.hn.FB)
			{
				// On an Android target the storage task is skipped and only the size is computed.
				if (this.hm.FC.DE.KU != TUD.Android)
				{
					OEI targetStorage = NPI.I(this.hm.KB.DBB);
					if (targetStorage != null)
					{
						if (targetStorage.WO.CB || targetStorage.WO.Z == 0)
						{
							this.currentTask = targetStorage.XO(null, NLI.I);
							if (this.currentTask != null)
							{
								this.currentTask.EE += new ProgressChangedEventHandler(base.OnTaskProgress);
								((IAsyncTaskEvents)this.currentTask).StepChanged += new IAsyncTaskStepEventHandler(base.OnTaskStep);
								this.currentTask.BE();
							}
							this.currentTask = MLI.I;
						}
					}
				}
				this.CalculateDataSize(this.hm, ref this.targetDataSize);
			}
			base.HB = TII.AB;
		}

		/// <summary>
		/// Gets the total from the storage object's WO.I unless WO.CB is set. When that gives 0, it
		/// falls back to adding QB over every file of every item in every group. For example, two
		/// files of 100 and 250 give 350.
		/// </summary>
		private void CalculateDataSize(CBI side, ref long size)
		{
			try
			{
				size = 0L;
				OEI storage = NPI.I(side.KB.DBB);
				if (storage != null)
				{
					if (!storage.WO.CB)
					{
						size += storage.WO.I;
					}
				}
				if (size == 0L)
				{
					// The walk holds the data set's SyncRoot so the groups are not changed while
					// they are counted.
					lock (((ICollection)side.KB.DBB).SyncRoot)
					{
						foreach (object obj in ((IEnumerable)side.KB.DBB))
						{
							BEI group = (BEI)obj;
							try
							{
								foreach (object obj2 in ((IEnumerable)group.HBB))
								{
									EEI item = (EEI)obj2;
									if (item.FBB != null)
									{
										if (((ICollection)item.FBB).Count > 0)
										{
											// A failing group or item is skipped, so the size
											// keeps whatever was added up to that point. An outer
											// failure also leaves the partial sum.
											try
											{
												foreach (object obj3 in ((IEnumerable)item.FBB))
												{
													HEI file = (HEI)obj3;
													size += file.QB;
												}
											}
											catch
											{
											}
										}
									}
								}
							}
							catch
							{
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Returns false only when the hl side needs loading and hn.EB is already set; otherwise it
		/// returns true after running the same helper task modes as Z.
		/// </summary>
		private bool PrepareDevices()
		{
			bool flag = true;
			if (this.hl.KB != null)
			{
				if (this.hl.KB.DBB.SyncState != ZGK.Synchronized)
				{
					if (this.hn.EB)
					{
						return false;
					}
					base.HB = TII.Z;
					BJI.I("mk.info.model.read");
					this.currentTask = this.hl.KB.DBB.Z(null, NLI.I);
					this.currentTask.EE += new ProgressChangedEventHandler(base.OnTaskProgress);
					this.currentTask.BE();
					this.currentTask = MLI.I;
					base.HB = TII.AB;
				}
			}
			NBI helper = KMI.I(this.hm.KB);
			if (helper != null)
			{
				OBI mode;
				if (this.hn.FB)
				{
					mode = OBI.SourceAndTarget;
				}
				else
				{
					mode = OBI.Source;
				}
				this.ho = helper.YB(mode, null, NLI.I);
				if (this.ho != null)
				{
					this.ho.EE += new ProgressChangedEventHandler(base.OnTaskProgress);
					((IAsyncTaskEvents)this.ho).StepChanged += new IAsyncTaskStepEventHandler(base.OnTaskStep);
					this.ho.BE();
				}
				this.ho = MLI.I;
			}
			base.HB = TII.AB;
			return flag;
		}

		/// <summary>
		/// Returns the result of the batch write task when one is started, false if hn.EB was seen
		/// during the loop, and otherwise true. The finally block still commits or rolls back on
		/// those early returns.
		/// </summary>
		private bool TransferGroups()
		{
			bool flag = true;
			int itemCount = 0;
			base.HB = TII.BB;
			WDI source = this.hl.KB;
			WDI target = this.hm.KB;
			AEI targetGroups = this.hm.KB.DBB;
			bool addGroupPhoto = this.hm.SC.KU == TUD.Ios;
			bool sourceIsBlackBerry = this.hl.SC.KU == TUD.BlackBerry;
			DHK writeMode = target.DBB.BB;
			// writeMode is a flag set: ItemWrite writes each group and item as it is built,
			// BatchWrite without ItemWrite writes all groups once after the loop, and Transaction
			// asks for a commit object.
			bool writeEachItem = (writeMode & DHK.ItemWrite) == DHK.ItemWrite;
			bool useTransaction = (writeMode & DHK.Transaction) == DHK.Transaction;
			bool codesignErrorShown = false;
			FHK transaction = PNI.I;
			if (useTransaction)
			{
				transaction = QNI.I(target);
				// A transaction is used only when QNI.I returns something other than the PNI.I
				// placeholder.
				useTransaction = (transaction != PNI.I);
			}
			int commitSteps = 1;
			if (useTransaction)
			{
				this.deferredCommit = transaction.TE();
				commitSteps = transaction.XE;
			}
			int stepCount = 0;
			this.commitReportsProgress = (commitSteps <= 0);
			try
			{
				// Source groups are visited from the last index down to 0.
				for (int i = source.DBB.Count - 1; i >= 0; i--)
				{
					if (this.hn.EB)
					{
						return false;
					}
					BEI group = source.DBB[i];
					if (group.HBB.SyncState != ZGK.Synchronized)
					{
						BJI.I("mk.info.model.read");
						this.ho = group.HBB.Z(null, NLI.I);
						this.ho.BE();
						this.ho = MLI.I;
					}
					if (this.hn.EB)
					{
						return false;
					}
					string[] names = group.BQ;
					string[] groupNames = names;
					// A group with no name, or with an empty first name, is created on the target
					// under the single name "global_library".
					if (names == null || names.Length == 0 || string.IsNullOrEmpty(names[0]))
					{
						groupNames = new string[]
						{
							"global_library"
						};
					}
					BEI targetGroup = targetGroups.I(group.TB, groupNames, group.OP);
					if ((writeMode & DHK.ItemWrite) == DHK.ItemWrite)
					{
						this.ho = ((GHK)targetGroup).AB(null, NLI.I);
						if (!this.deferredCommit)
						{
							this.ho.BE();
						}
						this.ho = MLI.I;
					}
					stepCount++;
					foreach (object obj in ((IEnumerable)group.HBB))
					{
						EEI item = (EEI)obj;
						if (this.hn.EB)
						{
							return false;
						}
						string text = item.JP;
						if (string.IsNullOrEmpty(text))
						{
							// If the item has no JP, the source group's first name is used. When
							// the source group had no names, the empty JP is kept.
							text = ((names == null || names.Length <= 0) ? item.JP : names[0]);
						}
						itemCount++;
						EEI targetItem = targetGroup.HBB.I(item.NP, text, item.MP);
						KEI kind = item.PP;
						// Shared items from a BlackBerry source are stored on the target as
						// Converted; every other kind is copied unchanged.
						if (sourceIsBlackBerry && kind == KEI.Shared)
						{
							kind = KEI.Converted;
						}
						targetItem.PP = kind;
						targetItem.UP = item.UP;
						targetItem.OP = item.OP;
						targetItem.LP = item.LP;
						Dictionary<HEI, HEI> files = this.CreateFileRecords(item, targetItem, this.deferredCommit);
						// In deferred mode file contents are queued before the item write;
						// otherwise they are copied after the item has been written.
						if (this.deferredCommit)
						{
							this.CopyFileContents(item, targetItem, this.deferredCommit, files);
						}
						stepCount++;
						if (writeEachItem)
						{
							BJI.I("mk.info.model.write");
							Console.WriteLine("Write model: SyncAsync(true, true);");
							this.ho = ((GHK)targetItem).AB(new SyncItemCompletedHandler(this.OnItemWritten), NLI.I);
							if (!this.deferredCommit)
							{
								// The codesign alert appears at most once per transfer, and only
								// for a failed Application item.
								if (!this.ho.BE() && !codesignErrorShown)
								{
									try
									{
										if (item.NP == GEI.Application)
										{
											codesignErrorShown = true;
											CJI.BB("ios.error.codesign.c", "ios.error.codesign.c");
										}
									}
									catch (Exception)
									{
									}
								}
							}
							if (!this.deferredCommit)
							{
								// Without deferral each written item adds one completed step here.
								// With deferral, OnItemWritten or the commit progress counts it
								// instead.
								this.AddCompleted(1, true);
								this.GB(this, new ProgressChangedEventArgs(this.IB, this));
							}
							this.ho = MLI.I;
						}
						if (!this.deferredCommit)
						{
							this.CopyFileContents(item, targetItem, this.deferredCommit, files);
						}
					}
					// A group photo item is added only for an iOS target that supports it and
					// whose target group is not read-only.
					if (!addGroupPhoto)
					{
						continue;
					}
					if (this.hm.FC.JD == XVD.Unsupported)
					{
						continue;
					}
					if (targetGroup.FAB == IWH.ReadOnly)
					{
						continue;
					}
					string text2 = (names == null || names.Length <= 0) ? string.Empty : names[0];
					EEI photo = targetGroup.HBB.I(GEI.Picture, text2, "____PHOTO____");
					this.ho = photo.AB(null, NLI.I);
					if (!this.deferredCommit)
					{
						this.ho.BE();
					}
					this.ho = MLI.I;
					stepCount++;
					// The photo item is written, changed by GF, and then written a second time.
					photo.GF();
					this.ho = photo.AB(null, NLI.I);
					if (this.ho != null)
					{
						if (!this.deferredCommit)
						{
							this.ho.BE();
						}
						this.ho = MLI.I;
					}
					stepCount++;
				}
				// The combined mask selects BatchWrite only when ItemWrite is clear, so groups are
				// never written both per item and in batch.
				if ((writeMode & (DHK.BatchWrite | DHK.ItemWrite)) == DHK.BatchWrite)
				{
					while (true)
					{
						BJI.I("mk.info.model.write");
						this.ho = this.hm.KB.DBB.AB(new SyncCompletedHandler(this.OnGroupsWritten), NLI.I);
						((IAsyncTaskEvents)this.ho).StepChanged += new IAsyncTaskStepEventHandler(this.OnStepChanged);
						if (!this.deferredCommit)
						{
							this.ho.EE += new ProgressChangedEventHandler(this.OnWriteProgress);
							flag = this.ho.BE();
							this.ho = MLI.I;
						}
						// The write repeats only while repeatGroupWrite is set, and the flag is
						// cleared before each repeat.
						if (!this.repeatGroupWrite)
						{
							break;
						}
						this.repeatGroupWrite = false;
					}
				}
			}
			finally
			{
				if (this.deferredCommit)
				{
					// With hn.EB set, the transaction is ended with UE and target changes are
					// rejected. Otherwise the commit runs with commitSteps and its own completion
					// and progress handlers.
					if (this.hn.EB)
					{
						transaction.UE();
						this.hm.KB.DBB.RejectChanges();
					}
					else
					{
						this.ho = transaction.VE(commitSteps, new SyncCompletedHandler(this.OnCommitCompleted), NLI.I);
						this.ho.EE += new ProgressChangedEventHandler(this.OnCommitProgress);
						this.ho.BE();
						this.ho = MLI.I;
					}
				}
			}
			// A failure status set by a callback is kept; any other status becomes TII.DB.
			if (base.HB != TII.EB)
			{
				base.HB = TII.DB;
			}
			return flag;
		}

		private void OnItemWritten(object sender, SyncItemCompletedEventArgs e)
		{
			// Counts one step per written item only in deferred mode when the commit itself does
			// not report progress.
			if (this.deferredCommit && !this.commitReportsProgress)
			{
				this.AddCompleted(1, true);
				this.GB(this, new ProgressChangedEventArgs(this.IB, this));
			}
		}

		private void OnWriteCompleted(object sender, SyncCompletedEventArgs e)
		{
			if (e.Result != IHK.Success)
			{
				this.HB = TII.EB;
				this.hm.KB.DBB.RejectChanges();
			}
		}

		private void OnCommitCompleted(object sender, SyncCompletedEventArgs e)
		{
			// Commit failure sets TII.EB and rejects the target's pending changes.
			if (e.Result == IHK.Success)
			{
				this.HB = TII.DB;
			}
			else
			{
				this.HB = TII.EB;
				this.hm.KB.DBB.RejectChanges();
			}
		}

		private void OnCommitProgress(object sender, ProgressChangedEventArgs e)
		{
			if (this.commitReportsProgress)
			{
				// The percentage is scaled to the total step count Weight, and only the difference
				// from the last reported value is added. For example, with Weight = 200 at 30% then
				// 45%, the steps added are 60 and then 30.
				int num = this.Weight * e.ProgressPercentage / 100;
				this.AddCompleted(num - this.lastProgress, true);
				this.lastProgress = num;
				this.GB(this, new ProgressChangedEventArgs(this.lastProgress, this));
			}
		}

		private void OnGroupsWritten(object sender, SyncCompletedEventArgs e)
		{
			// A failure with a nonzero error code is reported on the main thread through
			// ReportWriteError. A failure with code 0 only sets TII.EB.
			if (e.Result == IHK.Failed && e.ErrorCode != 0)
			{
				base.InvokeOnMainThread(delegate
				{
					this.ReportWriteError(sender, e);
				});
				return;
			}
			// A successful write in deferred mode leaves the status to OnCommitCompleted.
			if (e.Result == IHK.Success && !this.deferredCommit)
			{
				this.HB = TII.DB;
			}
			else if (e.Result == IHK.Failed)
			{
				this.HB = TII.EB;
			}
		}

		private void ReportWriteError(object sender, SyncCompletedEventArgs e)
		{
			if (e.Result != IHK.Failed)
			{
				return;
			}
			this.HB = TII.EB;
			// The passcode alert, naming the target device's XC, is shown only when MPI.I finds
			// something in the error.
			if (MPI.I(e.Error) != null)
			{
				base.ShowAlert(TransferAlertID.kTransferAlertID_iOSUnkeepPasscodeSMSTransfer, this.hm.FC.DE.XC);
			}
		}

		private void OnStepChanged(object sender, MHK e)
		{
			this.HandleStep(sender, e);
		}

		private void HandleStep(object sender, MHK e)
		{
			string name = e.Name;
			if (name != null)
			{
				// Only the step named step.miscBKGANoClean is handled. Its start sets a status
				// text on hn.GB, and any other status clears it.
				if (!(name == "step.miscBKGANoClean"))
				{
					return;
				}
				if (e.Status == FGK.Started)
				{
					this.hn.GB = BJN.I("ios.info.backup.cleaning", "ios.info.backup.clean");
					return;
				}
				this.hn.GB = string.Empty;
			}
		}

		private void OnWriteProgress(object sender, ProgressChangedEventArgs e)
		{
			this.HandleWriteProgress(sender, e);
		}

		private void HandleWriteProgress(object sender, ProgressChangedEventArgs e)
		{
			// Uses the same difference scaling as OnCommitProgress. It acts only without deferral
			// and raises IB rather than the scaled value.
			if (!this.deferredCommit)
			{
				int num = this.Weight * e.ProgressPercentage / 100;
				this.AddCompleted(num - this.lastProgress, true);
				this.lastProgress = num;
				this.GB(this, new ProgressChangedEventArgs(this.IB, this));
			}
		}

		public override long BB
		{
			get
			{
				// Total for the hl side computed in Z; 0 until Z has run.
				return this.hq;
			}
		}

		public override long CB
		{
			get
			{
				// Total for the hm side; set only when hn.FB was true during Z.
				return this.targetDataSize;
			}
		}

		/// <summary>
		/// Creates a target file record for each source file except ones whose NB equals the Safari
		/// history marker. It returns null when the source has no files, and otherwise a map of the
		/// pairs whose contents must still be copied.
		/// </summary>
		private Dictionary<HEI, HEI> CreateFileRecords(EEI source, EEI target, bool deferred)
		{
			if (source.FBB == null || source.FBB.Count == 0)
			{
				return null;
			}
			Dictionary<HEI, HEI> dictionary = new Dictionary<HEI, HEI>();
			foreach (object obj in ((IEnumerable)source.FBB))
			{
				HEI file = (HEI)obj;
				try
				{
					if (!string.Equals(file.NB, "ios._safari_history_"))
					{
						string text = file.KB;
						if (!string.IsNullOrEmpty(text))
						{
							// A name without an extension gets one derived from NB; for example
							// "photo" and a derived "jpg" give "photo.jpg".
							if (string.IsNullOrEmpty(System.IO.Path.GetExtension(text)))
							{
								string extension = HQK.AB(file.NB);
								if (!string.IsNullOrEmpty(extension))
								{
									text = text + "." + extension;
								}
							}
						}
						string fileName = (text ?? string.Empty).Trim(' ');
						HEI targetFile;
						// Records with an empty name or media type 16 are created but left out of
						// the map, so no content is copied for them.
						if (string.IsNullOrEmpty(fileName) || file.PB == (MediaType)16)
						{
							targetFile = target.FBB.I(file.Title, fileName, file.NB, file.PB);
						}
						else
						{
							targetFile = target.FBB.I(file.Title, fileName, file.NB, file.PB);
							dictionary.Add(file, targetFile);
						}
						HHK hhk = KNI.I(targetFile);
						if (hhk != null)
						{
							hhk.ND(file);
						}
					}
				}
				catch (Exception ex)
				{
					// A failing file is logged and skipped; the remaining files are still
					// processed.
					VPK.Z("ios.error.read.filerecord.item", ex);
				}
			}
			return dictionary;
		}

		protected void CopyFileContents(EEI source, EEI target, bool deferred, Dictionary<HEI, HEI> files)
		{
			bool flag = true;
			if (files != null)
			{
				foreach (KeyValuePair<HEI, HEI> keyValuePair in files)
				{
					HEI key = keyValuePair.Key;
					HEI value = keyValuePair.Value;
					// A target record whose copy fails is removed from the target item.
					flag = this.CopyFile(key, value, deferred);
					if (!flag)
					{
						target.FBB.RN(value);
					}
				}
			}
		}

		protected bool CopyFile(JXH source, JXH target, bool deferred)
		{
			// Returns false without copying when hn.IB is clear or hn.EB is set.
			if (!this.hn.IB)
			{
				return false;
			}
			Stream stream = Stream.Null;
			try
			{
				HHK hhk = KNI.I(target);
				if (hhk != null)
				{
					hhk.ND(source);
				}
				bool flag = false;
				if (this.hn.EB)
				{
					return false;
				}
				NTB ntb = new NTB(source, false);
				// Stream.Null goes in as the user state, which CloseStream receives when the task
				// completes.
				this.ho = target.GB(ntb, new SyncCompletedHandler(this.CloseStream), stream);
				flag = (this.ho != MLI.I);
				if (!deferred)
				{
					flag = this.ho.BE();
				}
				else
				{
					flag = true;
				}
				return flag;
			}
			catch (Exception ex)
			{
				VPK.Z("ios.error.write.data.error", ex);
			}
			return false;
		}

		private void CloseStream(object sender, SyncCompletedEventArgs e)
		{
			// Closes the stream carried in the completion's user state when LPI.I returns one.
			Stream stream = LPI.I(e.UserState);
			if (stream != null)
			{
				stream.Close();
			}
		}
	}
}
