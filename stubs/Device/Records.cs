// Stand-in for the device library's data model: data sources (VGK) that load from and save to the
// phone folder, their records (FWH) and record lists, and the interfaces the program casts them to.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WMM.Device;

namespace A
{
	/// <summary>Load state of a data source; the other names are the ones the program uses for the loaded state.</summary>
	public enum ZGK { None = 0, Outdated = 1, Synced = 2, Synchronized = Synced, DRIVER_SYNCED = Synced, AB = Synced, I = Synced }

	/// <summary>How a data source saves: everything at once (SaveAll), item by item, or in batches.</summary>
	[Flags]
	public enum DHK { SaveAll = 1, SaveItem = 2, SaveInBatches = 4, BatchWrite = SaveAll, ItemWrite = SaveItem, Transaction = SaveInBatches, C = SaveItem }

	/// <summary>The same save flags under the names the app and music lists use.</summary>
	[Flags]
	public enum HGK { B = 1, C = 2, AB = 4 }

	/// <summary>State of a record: present (Phone), added (Email), modified, deleted (AB).</summary>
	public enum IWH { Phone = 2, MODIFIED = 4, AB = 8, Email = 16, HB = 32, ReadOnly = 64 }

	/// <summary>Mode of preparing a target: merge, or replace (AB, BB: the target is cleared first).</summary>
	public enum OBI
	{
		I = 0, Z = 1, AB = 2, BB = 3, Cleanup = 4,
		Merge = Z, Replace = AB, Source = Z, SourceAndTarget = AB, Items = Z, ItemsAndSizes = AB,
		DEVICE_PARTIAL_DRIVER = Z, DEVICE_FULL_DRIVER = AB,
	}

	/// <summary>Features of a media library: folders (SELECTION_1), apps (2), refuses unconvertible files (8), playlists (16), keeps files as they are (32).</summary>
	[Flags]
	public enum EXH { SELECTION_1 = 1, Apps = 2, Refuse = 8, Playlists = 16, Files = 32 }

	/// <summary>Saves one record.</summary>
	public interface GHK
	{
		AGK AB (SyncItemCompletedHandler completed, object state);
	}

	/// <summary>Copies the fields of another record of the same kind.</summary>
	public interface HHK
	{
		void ND (object source);
	}

	public interface CHK
	{
		DHK BB { get; }
	}

	/// <summary>Saves a list.</summary>
	public interface BHK : CHK
	{
		AGK AB (SyncCompletedHandler completed, object state);
	}

	/// <summary>Saves a list, reporting each record.</summary>
	public interface EHK
	{
		AGK AB (SyncCompletedHandler completed, SyncItemCompletedHandler itemCompleted, object state);
	}

	/// <summary>Prepares a target before a transfer (ZB) and before writing (YB).</summary>
	public interface NBI
	{
		AGK ZB (OBI mode, SyncCompletedHandler completed, object state);
		AGK YB (OBI mode, SyncCompletedHandler completed, object state);
	}

	/// <summary>A data source of a phone.</summary>
	public abstract class VGK
	{
		internal Store Owner;

		public virtual ZGK SyncState => Owner == null || Owner.Loaded ? ZGK.Synced : ZGK.None;

		public virtual DHK BB => DHK.SaveAll;

		/// <summary>Bit 1: the source is read through the device library (the program then counts it after loading).</summary>
		public int CB => 1;

		/// <summary>Loads the source from the phone folder, unless it is loaded.</summary>
		public AGK Z (SyncCompletedHandler completed, object state)
		{
			return BGK.Run (this, op => {
				if (!Owner.Device.Unlock (op))
					return IHK.Z;
				Owner.EnsureLoaded ();
				return IHK.I;
			}, completed, state);
		}
	}

	/// <summary>A record: its state, editing, saving and copying.</summary>
	public abstract class FWH : GHK, HHK
	{
		internal Store Owner;

		public IWH FAB { get; internal set; } = IWH.Phone;

		public void XZ ()
		{
		}

		public void YZ ()
		{
			if (FAB == IWH.Phone)
				FAB = IWH.MODIFIED;
		}

		public AGK AB (SyncItemCompletedHandler completed, object state)
		{
			return Owner.Save (this, null, completed, state, this);
		}

		public void ND (object source)
		{
			if (source != null && source.GetType () == GetType () && source != this)
				CopyFrom ((FWH)source);
		}

		protected virtual void CopyFrom (FWH source)
		{
		}
	}

	interface IRecords
	{
		IEnumerable<FWH> Pending { get; }
		void Accept ();
	}

	/// <summary>A list of records; added records stay pending until the owner saves, and RejectChanges drops them.</summary>
	public class Records<T> : VGK, ICollection, IList<T>, BHK, EHK, IRecords where T : FWH
	{
		internal readonly List<T> Items = new List<T> ();
		readonly List<T> pending = new List<T> ();

		internal Records (Store owner)
		{
			Owner = owner;
		}

		public int Count {
			get { Load (); lock (Items) return Items.Count; }
		}

		public T this [int index] {
			get { Load (); lock (Items) return Items [index]; }
		}

		void Load () => Owner?.EnsureLoaded ();

		public object SyncRoot => Items;

		public bool IsSynchronized => true;

		public void CopyTo (Array array, int index)
		{
			Load ();
			lock (Items)
				((ICollection)Items).CopyTo (array, index);
		}

		public IEnumerator<T> GetEnumerator ()
		{
			Load ();
			lock (Items)
				return Items.ToList ().GetEnumerator ();
		}

		IEnumerator IEnumerable.GetEnumerator () => GetEnumerator ();

		// Read as a list; the program adds and removes records only through the library's own calls.
		T IList<T>.this [int index] { get => this [index]; set => throw new NotSupportedException (); }
		bool ICollection<T>.IsReadOnly => true;
		int IList<T>.IndexOf (T item) { Load (); lock (Items) return Items.IndexOf (item); }
		bool ICollection<T>.Contains (T item) { Load (); lock (Items) return Items.Contains (item); }
		void ICollection<T>.CopyTo (T [] array, int index) => CopyTo (array, index);
		void IList<T>.Insert (int index, T item) => throw new NotSupportedException ();
		void IList<T>.RemoveAt (int index) => throw new NotSupportedException ();
		void ICollection<T>.Add (T item) => throw new NotSupportedException ();
		void ICollection<T>.Clear () => throw new NotSupportedException ();
		bool ICollection<T>.Remove (T item) => throw new NotSupportedException ();

		/// <summary>Adds a record read from the folder (loaded) or made by the program (pending).</summary>
		internal T Add (T item, bool loaded = false)
		{
			Load ();
			item.Owner = Owner;
			lock (Items) {
				Items.Add (item);
				if (!loaded) {
					item.FAB = IWH.Email;
					pending.Add (item);
				}
			}
			return item;
		}

		internal bool Remove (T item)
		{
			lock (Items) {
				pending.Remove (item);
				return Items.Remove (item);
			}
		}

		internal void Clear ()
		{
			lock (Items) {
				Items.Clear ();
				pending.Clear ();
			}
		}

		/// <summary>The records added since the last save.</summary>
		internal List<T> Pending {
			get { lock (Items) return pending.ToList (); }
		}

		IEnumerable<FWH> IRecords.Pending => Pending;

		void IRecords.Accept ()
		{
			lock (Items) {
				foreach (T item in pending)
					if (item.FAB == IWH.Email)
						item.FAB = IWH.Phone;
				pending.Clear ();
			}
		}

		public void RejectChanges ()
		{
			foreach (T item in Pending) {
				Remove (item);
				Owner.Dropped (item);
			}
		}

		public AGK AB (SyncCompletedHandler completed, object state)
		{
			return Owner.Save (this, completed, null, state, null);
		}

		public AGK AB (SyncCompletedHandler completed, SyncItemCompletedHandler itemCompleted, object state)
		{
			return Owner.Save (this, completed, itemCompleted, state, null);
		}
	}

	/// <summary>
	/// One kind of content of a phone folder: it reads its files on first use, writes them on save,
	/// and deletes them when a transfer replaces the target's content.
	/// </summary>
	public abstract class Store : VGK, NBI, EHK
	{
		internal readonly CBI Device;
		readonly object sync = new object ();
		bool loaded, loading;

		protected Store (CBI device)
		{
			Device = device;
			Owner = this;
		}

		internal string Folder => Device.Folder;

		internal bool Loaded => loaded;

		internal void EnsureLoaded ()
		{
			lock (sync) {
				if (loaded || loading || this != Device.SC && Device.Locked)
					return;
				loading = true;
				try {
					Read ();
				} finally {
					loading = false;
				}
				loaded = true;
			}
		}

		/// <summary>Forgets what was read.</summary>
		internal void Unload ()
		{
			lock (sync)
				loaded = false;
		}

		/// <summary>Reads the content of the folder into the lists.</summary>
		protected abstract void Read ();

		/// <summary>Writes the lists to the folder.</summary>
		protected abstract void Write ();

		/// <summary>Empties the lists and removes the files.</summary>
		protected abstract void Erase ();

		/// <summary>The lists whose pending records a save accepts.</summary>
		internal virtual IEnumerable<IRecords> Lists => new IRecords [0];

		/// <summary>A record dropped by RejectChanges; files made for it are removed.</summary>
		internal virtual void Dropped (FWH item)
		{
		}

		internal AGK Save (object sender, SyncCompletedHandler completed, SyncItemCompletedHandler itemCompleted, object state, FWH item)
		{
			var items = item != null ? new List<FWH> { item } : PendingRecords ();
			return BGK.Run (sender, op => {
				lock (sync) {
					EnsureLoaded ();
					Write ();
					foreach (IRecords list in Lists)
						list.Accept ();
					if (item != null && item.FAB != IWH.ReadOnly)
						item.FAB = IWH.Phone;
				}
				for (int i = 0; i < items.Count; i++) {
					if (itemCompleted != null && item == null)
						itemCompleted (sender, new SyncItemCompletedEventArgs { Result = IHK.I, UserState = state, Item = items [i] });
					op.Progress ((i + 1) * 100 / items.Count);
				}
				op.Progress (100);
				Device.FC.Changed ();
				return IHK.I;
			}, completed, state, item != null ? itemCompleted : null, item);
		}

		List<FWH> PendingRecords ()
		{
			return Lists.SelectMany (l => l.Pending).ToList ();
		}

		public AGK ZB (OBI mode, SyncCompletedHandler completed, object state)
		{
			return BGK.Run (this, op => {
				op.Step ("prepare", FGK.Started);
				EnsureLoaded ();
				op.Step ("prepare", FGK.Finished);
				return IHK.I;
			}, completed, state);
		}

		/// <summary>In a replacing mode the target's content is deleted before the transfer writes.</summary>
		public AGK YB (OBI mode, SyncCompletedHandler completed, object state)
		{
			return BGK.Run (this, op => {
				lock (sync) {
					EnsureLoaded ();
					if (mode == OBI.AB || mode == OBI.BB) {
						Erase ();
						Write ();
						Device.FC.Changed ();
					}
				}
				return IHK.I;
			}, completed, state);
		}

		public AGK AB (SyncCompletedHandler completed, SyncItemCompletedHandler itemCompleted, object state)
		{
			return Save (this, completed, itemCompleted, state, null);
		}
	}
}
