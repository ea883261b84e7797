/*
 * Thin job over a SyncTransferTask held in syncTask: RunSync copies the async flag onto the task
 * and passes the job's owner and both devices to its Transfer, and OnTaskProgress routes progress
 * to the task.
 */
using A;
using MonoMac.AppKit;
using MonoMac.Foundation;
using System.ComponentModel;
namespace A {
	public class SyncTransferJob : TransferJob
	{
		protected SyncTransferTask syncTask;
		public SyncTransferJob (int id, YMP sourceDevice, YMP targetDevice, NYP owner) : base(id, sourceDevice, targetDevice, owner)
		{
		}
		protected bool RunSync (CXP source, CXP target, string backupName, string targetName, XNP backupOptions, XNP extractOptions, bool backupFirst, bool isAsync)
		{
			this.syncTask.IsAsync = isAsync;
			return this.syncTask.Transfer(this.owner, this.sourceDevice, this.targetDevice, source, target, backupName, targetName, backupOptions, extractOptions, backupFirst, isAsync);
		}
		/// <summary>
		/// Declared with new, so it replaces the base handler only when called through a
		/// SyncTransferJob reference, not through a TransferJob one.
		/// </summary>
		protected new void OnTaskProgress (object sender, ProgressChangedEventArgs e)
		{
			this.syncTask.OnBackupProgress(sender, e);
		}
	}
}
