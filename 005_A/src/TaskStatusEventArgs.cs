/*
 * Read-only event data for TransferTask.StateChanged, carrying a task id, its new TYP state and
 * its async flag; the two-argument constructor sets the flag to false.
 */
using System;
namespace A {
	public class TaskStatusEventArgs : EventArgs
	{
		private int taskId;
		private TYP status;
		private bool isAsync;
		public TaskStatusEventArgs (int taskId, TYP status)
		{
			this.taskId = taskId;
			this.status = status;
			this.isAsync = false;
		}
		public TaskStatusEventArgs (int taskId, TYP status, bool isAsync)
		{
			this.taskId = taskId;
			this.status = status;
			this.isAsync = isAsync;
		}
		public int TaskId {
			get {
				return this.taskId;
			}
		}
		public TYP Status {
			get {
				return this.status;
			}
		}
		public bool IsAsync {
			get {
				return this.isAsync;
			}
		}
	}
}
