/*
 * Restores music tracks from a source device to a target device as one restore-plan item.
 * BuildSubItems makes a sub item for each source track and sums their sizes. Prepare readies and
 * syncs the target music service, counting its existing bytes when clearing. Execute begins the
 * transfer on the target, then for each track adds a uniquely named file, copies it, rebuilds its
 * playlist membership and commits, in batches when the service allows. If the item does not reach
 * Completed, the pending file and playlist changes on the target are rejected.
 */
using System;
using System.IO;
using WMM.Device;
using WMM.Device.Android;
using MonoMac.AppKit;
using MonoMac.Foundation;
using WMM.Device.FileSystem;
using WMM.Device.PhoneContacts;
using B;
using System.Drawing;
using System.ComponentModel;

namespace A
{
	[DesignerCategory("Code")]
	public class MusicRestorePlanItem : RestorePlanItem
	{
		/// <summary>
		/// Bytes of tracks already on the target, counted in Prepare only when ClearBeforeCopy is
		/// set; DoneSize returns it.
		/// </summary>
		private long _backupMusic;

		public MusicRestorePlanItem(int nIndex, TransferDevice oFrom, TransferDevice oTo, TransferOption oOption)
			: base(nIndex, oFrom, oTo, oOption)
		{
			this._category = TransferCategory.Music;
		}

		/// <summary>
		/// SubItemCount is 0 when the source has no MusicService, and then no sub item is built.
		/// </summary>
		protected override void BuildSubItems()
		{
			this.Name = oRM.GetString(StringTable.Get(12615));
			int nCount;
			if (_oFrom.MusicService != null)
			{
				nCount = _oFrom.MusicService.Files.Count;
			}
			else
			{
				nCount = 0;
			}
			// The count is set before the early return, so a missing service leaves it at 0.
			this.SubItemCount = nCount;
			if (_oFrom.MusicService == null)
			{
				return;
			}
			int nIndex = _nIndex + 1;
			foreach (MusicTrack item in _oFrom.MusicService.Files)
			{
				// The display name joins Name and Extension with a dot; the MusicTrack is kept as
				// Data.
				TransferSubItem oMusicRestorePlanItem = new TransferSubItem(this, nIndex, string.Concat(item.Name, ".", item.Extension), _nIndex, item);
				_ullTotalSize += item.Size;
				this.SubItems.Add(oMusicRestorePlanItem);
				nIndex++;
			}
		}

		public override bool Execute()
		{
			// A cancel before starting returns false without touching the target.
			if (_oOption.IsCanceled)
			{
				return false;
			}
			PrepareTarget();
			TransferFiles();
			return true;
		}

		public override void Prepare()
		{
			this.Status = PlanItemState.Preparing;
			IPreparableService preparable = _oTo.MusicService as IPreparableService;
			if (preparable != null)
			{
				PrepareMode mode = PrepareMode.Merge;
				if (_oOption.ClearBeforeCopy)
				{
					mode = PrepareMode.Overwrite;
				}
				_currentTask = preparable.BeginPrepare(mode, null, null);
				if (_currentTask != null)
				{
					((IAsyncTaskEvents)_currentTask).StepChanged += new IAsyncTaskStepEventHandler(OnStepChanged);
					_currentTask.WaitForCompletion();
					_currentTask = null;
				}
			}

			_backupMusic = 0L;
			MusicService musicService = _oTo.MusicService;
			// The target is synced so the byte count below reflects its current files.
			if (musicService.SyncState != SyncState.Synced)
			{
				TraceLog.Write(StringTable.Get(12661));
				_currentTask = musicService.Sync(null, null);
				_currentTask.WaitForCompletion();
				_currentTask = null;
			}

			if (_oOption.ClearBeforeCopy)
			{
				foreach (MusicTrack track in musicService.Files)
				{
					_backupMusic += track.Size;
				}
			}

			this.Status = PlanItemState.Prepared;
		}

		private void PrepareTarget()
		{
			TraceLog.Write(StringTable.Get(12730));
			// A cancel returns before Status becomes Prepared.
			if (_oOption.IsCanceled)
			{
				return;
			}

			IPreparableService preparable = _oTo.MusicService as IPreparableService;
			if (preparable != null)
			{
				PrepareMode mode;
				if (_oOption.ClearBeforeCopy)
				{
					mode = PrepareMode.Overwrite;
				}
				else
				{
					mode = PrepareMode.Merge;
				}
				// BeginTransfer uses the same Overwrite or Merge choice as Prepare.
				_currentTask = preparable.BeginTransfer(mode, null, null);
				if (_currentTask != null)
				{
					_currentTask.WaitForCompletion();
				}
				_currentTask = null;
			}

			this.Status = PlanItemState.Prepared;
		}

		private void TransferFiles()
		{
			this.Status = PlanItemState.Transferring;
			MusicService musicService = _oTo.MusicService;
			// Batching needs both the Batch capability flag and an IBatchUpdate implementation.
			bool supportsBatch = (musicService.Capabilities & ServiceCapability.Batch) == ServiceCapability.Batch;
			IBatchUpdate batch = null;
			if (supportsBatch)
			{
				batch = musicService as IBatchUpdate;
				supportsBatch = batch != null;
			}

			bool batchMode = false;
			int batchSize = 50;
			if (supportsBatch)
			{
				batchSize = batch.BatchSize;
				// BeginBatch can return false, and then tracks are sent one at a time.
				batchMode = batch.BeginBatch();
			}

			int pending = 0;
			try
			{
				foreach (TransferSubItem subItem in this.SubItems)
				{
					if (_oOption.IsCanceled)
					{
						return;
					}

					_currentSubItem = subItem;
					subItem.IsBatch = batchMode;
					subItem.Status = SubItemStatus.InProgress;
					MusicFile source = (MusicFile)subItem.Data;
					// A null target means the add or the copy failed; the track then gets no
					// playlists and is not counted as pending.
					MusicFile target = CopyTrack(source, batchMode);
					if (target != null)
					{
						CopyPlaylists(source, target, batchMode);
						pending++;
					}

					// Progress is reported per track only outside batch mode.
					if (!batchMode && target != null)
					{
						TransferProgress(1, true);
					}

					if (_oOption.IsCanceled)
					{
						return;
					}

					// With batchSize 50 the batch is committed after the 50th and 100th copied
					// tracks, then reopened; if reopening returns false, the rest go unbatched.
					if (batchMode && pending >= batchSize)
					{
						_currentTask = batch.CommitBatch(null, null);
						_currentTask.WaitForCompletion();
						_currentTask = null;
						pending = 0;
						batchMode = batch.BeginBatch();
					}
				}

				// The playlist commit is awaited only outside batch mode.
				SyncTask commitTask = _oTo.MusicService.Playlists.CommitChanges(null, null, null);
				if (commitTask != null && !batchMode)
				{
					_currentTask = commitTask;
					commitTask.WaitForCompletion();
					_currentTask = null;
				}

				// Same test as for apps: one final commit only for DeferredCommit without
				// ItemSave.
				if ((_oTo.MusicService.Capabilities & (ServiceCapability.DeferredCommit | ServiceCapability.ItemSave)) == ServiceCapability.DeferredCommit)
				{
					commitTask = _oTo.MusicService.CommitChanges(new SyncCompletedHandler(OnSyncCompleted), null, null);
					if (commitTask != null)
					{
						_currentTask = commitTask;
						if (commitTask.WaitForCompletion())
						{
							this.Status = PlanItemState.Completed;
						}
						_currentTask = null;
					}
					else
					{
						this.Status = PlanItemState.Completed;
					}
				}
				else
				{
					this.Status = PlanItemState.Completed;
				}
			}
			finally
			{
				// Runs on early cancel returns too: an open batch is cancelled when the option is
				// cancelled, and committed otherwise.
				if (batchMode)
				{
					if (_oOption.IsCanceled)
					{
						batch.CancelBatch();
					}
					else
					{
						_currentTask = batch.CommitBatch(null, null);
						_currentTask.WaitForCompletion();
						_currentTask = null;
					}
				}

				// Anything short of Completed drops the uncommitted file and playlist changes.
				if (this.Status != PlanItemState.Completed)
				{
					_oTo.MusicService.Files.RejectChanges();
					_oTo.MusicService.Playlists.RejectChanges();
				}
			}
		}

		private void CopyPlaylists(MusicFile source, MusicFile target, bool batchMode)
		{
			MusicService musicService = _oTo.MusicService;
			if (source == null || target == null)
			{
				return;
			}

			PlaylistCollection targetPlaylists = null;
			if (musicService != null)
			{
				targetPlaylists = musicService.Playlists;
				// Target playlists are synced before being searched by title.
				if (musicService.Playlists.SyncState != SyncState.Synced)
				{
					_currentTask = musicService.Playlists.Sync(null, null);
					_currentTask.WaitForCompletion();
					_currentTask = null;
				}
			}

			if (targetPlaylists == null)
			{
				return;
			}

			PlaylistCollection sourcePlaylists = null;
			if (_oFrom.MusicService.Playlists != null)
			{
				sourcePlaylists = _oFrom.MusicService.Playlists;
				if (_oFrom.MusicService.Playlists.SyncState != SyncState.Synced)
				{
					_currentTask = _oFrom.MusicService.Playlists.Sync(null, null);
					_currentTask.WaitForCompletion();
					_currentTask = null;
				}
			}

			if (sourcePlaylists == null)
			{
				return;
			}

			// When playlists support ItemSave, each newly made playlist is saved on its own.
			bool saveEach = (targetPlaylists.Capabilities & ServiceCapability.ItemSave) == ServiceCapability.ItemSave;
			foreach (Playlist playlist in sourcePlaylists)
			{
				Playlist targetPlaylist = null;
				string title = string.Empty;
				bool addEntry = true;
				if (playlist.Items != null && playlist.Items.Count > 0)
				{
					foreach (PlaylistEntry entry in playlist.Items)
					{
						// Track ids match by Equals or by equal string forms; the first matching
						// entry sets the title and searches the target for a playlist with that
						// title, ignoring case.
						if (source.Id.Equals(entry.TrackId) || source.Id != null && entry.TrackId != null && source.Id.ToString().Equals(entry.TrackId.ToString()))
						{
							title = playlist.Title;
							foreach (Playlist existing in targetPlaylists)
							{
								if (string.Compare(playlist.Title, existing.Title, true) == 0)
								{
									targetPlaylist = existing;
									title = playlist.Title;
									break;
								}
							}
							break;
						}
					}
				}
				else
				{
					// An empty source playlist is recreated by title only, with no entry added.
					addEntry = false;
					title = playlist.Title;
					foreach (Playlist existing in targetPlaylists)
					{
						if (string.Compare(playlist.Title, existing.Title, true) == 0)
						{
							targetPlaylist = existing;
							break;
						}
					}
				}

				if (targetPlaylist == null)
				{
					// An empty title means this track is not in the playlist, so nothing is
					// created.
					if (!string.IsNullOrEmpty(title))
					{
						targetPlaylist = targetPlaylists.Add(title);
						if (saveEach)
						{
							_currentTask = targetPlaylist.Save(null, null);
							// The save is awaited only outside batch mode.
							if (_currentTask != null && !batchMode)
							{
								_currentTask.WaitForCompletion();
							}
							_currentTask = null;
						}
					}
				}

				if (targetPlaylist != null)
				{
					if (addEntry)
					{
						targetPlaylist.Items.Add(target.Id);
					}
				}
			}
		}

		/// <summary>
		/// Each clash renames the file through GetUniqueName, and the files are then checked again
		/// from the first against the new name.
		/// </summary>
		private string GetUniqueFileName(MusicFileCollection files, string fileName)
		{
			string result = fileName;
			if (files != null)
			{
				bool renamed = true;
				while (renamed)
				{
					renamed = false;
					foreach (MusicTrack track in files)
					{
						// Comparison ignores case, so two names differing only in letter case
						// still count as a clash.
						if (string.Compare(track.FileName, result, true) == 0)
						{
							result = MediaFormatHelper.GetUniqueName(result);
							renamed = true;
						}
					}
				}
			}
			return result;
		}

		private MusicFile CopyTrack(MusicFile source, bool batchMode)
		{
			MusicService sourceService = _oFrom.MusicService;
			MusicService targetService = _oTo.MusicService;
			string sourceName = source.FileName;
			string targetName = sourceName;
			string extension = Path.GetExtension(source.FilePath);
			// The source file name is kept only when both media libraries set KeepFileName;
			// otherwise Name plus the source path's extension is used.
			bool targetKeepsName = (_oTo.MediaLibrary.Options & MediaOptions.KeepFileName) == MediaOptions.KeepFileName;
			bool sourceKeepsName = (_oFrom.MediaLibrary.Options & MediaOptions.KeepFileName) == MediaOptions.KeepFileName;
			bool keepName = sourceKeepsName && targetKeepsName;
			if (!keepName)
			{
				targetName = string.Concat(source.Name, extension);
			}
			targetName = FileNameHelper.ReplaceInvalidChars(targetName, '_');
			// Support is checked against the source name; an unsupported format takes the target's
			// default format extension, and convert is passed on to TransferFile.
			bool convert = !MediaFormatHelper.IsSupported(targetService.SupportedFormats, sourceName);
			if (convert)
			{
				targetName = Path.ChangeExtension(targetName, targetService.DefaultFormat.FormatExt);
			}
			targetName = GetUniqueFileName(targetService.Files, targetName);
			MusicFile target = targetService.Files.Add(targetName, source.Kind);
			if (target != null)
			{
				// When TransferFile returns false the method returns null, which TransferFiles
				// treats as a failed track.
				if (!TransferFile(source, target, sourceName, targetName, sourceService, targetService, convert, batchMode))
				{
					return null;
				}
			}
			return target;
		}

		public override long TotalSize
		{
			get
			{
				// Sum of the sizes of the source tracks set in BuildSubItems.
				return _ullTotalSize;
			}
		}

		public override long DoneSize
		{
			get
			{
				return _backupMusic;
			}
		}
	}
}
