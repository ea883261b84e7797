namespace A
{
	using Ak.MobiTrans;
	using MobileTrans.UI;

	/// <summary>
	/// Callback contract in which every member receives the BackupFilesWindow source as its first
	/// argument.
	/// </summary>
	public 	interface 	NGI 
	{ 
		/// <summary>
		/// Takes only the source, with no further data.
		/// </summary>
		void  OnItemStarted(BackupFilesWindow I);

		/// <summary>Ing the mediaserver restore progress.</summary>
		/// <param name="progress">Not sure, seems to be progress of the restore.</param>
		/// <param name="total">Not sure, could be the total estimation of files for the restore.</param>
		void  OnItemProgress(BackupFilesWindow I, int Z, long AB);

		/// <summary>Ing the mediaserver restore done.</summary>
		void  OnItemFinished(BackupFilesWindow I);

		/// <summary>Ing the mediaserver change account done.</summary>
		void  OnPaused(BackupFilesWindow I);

		/// <summary>Ed the mediaserver change account error.</summary>
		/// <param name="accountType">Type of the account.</param>
		/// <param name="error">The error.</param>
		void  OnFailed(BackupFilesWindow I, TGI Z);

		/// <summary>Ing the mediaserver session connection start.</summary>
		void  OnFinished(BackupFilesWindow I);

		/// <summary>Ing the mediaserver session connection fail.</summary>
		/// <param name="what">What.</param>
		void  OnItemsLoaded(BackupFilesWindow I, MonoMac.Foundation.NSArray Z);

		/// <summary>Ing the mediaserver backup start.</summary>
		void  OnContentCleared(BackupFilesWindow I);

		/// <summary>Ing the mediaserver backup done.</summary>
		void  OnContentReloaded(BackupFilesWindow I);

		/// <summary>Eds the mediaserver slice restored.</summary>
		/// <param name="not_know">if set to <c>true</c> [not know].</param>
		void  OnContentReset(BackupFilesWindow I, bool Z);

		/// <summary>Eds the mediaserver restore all apps.</summary>
		/// <param name="not_know">if set to <c>true</c> [not know].</param>
		void  OnContentRefreshed(BackupFilesWindow I, bool Z);

		/// <summary>Eds the mediaserver after backup all apps.</summary>
		/// <param name="appType">Type of the application.</param>
		/// <param name="not_know">if set to <c>true</c> [not know].</param>
		void  OnMessage(BackupFilesWindow I, string Z, string AB);

		/// <summary>Eds the mediaserver restore apps.</summary>
		/// <param name="ignrCnt">The ignr count.</param>
		/// <param name="not_know">if set to <c>true</c> [not know].</param>
		/// <param name="name">The name.</param>
		void  OnResult(BackupFilesWindow I, int Z, bool AB, string BB);

		/// <summary>Eds the mediaserver connnect error.</summary>
		/// <param name="errInfo">The err information.</param>
		void  OnTransferStatus(BackupFilesWindow I, LogoinAuthResult Z);

		/// <summary>Eds the mediaserver connection changed.</summary>
		/// <param name="errInfo">The err information.</param>
		void  OnTransferStep(BackupFilesWindow I, DownloadBackupResult Z);

		/// <summary>Eds the mediaserver after prog if changed.</summary>
		/// <param name="f">The f.</param>
		/// <param name="t">The t.</param>
		void  OnTransferProgress(BackupFilesWindow I, long Z, long AB);

		/// <summary>Eds the mediaserver after get applications.</summary>
		/// <param name="app_type">The application_type.</param>
		/// <param name="objs">The objs.</param>
		void  OnTransferItems(BackupFilesWindow I, ParseBackupInfoResult Z, MonoMac.Foundation.NSArray AB);

		/// <summary>Eds the mediaserver Load app icon OK.</summary>
		void  OnTransferBusy(BackupFilesWindow I, bool Z);
	} 
}
