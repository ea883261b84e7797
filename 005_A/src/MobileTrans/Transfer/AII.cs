/*
 * Copies the contacts in hl.EC.KQ into hm.EC.KQ. A target contact that matches on names, phones
 * and emails is updated in place; otherwise a new one is created. The constructor builds one LII
 * item per source contact, up to a count. AB then runs a fixed sequence (a YB task, CopyLabels,
 * CopyAccounts, BuildAccountMap, SelectTargetAccount, TransferContacts) and checks hn.EB between
 * steps. TransferContacts creates target groups first, then saves each item either on its own or
 * through a batch committed every batchSize items and once more at the end, while MapLabel
 * translates labels and three per-instance caches remember which accounts and groups are in use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using MobileTrans;
using MobileTrans.UI;
using WMM.Device;

namespace A
{
	[DesignerCategory("Code")]
	public class AII : SII
	{
		/// <summary>
		/// Item being processed. OnItemProgressChanged passes it as the state of each progress
		/// event, and TransferContacts replaces it with YNI.I on every exit.
		/// </summary>
		private LII currentItem;

		/// <summary>
		/// Per account name, whether any source contact's MG matches it. AccountHasContacts fills
		/// it lazily and never clears it, so answers reflect the source list at first lookup.
		/// </summary>
		private Dictionary<string, bool> accountHasContactsCache;

		/// <summary>
		/// Per group id (TB), whether any source contact's EH contains it. Filled by IsGroupUsed.
		/// </summary>
		private Dictionary<int, bool> groupUsedCache;

		/// <summary>
		/// Per account name, whether a source group of that account is used by a contact. Filled by
		/// AccountHasUsedGroups.
		/// </summary>
		private Dictionary<string, bool> accountHasUsedGroupsCache;

		/// <summary>
		/// Source accounts keyed by BE. GetAccountKind reads it without a null check, so
		/// BuildAccountMap must run before any group or contact work.
		/// </summary>
		private Dictionary<string, CAI> sourceAccounts;

		/// <summary>
		/// Feature bits of the target, read at construction. Bit 8 and bit 0x10 decide how
		/// MergeNotes and MergeMemos combine text.
		/// </summary>
		private OZH targetFeatures;

		/// <summary>
		/// Account given to every new target contact and to every group made by EnsureTargetGroup.
		/// It stays null when SelectTargetAccount skips selection, and new contacts then keep the
		/// source MG and NG.
		/// </summary>
		private string targetAccountName;

		private string targetAccountType;

		/// <summary>
		/// True while items are queued in the FHK batch rather than saved one by one. Set from
		/// batch.TE() at start and after each commit; CopyGroupsByAccount and the completion
		/// handlers read it.
		/// </summary>
		private bool batchMode;

		/// <summary>
		/// Successful completions counted in batch mode; UpdateItemStatus compares it with
		/// Items.Count.
		/// </summary>
		private int completedCount;

		/// <summary>
		/// Picks OBI.I over OBI.Z in Z and AB, but only when hn.FB is false.
		/// </summary>
		private bool alternateMode;

		public AII(int id, CBI source, CBI target, GII owner, int count, bool alternateMode = false)
			: base(id, source, target, owner)
		{
			targetFeatures = target.EC.XF;
			batchMode = false;
			hp = TransferContent.kTransferContent_Contacts;
			this.I(count);
			this.alternateMode = alternateMode;
		}

		/// <summary>
		/// Creates at most min(count, number of source contacts) items and sets Weight to that
		/// number. Example: 120 source contacts and count 100 give Weight 100 and items indexed
		/// hf+1 to hf+100, each also given hf.
		/// </summary>
		protected virtual void I(int count)
		{
			int limit = count;
			int available = (((object)hl.EC == null) ? 0 : hl.EC.KQ.Count);
			int total = Math.Min(available, limit);
			base.Name = BJN.I(MKI.I(13507), MKI.I(13544));
			base.Weight = total;
			int index = hf + 1;
			int added = 0;
			using (IEnumerator<PZH> enumerator = hl.EC.KQ.GetEnumerator())
			{
				while (((IEnumerator)enumerator).MoveNext())
				{
					PZH contact = enumerator.Current;
					if (added >= total)
					{
						break;
					}
					// Item label: SG, else the WH of the first GH entry, else of the first FH
					// entry. A contact with none of these keeps its empty or null SG.
					string name = contact.SG;
					if (string.IsNullOrEmpty(name))
					{
						if (contact.GH.Count > 0)
						{
							name = contact.GH[0].WH;
						}
						else if (contact.FH.Count > 0)
						{
							name = contact.FH[0].WH;
						}
					}
					LII item = new LII(this, index, name, hf, contact);
					((SII)this).Items.Add(item);
					index++;
					added++;
				}
			}
		}

		/// <summary>
		/// Builds a ZB task from the provider KMI.I gives for hm.EC, relays its StepChanged events
		/// to OnTaskStep, and runs it with BE before calling base.Z. A null provider or task goes
		/// straight to base.Z.
		/// </summary>
		public override void Z()
		{
			base.HB = TII.Z;
			NBI provider = KMI.I(hm.EC);
			if (provider != null)
			{
				OBI mode;
				// hn.FB takes precedence over alternateMode. AB selects the mode the same way.
				if (hn.FB)
				{
					mode = OBI.AB;
				}
				else if (alternateMode)
				{
					mode = OBI.I;
				}
				else
				{
					mode = OBI.Z;
				}
				ho = provider.ZB(mode, null, NLI.I);
				if (ho != null)
				{
					((WMM.Device.IAsyncTaskEvents)ho).StepChanged += new WMM.Device.IAsyncTaskStepEventHandler(((SII)this).OnTaskStep);
					bool started = ho.BE();
					// ho holds a task only while it runs. MLI.I is put back afterwards, the
					// pattern every task in this class follows.
					ho = MLI.I;
				}
			}
			base.Z();
		}

		/// <summary>
		/// Returns false as soon as hn.EB is found set between steps, otherwise TransferContacts'
		/// result. Order matters: BuildAccountMap fills the map GetAccountKind reads, and
		/// SelectTargetAccount sets the account that group creation and CopyBasicFields use.
		/// </summary>
		public override bool AB()
		{
			base.HB = TII.Z;
			NBI provider = KMI.I(hm.EC);
			if (provider != null)
			{
				OBI mode;
				if (hn.FB)
				{
					mode = OBI.AB;
				}
				else if (alternateMode)
				{
					mode = OBI.I;
				}
				else
				{
					mode = OBI.Z;
				}
				ho = provider.YB(mode, null, NLI.I);
				if (ho != null)
				{
					bool prepared = ho.BE();
				}
				ho = MLI.I;
			}
			// HB moves from TII.Z to TII.AB only after the YB task has run.
			base.HB = TII.AB;
			if (hn.EB)
			{
				return false;
			}
			CopyLabels();
			if (hn.EB)
			{
				return false;
			}
			CopyAccounts();
			if (hn.EB)
			{
				return false;
			}
			BuildAccountMap();
			SelectTargetAccount();
			return TransferContacts();
		}

		/// <summary>
		/// Adds each entry of hl.EC.ZT to the target's ZT, passing its TB, AJ, BE, BJ and VI, lets
		/// ND fill the rest, and then saves through an AB task. Does nothing when AOI.I returns
		/// null for the target's ZT. FindTargetLabel later searches the labels added here.
		/// </summary>
		private void CopyLabels()
		{
			CHK labels = AOI.I(hm.EC.ZT);
			if (labels != null)
			{
				foreach (object item in (IEnumerable)hl.EC.ZT)
				{
					IZH label = BOI.I(item);
					HHK added = KNI.I(hm.EC.ZT.I(label.TB, label.AJ, label.BE, label.BJ, label.VI));
					// Entries that KNI.I cannot convert are skipped silently.
					if (added != null)
					{
						added.ND(label);
					}
				}
				AGK task = ((BHK)labels).AB(null, NLI.I);
				ho = task;
				if (task != null)
				{
					task.BE();
				}
				ho = MLI.I;
			}
		}

		/// <summary>
		/// Adds one new target YT entry per source account, fills it with ND and saves, in the same
		/// way as CopyLabels. Target accounts that already exist are not checked for.
		/// </summary>
		private void CopyAccounts()
		{
			CHK accounts = AOI.I(hm.EC.YT);
			if (accounts != null)
			{
				using (IEnumerator<CAI> enumerator = hl.EC.YT.GetEnumerator())
				{
					while (((IEnumerator)enumerator).MoveNext())
					{
						CAI account = enumerator.Current;
						HHK added = KNI.I(hm.EC.YT.I());
						if (added != null)
						{
							added.ND(account);
						}
					}
				}
				AGK task = ((BHK)accounts).AB(null, NLI.I);
				ho = task;
				if (task != null)
				{
					bool saved = task.BE();
				}
				ho = MLI.I;
			}
		}

		/// <summary>
		/// Source accounts are keyed by name; when names repeat, the first one is kept. An account
		/// with no name is not keyed.
		/// </summary>
		private void BuildAccountMap()
		{
			sourceAccounts = new Dictionary<string, CAI>();
			using (IEnumerator<CAI> enumerator = hl.EC.YT.GetEnumerator())
			{
				while (((IEnumerator)enumerator).MoveNext())
				{
					CAI account = enumerator.Current;
					// Only a null BE is rejected, so an empty string is stored as a key like any
					// other name.
					if (account.BE != null && !sourceAccounts.ContainsKey(account.BE))
					{
						sourceAccounts.Add(account.BE, account);
					}
				}
			}
		}

		/// <summary>
		/// Runs only when hm.FC.JD is not XVD.SN. Takes the first target account with WI set that
		/// yields a non-empty BE; otherwise the first account in the list. Example: A (WI false), B
		/// (WI true), C (WI true) selects B; with WI false everywhere, A is chosen. A value already
		/// in the field from an earlier call is kept.
		/// </summary>
		private void SelectTargetAccount()
		{
			if (hm.FC.JD != XVD.SN)
			{
				FZH target = hm.EC;
				using (IEnumerator<CAI> enumerator = target.YT.GetEnumerator())
				{
					while (((IEnumerator)enumerator).MoveNext())
					{
						CAI account = enumerator.Current;
						if (string.IsNullOrEmpty(targetAccountName) && account.WI)
						{
							targetAccountName = account.BE;
							targetAccountType = account.UI;
						}
					}
				}
				if (string.IsNullOrEmpty(targetAccountName))
				{
					if (hm.EC.YT.Count > 0)
					{
						CAI first = target.YT[0];
						targetAccountName = first.BE;
						targetAccountType = first.UI;
					}
				}
			}
		}

		/// <summary>
		/// Runs only when bit 1 is set in both sides' XF. When hm.FC.JD is XVD.SN, each source
		/// group whose name OD cannot find on the target is recreated with the same MG and NG, then
		/// the group list is saved. An hn.EB return inside the loop skips that save. Otherwise
		/// CopyGroupsByAccount does the work.
		/// </summary>
		private void CopyGroups()
		{
			FZH source = hl.EC;
			FZH target = hm.EC;
			MZH targetGroups = target.EH;
			MZH sourceGroups = source.EH;
			if (((int)source.XF & 1) == 1 && ((int)target.XF & 1) == 1)
			{
				if (hm.FC.JD == XVD.SN)
				{
					using (IEnumerator<BAI> enumerator = sourceGroups.GetEnumerator())
					{
						while (((IEnumerator)enumerator).MoveNext())
						{
							BAI group = enumerator.Current;
							if (hn.EB)
							{
								return;
							}
							// Existence is checked by name across the whole target list, whatever
							// account the match belongs to.
							bool exists = targetGroups.OD(group.BE) != ZNI.I;
							if (!exists)
							{
								BAI created = target.EH.I(group.BE);
								((GZH)created).MG = ((GZH)group).MG;
								((GZH)created).NG = ((GZH)group).NG;
							}
						}
					}
					BJI.I(MKI.I(13561));
					ho = ((BHK)target.EH).AB(null, NLI.I);
					if (ho != null)
					{
						ho.BE();
						ho = MLI.I;
					}
				}
				else
				{
					CopyGroupsByAccount();
				}
			}
		}

		/// <summary>
		/// Joins name and suffix with the MKI.I(3616) separator unless name already ends with
		/// separator plus suffix (current culture, case-insensitive), so applying it twice adds the
		/// suffix once. An empty name returns the suffix itself; an empty suffix returns name
		/// unchanged. Example: N with S gives N+sep+S, and passing that back returns it as is.
		/// </summary>
		private string AppendSuffix(string name, string account, string suffix)
		{
			if (string.IsNullOrEmpty(name))
			{
				return suffix;
			}
			if (!string.IsNullOrEmpty(suffix) && !name.EndsWith(ZKI.I(MKI.I(3616), suffix), StringComparison.CurrentCultureIgnoreCase))
			{
				return ILI.I(name, MKI.I(3616), suffix);
			}
			return name;
		}

		/// <summary>
		/// VI of the source account with this name. Null, empty or unknown names give DAI.Z.
		/// Callers treat DAI.I as the kind whose group names get no suffix.
		/// </summary>
		private DAI GetAccountKind(string account)
		{
			if (string.IsNullOrEmpty(account))
			{
				return DAI.Z;
			}
			CAI found;
			if (sourceAccounts.TryGetValue(account, out found))
			{
				return found.VI;
			}
			return DAI.Z;
		}

		/// <summary>
		/// First target group whose BE matches name and whose MG matches account, both by FJI.I.
		/// Returns null when none matches, and always null for a null or empty account.
		/// </summary>
		private BAI FindTargetGroup(string account, string name)
		{
			using (IEnumerator<BAI> enumerator = hm.EC.EH.GetEnumerator())
			{
				while (((IEnumerator)enumerator).MoveNext())
				{
					BAI group = enumerator.Current;
					if (FJI.I(name, group.BE))
					{
						if (!string.IsNullOrEmpty(account) && FJI.I(((GZH)group).MG, account))
						{
							return group;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Under the selected target account, creates one group per source group used by a contact,
		/// adding the group's NG as suffix unless its account kind is DAI.I. The per-account groups
		/// come from CopyAccountGroups. AssignGroups and IsSameGroup later look up exactly these
		/// names.
		/// </summary>
		private void CopyGroupsByAccount()
		{
			CopyAccountGroups();
			using (IEnumerator<BAI> enumerator = hl.EC.EH.GetEnumerator())
			{
				while (((IEnumerator)enumerator).MoveNext())
				{
					BAI group = enumerator.Current;
					if (IsGroupUsed(((RBI)group).TB))
					{
						string name = group.BE;
						if (GetAccountKind(((GZH)group).MG) != DAI.I)
						{
							name = AppendSuffix(name, ((GZH)group).MG, ((GZH)group).NG);
						}
						EnsureTargetGroup(name);
					}
				}
			}
			ho = ((BHK)hm.EC.EH).AB(null, NLI.I);
			// BE runs only outside batch mode.
			if (!batchMode && ho != null)
			{
				bool saved = ho.BE();
			}
			ho = MLI.I;
		}

		/// <summary>
		/// Creates the group under targetAccountName and targetAccountType only if FindTargetGroup
		/// finds none with that name there, so the same name from several source accounts ends up
		/// as one target group.
		/// </summary>
		private void EnsureTargetGroup(string name)
		{
			bool exists = FindTargetGroup(targetAccountName, name) != ZNI.I;
			if (!exists)
			{
				BAI created = hm.EC.EH.I(name);
				((GZH)created).MG = targetAccountName;
				((GZH)created).NG = targetAccountType;
			}
		}

		/// <summary>
		/// Considers each source account that owns contacts. If some of its groups are used, a
		/// group named MKI.I(13650) plus the account's UI is made, but only when the account also
		/// has contacts without groups. If none are used, a group named after UI is made. Accounts
		/// of kind DAI.I get neither. AssignGroups places group-less contacts into these names.
		/// </summary>
		private void CopyAccountGroups()
		{
			using (IEnumerator<CAI> enumerator = hl.EC.YT.GetEnumerator())
			{
				while (((IEnumerator)enumerator).MoveNext())
				{
					CAI account = enumerator.Current;
					if (AccountHasContacts(account.BE))
					{
						if (AccountHasUsedGroups(account.BE))
						{
							if (HasUngroupedContacts(account) && account.VI != DAI.I)
							{
								string name = MKI.I(13650);
								name = AppendSuffix(name, account.BE, account.UI);
								EnsureTargetGroup(name);
							}
						}
						else if (account.VI != DAI.I)
						{
							EnsureTargetGroup(account.UI);
						}
					}
				}
			}
		}

		/// <summary>
		/// True as soon as one source contact whose MG matches account.BE has an empty EH.
		/// </summary>
		private bool HasUngroupedContacts(CAI account)
		{
			using (IEnumerator<PZH> enumerator = hl.EC.KQ.GetEnumerator())
			{
				while (((IEnumerator)enumerator).MoveNext())
				{
					PZH contact = enumerator.Current;
					if (FJI.I(((GZH)contact).MG, account.BE))
					{
						if (contact.EH.Count == 0)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// True when any source group's MG matches the account's BE.
		/// </summary>
		private bool HasGroups(CAI account)
		{
			using (IEnumerator<BAI> enumerator = hl.EC.EH.GetEnumerator())
			{
				while (((IEnumerator)enumerator).MoveNext())
				{
					BAI group = enumerator.Current;
					if (FJI.I(((GZH)group).MG, account.BE))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Caches whether a source group owned by account passes IsGroupUsed. Null returns false
		/// without caching; an empty name is cached as false because the loop condition rejects it.
		/// </summary>
		private bool AccountHasUsedGroups(string account)
		{
			if (account == null)
			{
				return false;
			}
			if (accountHasUsedGroupsCache == null)
			{
				accountHasUsedGroupsCache = new Dictionary<string, bool>();
			}
			if (accountHasUsedGroupsCache.ContainsKey(account))
			{
				return accountHasUsedGroupsCache[account];
			}
			using (IEnumerator<BAI> enumerator = hl.EC.EH.GetEnumerator())
			{
				while (((IEnumerator)enumerator).MoveNext())
				{
					BAI group = enumerator.Current;
					if (!string.IsNullOrEmpty(account) && FJI.I(((GZH)group).MG, account) && IsGroupUsed(((RBI)group).TB))
					{
						accountHasUsedGroupsCache.Add(account, true);
						return true;
					}
				}
			}
			accountHasUsedGroupsCache.Add(account, false);
			return false;
		}

		/// <summary>
		/// Cached check that some source contact's MG matches account by FJI.I. An empty name is
		/// always cached as false.
		/// </summary>
		private bool AccountHasContacts(string account)
		{
			if (accountHasContactsCache == null)
			{
				accountHasContactsCache = new Dictionary<string, bool>();
			}
			// A null account cannot be a dictionary key; it has no contacts.
			if (account == null)
			{
				return false;
			}
			if (accountHasContactsCache.ContainsKey(account))
			{
				return accountHasContactsCache[account];
			}
			using (IEnumerator<PZH> enumerator = hl.EC.KQ.GetEnumerator())
			{
				while (((IEnumerator)enumerator).MoveNext())
				{
					PZH contact = enumerator.Current;
					if (!string.IsNullOrEmpty(account) && FJI.I(((GZH)contact).MG, account))
					{
						accountHasContactsCache.Add(account, true);
						return true;
					}
				}
			}
			accountHasContactsCache.Add(account, false);
			return false;
		}

		/// <summary>
		/// Scans the source contacts once per group id and caches the answer, so repeated calls
		/// from CopyGroupsByAccount and AccountHasUsedGroups cost only a dictionary lookup.
		/// </summary>
		private bool IsGroupUsed(int groupId)
		{
			if (groupUsedCache == null)
			{
				groupUsedCache = new Dictionary<int, bool>();
			}
			if (groupUsedCache.ContainsKey(groupId))
			{
				return groupUsedCache[groupId];
			}
			using (IEnumerator<PZH> enumerator = hl.EC.KQ.GetEnumerator())
			{
				while (((IEnumerator)enumerator).MoveNext())
				{
					PZH contact = enumerator.Current;
					if (contact.EH.Contains(groupId))
					{
						groupUsedCache.Add(groupId, true);
						return true;
					}
				}
			}
			groupUsedCache.Add(groupId, false);
			return false;
		}

		/// <summary>
		/// Strips the MKI.I(13669) pattern from SG, RG, QG and OG on both sides, with null read as
		/// empty. Accepts on the first of seven ZLI.I tests: equal SG; equal RG, QG and OG; RG and
		/// OG swapped; or the three parts joined by ILI.I in either order on each side. The joined
		/// forms let parts split differently still match when the joined results agree.
		/// </summary>
		private bool NamesMatch(PZH source, PZH target)
		{
			bool matched = false;
			string sourceDisplay = Regex.Replace((!string.IsNullOrEmpty(source.SG)) ? source.SG : string.Empty, MKI.I(13669), string.Empty);
			string targetDisplay = Regex.Replace((!string.IsNullOrEmpty(target.SG)) ? target.SG : string.Empty, MKI.I(13669), string.Empty);
			string sourceFamily = Regex.Replace((!string.IsNullOrEmpty(source.RG)) ? source.RG : string.Empty, MKI.I(13669), string.Empty);
			string targetFamily = Regex.Replace((!string.IsNullOrEmpty(target.RG)) ? target.RG : string.Empty, MKI.I(13669), string.Empty);
			string sourceMiddle = Regex.Replace((!string.IsNullOrEmpty(source.QG)) ? source.QG : string.Empty, MKI.I(13669), string.Empty);
			string targetMiddle = Regex.Replace((!string.IsNullOrEmpty(target.QG)) ? target.QG : string.Empty, MKI.I(13669), string.Empty);
			string sourceGiven = Regex.Replace((!string.IsNullOrEmpty(source.OG)) ? source.OG : string.Empty, MKI.I(13669), string.Empty);
			string targetGiven = Regex.Replace((!string.IsNullOrEmpty(target.OG)) ? target.OG : string.Empty, MKI.I(13669), string.Empty);
			if (ZLI.I(sourceDisplay, targetDisplay))
			{
				matched = true;
			}
			else if (ZLI.I(sourceFamily, targetFamily) && ZLI.I(sourceMiddle, targetMiddle) && ZLI.I(sourceGiven, targetGiven))
			{
				matched = true;
			}
			else if (ZLI.I(sourceFamily, targetGiven) && ZLI.I(sourceMiddle, targetMiddle) && ZLI.I(sourceGiven, targetFamily))
			{
				matched = true;
			}
			else if (ZLI.I(ILI.I(sourceGiven, sourceMiddle, sourceFamily), ILI.I(targetGiven, targetMiddle, targetFamily)))
			{
				matched = true;
			}
			else if (ZLI.I(ILI.I(sourceGiven, sourceMiddle, sourceFamily), ILI.I(targetFamily, targetMiddle, targetGiven)))
			{
				matched = true;
			}
			else if (ZLI.I(ILI.I(sourceFamily, sourceMiddle, sourceGiven), ILI.I(targetFamily, targetMiddle, targetGiven)))
			{
				matched = true;
			}
			else if (ZLI.I(ILI.I(sourceFamily, sourceMiddle, sourceGiven), ILI.I(targetGiven, targetMiddle, targetFamily)))
			{
				matched = true;
			}
			return matched;
		}

		/// <summary>
		/// True when neither contact has GH entries, or when any pair of numbers agrees by FJI.I
		/// after removing the MKI.I(13674) pattern. A contact with numbers never matches one
		/// without.
		/// </summary>
		private bool PhonesMatch(PZH source, PZH target)
		{
			if (source.GH.Count == 0 && target.GH.Count == 0)
			{
				return true;
			}
			using (IEnumerator<IAI> enumerator = source.GH.GetEnumerator())
			{
				while (((IEnumerator)enumerator).MoveNext())
				{
					IAI phone = enumerator.Current;
					string sourceNumber = ((!string.IsNullOrEmpty(phone.WH)) ? Regex.Replace(phone.WH, MKI.I(13674), string.Empty) : string.Empty);
					using (IEnumerator<IAI> enumerator2 = target.GH.GetEnumerator())
					{
						while (((IEnumerator)enumerator2).MoveNext())
						{
							IAI other = enumerator2.Current;
							string targetNumber = ((!string.IsNullOrEmpty(other.WH)) ? Regex.Replace(other.WH, MKI.I(13674), string.Empty) : string.Empty);
							if (FJI.I(sourceNumber, targetNumber))
							{
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Same rule as PhonesMatch, applied to FH values compared as stored, with no pattern
		/// removal.
		/// </summary>
		private bool EmailsMatch(PZH source, PZH target)
		{
			if (source.FH.Count == 0 && target.FH.Count == 0)
			{
				return true;
			}
			using (IEnumerator<IAI> enumerator = source.FH.GetEnumerator())
			{
				while (((IEnumerator)enumerator).MoveNext())
				{
					IAI email = enumerator.Current;
					using (IEnumerator<IAI> enumerator2 = target.FH.GetEnumerator())
					{
						while (((IEnumerator)enumerator2).MoveNext())
						{
							IAI other = enumerator2.Current;
							if (FJI.I(email.WH, other.WH))
							{
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Linear scan of the target list that returns the first candidate passing NamesMatch,
		/// PhonesMatch and EmailsMatch. Phones and emails are compared only after names agree.
		/// </summary>
		private bool TryFindDuplicate(PZH contact, LZH contacts, out PZH duplicate)
		{
			using (IEnumerator<PZH> enumerator = contacts.GetEnumerator())
			{
				while (((IEnumerator)enumerator).MoveNext())
				{
					PZH candidate = enumerator.Current;
					bool namesMatch = NamesMatch(contact, candidate);
					if (namesMatch)
					{
						bool phonesMatch = PhonesMatch(contact, candidate);
						bool emailsMatch = EmailsMatch(contact, candidate);
						if (namesMatch && phonesMatch && emailsMatch)
						{
							duplicate = candidate;
							return true;
						}
					}
				}
			}
			duplicate = null;
			return false;
		}

		/// <summary>
		/// Returns true when the item loop finishes. Bit 4 of the target list's BB plus a batch
		/// object from QNI.I other than PNI.I enable batching, and batch.XE then replaces the
		/// default size of 50. Bit 2 allows a save per contact; bit 1 allows a save of the whole
		/// list at the end when not batching.
		/// </summary>
		private bool TransferContacts()
		{
			base.HB = TII.BB;
			LZH sourceContacts = hl.EC.KQ;
			LZH targetContacts = hm.EC.KQ;
			MZH targetGroups = hm.EC.EH;
			DHK capabilities = ((CHK)targetContacts).BB;
			bool canBatch = ((uint)capabilities & 4u) == 4;
			FHK batch = QNI.I(hm.EC);
			canBatch = canBatch && batch != PNI.I;
			int batchSize = 50;
			int pending = 0;
			if (canBatch)
			{
				batchSize = batch.XE;
				batchMode = batch.TE();
			}
			try
			{
				CopyGroups();
				if (hn.EB)
				{
					return false;
				}
				using (IEnumerator<LII> enumerator = ((SII)this).Items.GetEnumerator())
				{
					while (((IEnumerator)enumerator).MoveNext())
					{
						LII item = enumerator.Current;
						// Stops with HB set to TII.EB if hn.EB is set or FC.CD is false on either
						// hm or hl. The finally block still runs afterwards.
						if (hn.EB || !hm.FC.CD || !hl.FC.CD)
						{
							base.HB = TII.EB;
							return false;
						}
						PZH contact = WNI.I(item.Tag);
						currentItem = item;
						// IsAsync tells the item whether its final status arrives later through
						// UpdateItemStatus.
						currentItem.IsAsync = batchMode;
						currentItem.Z = MII.AB;
						PZH target = XNI.I;
						try
						{
							// A duplicate is updated in place between XZ and YZ. Otherwise a new
							// contact is built from OG, QG and RG with every list copied.
							// AssignGroups runs on both paths, so existing contacts also gain
							// missing memberships.
							if (TryFindDuplicate(contact, targetContacts, out target))
							{
								((FWH)target).XZ();
								AssignGroups(contact, target);
								MergeContact(target, contact);
								((FWH)target).YZ();
							}
							else
							{
								target = targetContacts.I(contact.OG, contact.QG, contact.RG);
								AssignGroups(contact, target);
								CopyBasicFields(contact, target);
								AddPhones(contact.GH, target);
								AddAddresses(contact.IH, target);
								AddOrganizations(contact.JH, target);
								AddIms(contact.HH, target);
								AddEmails(contact.FH, target);
								AddUrls(contact.KH, target);
								AddDates(contact.NH, target);
								AddNotes(contact.LH, target);
								AddMemos(contact.MH, target);
								AddOthers(contact.OH, target);
							}
							BJI.I(MKI.I(13683));
							// succeeded starts true. With bit 2 clear, or FAB equal to IWH.HB, the
							// contact counts as done without a per-item save.
							bool succeeded = true;
							if (((uint)capabilities & 2u) == 2 && ((FWH)target).FAB != IWH.HB)
							{
								// item is passed as user state, and UpdateItemStatus reads it
								// back. In batch mode the task is not run here and the item's
								// status is left to that callback.
								ho = ((GHK)target).AB(new WMM.Device.SyncItemCompletedHandler(OnItemSyncCompleted), item);
								if (!batchMode && ho != null)
								{
									((BGK)ho).EE += new ProgressChangedEventHandler(OnItemProgressChanged);
									succeeded = ho.BE();
									ho = MLI.I;
								}
							}
							if (!batchMode && succeeded)
							{
								base.AddCompleted(1, true);
							}
							if (succeeded)
							{
								if (!batchMode)
								{
									currentItem.Z = MII.FB;
								}
							}
							else
							{
								currentItem.Z = MII.DB;
							}
							// Example with batchSize 50: items 1-50 are queued and the 50th
							// triggers an AQK.I commit. pending drops to 0 and batchMode is
							// re-read from TE; a false answer switches the remaining items to
							// per-item saves.
							if (batchMode)
							{
								pending++;
							}
							if (batchMode && pending >= batchSize)
							{
								ho = AQK.I(batch, null, NLI.I);
								bool committed = ho.BE();
								ho = MLI.I;
								pending = 0;
								batchMode = batch.TE();
							}
						}
						catch (Exception)
						{
							currentItem.Z = MII.DB;
						}
					}
				}
				// The whole-list save needs bit 1 of BB and no batching. OnSyncCompleted receives
				// its result.
				if (!batchMode && ((int)((CHK)targetContacts).BB & 1) == 1)
				{
					ho = ((EHK)targetContacts).AB(new WMM.Device.SyncCompletedHandler(((SII)this).OnSyncCompleted), null, NLI.I);
					if (ho != null)
					{
						bool saved = ho.BE();
					}
					ho = MLI.I;
				}
				base.HB = TII.DB;
				return true;
			}
			finally
			{
				// Runs on every exit, early returns included. In batch mode, items queued since
				// the last commit are committed, or UE is called instead when hn.EB is set. HB is
				// set to TII.CB here after the TII.DB above, so a batched run returns to TII.DB
				// only through OnCommitCompleted or UpdateItemStatus.
				currentItem = YNI.I;
				if (batchMode)
				{
					if (hn.EB)
					{
						batch.UE();
					}
					else
					{
						base.HB = TII.CB;
						ho = AQK.I(batch, new WMM.Device.SyncCompletedHandler(OnCommitCompleted), NLI.I);
						bool committed = ho.BE();
						ho = MLI.I;
					}
				}
			}
		}

		private void OnCommitCompleted(object sender, WMM.Device.SyncCompletedEventArgs e)
		{
			// Only result IHK.I moves HB to TII.DB; any other result leaves TII.CB.
			if (e.Result == IHK.I)
			{
				base.HB = TII.DB;
			}
		}

		private void OnItemProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			// Re-raises progress through base.GB with currentItem as state, so listeners know
			// which item the percentage refers to.
			base.GB(this, new ProgressChangedEventArgs(e.ProgressPercentage, currentItem));
		}

		private void OnItemSyncCompleted(object sender, WMM.Device.SyncCompletedEventArgs e)
		{
			// Routes the result through DispatchToMain to UpdateItemStatus.
			DispatchToMain(new WMM.Device.SyncCompletedHandler(UpdateItemStatus), sender, e);
		}

		private void UpdateItemStatus(object sender, WMM.Device.SyncCompletedEventArgs e)
		{
			// Maps IHK.I to MII.FB, IHK.Z to MII.EB and anything else to MII.DB for the LII in
			// UserState. In batch mode each IHK.I also adds one completion, and HB becomes TII.DB
			// once completedCount reaches Items.Count. Other results never count toward that
			// total.
			LII item = VNI.I(((WMM.Device.BaseAsyncTaskCompletedEventArgs)e).UserState);
			if (item != null)
			{
				switch (e.Result)
				{
				case IHK.I:
					item.Z = MII.FB;
					break;
				case IHK.Z:
					item.Z = MII.EB;
					break;
				default:
					item.Z = MII.DB;
					break;
				}
			}
			if (batchMode && e.Result == IHK.I)
			{
				base.AddCompleted(1, true);
				int num = completedCount + 1;
				completedCount = num;
				if (num == ((SII)this).Items.Count)
				{
					base.HB = TII.DB;
				}
			}
		}

		/// <summary>
		/// Merges each list from source into target, and the scalar fields last.
		/// </summary>
		private void MergeContact(PZH target, PZH source)
		{
			MergePhones(source, target);
			MergeEmails(source, target);
			MergeIms(source, target);
			MergeDates(source, target);
			MergeAddresses(source, target);
			MergeOrganizations(source, target);
			MergeUrls(source, target);
			MergeOthers(source, target);
			MergeMemos(source, target);
			MergePhoto(source, target);
			MergeNotes(source, target);
			MergeBasicFields(source, target);
		}

		/// <summary>
		/// XG, SB and DH are overwritten even when empty. BH, AH, CH, QG, WG, ZG and YG are
		/// replaced only by non-empty source values, so blanks never erase target data. SG, OG and
		/// RG are left alone.
		/// </summary>
		private void MergeBasicFields(PZH source, PZH target)
		{
			target.XG = source.XG;
			target.SB = source.SB;
			if (!string.IsNullOrEmpty(source.BH))
			{
				target.BH = source.BH;
			}
			target.DH = source.DH;
			if (!string.IsNullOrEmpty(source.AH))
			{
				target.AH = source.AH;
			}
			if (!string.IsNullOrEmpty(source.CH))
			{
				target.CH = source.CH;
			}
			if (!string.IsNullOrEmpty(source.QG))
			{
				target.QG = source.QG;
			}
			if (!string.IsNullOrEmpty(source.WG))
			{
				target.WG = source.WG;
			}
			if (!string.IsNullOrEmpty(source.ZG))
			{
				target.ZG = source.ZG;
			}
			if (!string.IsNullOrEmpty(source.YG))
			{
				target.YG = source.YG;
			}
		}

		/// <summary>
		/// Equality with each item's WH, ignoring case under the current culture.
		/// </summary>
		private bool ContainsText(XZH items, string text)
		{
			using (IEnumerator<KAI> enumerator = items.GetEnumerator())
			{
				while (((IEnumerator)enumerator).MoveNext())
				{
					KAI item = enumerator.Current;
					if (string.Equals(item.WH, text, StringComparison.CurrentCultureIgnoreCase))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Looks only at the first item. It is returned in first, and the result tells whether its
		/// WH ends with text, using EndsWith without a comparison argument, so current-culture and
		/// case-sensitive. An empty list gives null and false; an empty WH gives false with first
		/// still set.
		/// </summary>
		private bool FirstEndsWith(XZH items, string text, out KAI first)
		{
			first = null;
			using (IEnumerator<KAI> enumerator = items.GetEnumerator())
			{
				while (((IEnumerator)enumerator).MoveNext())
				{
					KAI item = enumerator.Current;
					string value = item.WH;
					first = item;
					bool flag;
					if (!string.IsNullOrEmpty(value))
					{
						flag = value.EndsWith(text);
					}
					else
					{
						flag = false;
					}
					return flag;
				}
			}
			return false;
		}

		/// <summary>
		/// Skips entries whose FAB is IWH.AB and entries with empty text. With bit 8 of
		/// targetFeatures, each text not already present is added as its own note. Otherwise all
		/// text goes into the first target note: merging B into A gives A, newline, B; merging B
		/// again changes nothing since A ends with B; with no notes, one is created.
		/// </summary>
		private void MergeNotes(PZH source, PZH target)
		{
			using (IEnumerator<KAI> enumerator = source.LH.GetEnumerator())
			{
				while (((IEnumerator)enumerator).MoveNext())
				{
					KAI note = enumerator.Current;
					if (((FWH)note).FAB != IWH.AB)
					{
						if (!string.IsNullOrEmpty(note.WH))
						{
							if (((int)targetFeatures & 8) == 8)
							{
								if (!ContainsText(target.LH, note.WH))
								{
									KAI added = target.LH.I(note.WH);
								}
							}
							else
							{
								KAI existing;
								if (!FirstEndsWith(target.LH, note.WH, out existing))
								{
									if (existing != null)
									{
										((FWH)existing).XZ();
										KAI merged = existing;
										merged.WH = ILI.I(merged.WH, Environment.NewLine, note.WH);
										((FWH)existing).YZ();
									}
									else
									{
										KAI added = target.LH.I(note.WH);
									}
								}
							}
						}
					}
				}
			}
		}

		private void MergePhoto(PZH source, PZH target)
		{
			// UG is copied when non-empty. VG is copied only when the source's YKI.I value is
			// above zero and the target has none or a zero value, so an existing target VG is
			// never replaced.
			if (!string.IsNullOrEmpty(source.UG))
			{
				target.UG = source.UG;
			}
			if (source.VG != null && (int)YKI.I(source.VG) > 0 && (target.VG == null || (int)YKI.I(target.VG) == 0))
			{
				target.VG = source.VG;
			}
		}

		/// <summary>
		/// Handles each source GH entry not marked IWH.AB that has a value. A target entry with the
		/// same number, after removing the MKI.I(13674) pattern, only has its label updated to the
		/// mapped one. With no such entry, the original unstripped value is added under the mapped
		/// label.
		/// </summary>
		private void MergePhones(PZH source, PZH target)
		{
			using (IEnumerator<IAI> enumerator = source.GH.GetEnumerator())
			{
				while (((IEnumerator)enumerator).MoveNext())
				{
					IAI phone = enumerator.Current;
					if (((FWH)phone).FAB != IWH.AB)
					{
						bool found = false;
						string label = MapLabel(hl, ((FAI)phone).BE, hm, KZH.SN);
						if (!string.IsNullOrEmpty(phone.WH))
						{
							string number = Regex.Replace(phone.WH, MKI.I(13674), string.Empty);
							using (IEnumerator<IAI> enumerator2 = target.GH.GetEnumerator())
							{
								while (((IEnumerator)enumerator2).MoveNext())
								{
									IAI existing = enumerator2.Current;
									string existingNumber = ((!string.IsNullOrEmpty(existing.WH)) ? Regex.Replace(existing.WH, MKI.I(13674), string.Empty) : string.Empty);
									if (FJI.I(number, existingNumber))
									{
										found = true;
										if (!FJI.I(label, ((FAI)existing).BE))
										{
											((FWH)existing).XZ();
											((FAI)existing).BE = label;
											((FWH)existing).YZ();
										}
										break;
									}
								}
							}
							if (!found)
							{
								IAI added = target.GH.I(label, phone.WH);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Same procedure as MergePhones, applied to OH entries with KZH.FB labels and the same
		/// pattern removal.
		/// </summary>
		private void MergeOthers(PZH source, PZH target)
		{
			using (IEnumerator<IAI> enumerator = source.OH.GetEnumerator())
			{
				while (((IEnumerator)enumerator).MoveNext())
				{
					IAI other = enumerator.Current;
					if (((FWH)other).FAB != IWH.AB)
					{
						bool found = false;
						string label = MapLabel(hl, ((FAI)other).BE, hm, KZH.FB);
						if (!string.IsNullOrEmpty(other.WH))
						{
							string value = Regex.Replace(other.WH, MKI.I(13674), string.Empty);
							using (IEnumerator<IAI> enumerator2 = target.OH.GetEnumerator())
							{
								while (((IEnumerator)enumerator2).MoveNext())
								{
									IAI existing = enumerator2.Current;
									string existingValue = ((!string.IsNullOrEmpty(existing.WH)) ? Regex.Replace(existing.WH, MKI.I(13674), string.Empty) : string.Empty);
									if (FJI.I(value, existingValue))
									{
										found = true;
										if (!FJI.I(label, ((FAI)existing).BE))
										{
											((FWH)existing).XZ();
											((FAI)existing).BE = label;
											((FWH)existing).YZ();
										}
										break;
									}
								}
							}
							if (!found)
							{
								IAI added = target.OH.I(label, other.WH);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Like MergePhones for FH entries, but values are compared by FJI.I as stored, with no
		/// pattern removal.
		/// </summary>
		private void MergeEmails(PZH source, PZH target)
		{
			using (IEnumerator<IAI> enumerator = source.FH.GetEnumerator())
			{
				while (((IEnumerator)enumerator).MoveNext())
				{
					IAI email = enumerator.Current;
					if (((FWH)email).FAB != IWH.AB)
					{
						bool found = false;
						string label = MapLabel(hl, ((FAI)email).BE, hm, KZH.I);
						if (!string.IsNullOrEmpty(email.WH))
						{
							using (IEnumerator<IAI> enumerator2 = target.FH.GetEnumerator())
							{
								while (((IEnumerator)enumerator2).MoveNext())
								{
									IAI existing = enumerator2.Current;
									if (FJI.I(email.WH, existing.WH))
									{
										found = true;
										if (!FJI.I(label, ((FAI)existing).BE))
										{
											((FWH)existing).XZ();
											((FAI)existing).BE = label;
											((FWH)existing).YZ();
										}
										break;
									}
								}
							}
							if (!found)
							{
								IAI added = target.FH.I(label, email.WH);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Like MergeEmails for HH entries with KZH.HB labels. Only WH and the label are used.
		/// </summary>
		private void MergeIms(PZH source, PZH target)
		{
			using (IEnumerator<JAI> enumerator = source.HH.GetEnumerator())
			{
				while (((IEnumerator)enumerator).MoveNext())
				{
					IAI im = enumerator.Current;
					if (((FWH)im).FAB != IWH.AB)
					{
						bool found = false;
						string label = MapLabel(hl, ((FAI)im).BE, hm, KZH.HB);
						if (!string.IsNullOrEmpty(im.WH))
						{
							using (IEnumerator<JAI> enumerator2 = target.HH.GetEnumerator())
							{
								while (((IEnumerator)enumerator2).MoveNext())
								{
									IAI existing = enumerator2.Current;
									if (FJI.I(im.WH, existing.WH))
									{
										found = true;
										if (!FJI.I(label, ((FAI)existing).BE))
										{
											((FWH)existing).XZ();
											((FAI)existing).BE = label;
											((FWH)existing).YZ();
										}
										break;
									}
								}
							}
							if (!found)
							{
								JAI added = target.HH.I(label, im.WH);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// A target date matches when HMI.I finds its Date part equal to the source's and either
		/// its label equals the mapped one or the custom names are equal ignoring case. When
		/// neither label resolves through TryGetLabel, both custom names are empty, so any entry on
		/// the same day matches. Dates have no empty-value check.
		/// </summary>
		private void MergeDates(PZH source, PZH target)
		{
			using (IEnumerator<GAI> enumerator = source.NH.GetEnumerator())
			{
				while (((IEnumerator)enumerator).MoveNext())
				{
					GAI date = enumerator.Current;
					if (((FWH)date).FAB != IWH.AB)
					{
						bool found = false;
						string sourceCustom;
						string label = MapLabel(hl, ((FAI)date).BE, hm, KZH.JB, out sourceCustom);
						using (IEnumerator<GAI> enumerator2 = target.NH.GetEnumerator())
						{
							while (((IEnumerator)enumerator2).MoveNext())
							{
								GAI existing = enumerator2.Current;
								string existingLabel;
								string existingCustom;
								bool known = TryGetLabel(((FAI)existing).BE, hm, KZH.JB, out existingLabel, out existingCustom);
								DateTime value = date.WH;
								if (!HMI.I(value.Date, existing.WH.Date))
								{
									continue;
								}
								if (FJI.I(label, ((FAI)existing).BE) || string.Equals(sourceCustom, existingCustom, StringComparison.CurrentCultureIgnoreCase))
								{
									found = true;
									if (!FJI.I(label, ((FAI)existing).BE))
									{
										((FWH)existing).XZ();
										((FAI)existing).BE = label;
										((FWH)existing).YZ();
									}
									break;
								}
							}
						}
						if (!found)
						{
							target.NH.I(label, date.WH);
						}
					}
				}
			}
		}

		/// <summary>
		/// An address matches when EI agrees by FJI.Z and DI, CI, AI, FI and GI agree by FJI.I. ZH
		/// and HI are not compared, but they are copied with every other field when a new address
		/// is added.
		/// </summary>
		private void MergeAddresses(PZH source, PZH target)
		{
			using (IEnumerator<LAI> enumerator = source.IH.GetEnumerator())
			{
				while (((IEnumerator)enumerator).MoveNext())
				{
					LAI address = enumerator.Current;
					if (((FWH)address).FAB != IWH.AB)
					{
						bool found = false;
						string label = MapLabel(hl, ((FAI)address).BE, hm, KZH.GB);
						using (IEnumerator<LAI> enumerator2 = target.IH.GetEnumerator())
						{
							while (((IEnumerator)enumerator2).MoveNext())
							{
								LAI existing = enumerator2.Current;
								if (FJI.Z(address.EI, existing.EI) && FJI.I(address.DI, existing.DI) && FJI.I(address.CI, existing.CI) && FJI.I(address.AI, existing.AI) && FJI.I(address.FI, existing.FI) && FJI.I(address.GI, existing.GI))
								{
									found = true;
									if (!FJI.I(label, ((FAI)existing).BE))
									{
										((FWH)existing).XZ();
										((FAI)existing).BE = label;
										((FWH)existing).YZ();
									}
									break;
								}
							}
						}
						if (!found)
						{
							LAI added = target.IH.I(label);
							added.ZH = address.ZH;
							added.AI = address.AI;
							added.CI = address.CI;
							added.DI = address.DI;
							added.EI = address.EI;
							added.FI = address.FI;
							added.GI = address.GI;
							added.HI = address.HI;
						}
					}
				}
			}
		}

		/// <summary>
		/// An organization matches on KI, MI, JI, LI and PI. A new one is created from the label,
		/// KI and MI, then given JI, LI and PI.
		/// </summary>
		private void MergeOrganizations(PZH source, PZH target)
		{
			using (IEnumerator<MAI> enumerator = source.JH.GetEnumerator())
			{
				while (((IEnumerator)enumerator).MoveNext())
				{
					MAI organization = enumerator.Current;
					if (((FWH)organization).FAB != IWH.AB)
					{
						bool found = false;
						string label = MapLabel(hl, ((FAI)organization).BE, hm, KZH.EB);
						using (IEnumerator<MAI> enumerator2 = target.JH.GetEnumerator())
						{
							while (((IEnumerator)enumerator2).MoveNext())
							{
								MAI existing = enumerator2.Current;
								if (FJI.I(organization.KI, existing.KI) && FJI.I(organization.MI, existing.MI) && FJI.I(organization.JI, existing.JI) && FJI.I(organization.LI, existing.LI) && FJI.I(organization.PI, existing.PI))
								{
									found = true;
									if (!FJI.I(label, ((FAI)existing).BE))
									{
										((FWH)existing).XZ();
										((FAI)existing).BE = label;
										((FWH)existing).YZ();
									}
									break;
								}
							}
						}
						if (!found)
						{
							MAI added = target.JH.I(label, organization.KI, organization.MI);
							added.JI = organization.JI;
							added.LI = organization.LI;
							added.PI = organization.PI;
						}
					}
				}
			}
		}

		/// <summary>
		/// Like MergeEmails for KH entries with KZH.HJ labels.
		/// </summary>
		private void MergeUrls(PZH source, PZH target)
		{
			using (IEnumerator<IAI> enumerator = source.KH.GetEnumerator())
			{
				while (((IEnumerator)enumerator).MoveNext())
				{
					IAI url = enumerator.Current;
					if (((FWH)url).FAB != IWH.AB)
					{
						bool found = false;
						string label = MapLabel(hl, ((FAI)url).BE, hm, KZH.HJ);
						if (!string.IsNullOrEmpty(url.WH))
						{
							using (IEnumerator<IAI> enumerator2 = target.KH.GetEnumerator())
							{
								while (((IEnumerator)enumerator2).MoveNext())
								{
									IAI existing = enumerator2.Current;
									if (FJI.I(url.WH, existing.WH))
									{
										found = true;
										if (!FJI.I(label, ((FAI)existing).BE))
										{
											((FWH)existing).XZ();
											((FAI)existing).BE = label;
											((FWH)existing).YZ();
										}
										break;
									}
								}
							}
							if (!found)
							{
								target.KH.I(label, url.WH);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Same as MergeNotes for MH, switched by bit 0x10 of targetFeatures.
		/// </summary>
		private void MergeMemos(PZH source, PZH target)
		{
			using (IEnumerator<KAI> enumerator = source.MH.GetEnumerator())
			{
				while (((IEnumerator)enumerator).MoveNext())
				{
					KAI memo = enumerator.Current;
					if (((FWH)memo).FAB != IWH.AB)
					{
						if (!string.IsNullOrEmpty(memo.WH))
						{
							if (((int)targetFeatures & 0x10) == 16)
							{
								if (!ContainsText(target.MH, memo.WH))
								{
									KAI added = target.MH.I(memo.WH);
								}
							}
							else
							{
								KAI existing;
								if (!FirstEndsWith(target.MH, memo.WH, out existing))
								{
									if (existing != null)
									{
										((FWH)existing).XZ();
										KAI merged = existing;
										merged.WH = ILI.I(merged.WH, Environment.NewLine, memo.WH);
										((FWH)existing).YZ();
									}
									else
									{
										KAI added = target.MH.I(memo.WH);
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds group ids to target.EH, never the same id twice. When hm.FC.JD is XVD.SN, a
		/// membership is found by its BE among target groups sharing the contact's MG, which
		/// CopyGroups copied over. Otherwise each membership is tested against every target group
		/// with IsSameGroup. A contact with no groups goes, unless its account kind is DAI.I, into
		/// the group CopyAccountGroups made for its account.
		/// </summary>
		private void AssignGroups(PZH source, PZH target)
		{
			if (source.EH.Count != 0)
			{
				if (hm.FC.JD == XVD.SN)
				{
					using (IEnumerator<HAI> enumerator = source.EH.GetEnumerator())
					{
						while (((IEnumerator)enumerator).MoveNext())
						{
							HAI membership = enumerator.Current;
							BAI group = FindTargetGroup(((GZH)source).MG, membership.BE);
							if (group != null)
							{
								int groupId = ((RBI)group).TB;
								if (!target.EH.Contains(groupId))
								{
									HAI added = target.EH.I(groupId);
								}
							}
						}
					}
				}
				else
				{
					using (IEnumerator<HAI> enumerator2 = source.EH.GetEnumerator())
					{
						while (((IEnumerator)enumerator2).MoveNext())
						{
							HAI membership = enumerator2.Current;
							using (IEnumerator<BAI> enumerator3 = hm.EC.EH.GetEnumerator())
							{
								while (((IEnumerator)enumerator3).MoveNext())
								{
									BAI group = enumerator3.Current;
									if (IsSameGroup(source, membership, group))
									{
										int groupId = ((RBI)group).TB;
										if (!target.EH.Contains(groupId))
										{
											HAI added = target.EH.I(groupId);
										}
									}
								}
							}
						}
					}
				}
			}
			else if (GetAccountKind(((GZH)source).MG) != DAI.I)
			{
				if (AccountHasUsedGroups(((GZH)source).MG))
				{
					// If the account has used groups, the name is MKI.I(13650) plus NG, and an
					// empty NG assigns nothing. Otherwise the group named NG is used. FindGroupId
					// returns -1 when absent, so nothing is added in that case.
					int groupId = -1;
					string name = MKI.I(13650);
					if (!string.IsNullOrEmpty(((GZH)source).NG))
					{
						name = AppendSuffix(name, ((GZH)source).MG, ((GZH)source).NG);
						groupId = FindGroupId(name, targetAccountName);
						if (groupId > -1 && !target.EH.Contains(groupId))
						{
							HAI added = target.EH.I(groupId);
						}
					}
				}
				else
				{
					int groupId = FindGroupId(((GZH)source).NG, targetAccountName);
					if (groupId > -1 && !target.EH.Contains(groupId))
					{
						target.EH.I(groupId);
					}
				}
			}
		}

		/// <summary>
		/// Only groups whose MG matches targetAccountName qualify. The membership matches if, for a
		/// DAI.I account, its BE equals the group name, or if the source group found by VH has that
		/// name with or without the NG suffix, mirroring CopyGroupsByAccount. If VH finds no source
		/// group, AppendSuffix turns the empty name into NG alone.
		/// </summary>
		private bool IsSameGroup(PZH contact, HAI membership, BAI group)
		{
			if (FJI.I(((GZH)group).MG, targetAccountName))
			{
				if (GetAccountKind(((GZH)contact).MG) == DAI.I && FJI.I(membership.BE, group.BE))
				{
					return true;
				}
				string name = GetGroupName(hl, membership.VH);
				if (FJI.I(name, group.BE))
				{
					return true;
				}
				name = AppendSuffix(name, ((GZH)contact).MG, ((GZH)contact).NG);
				if (FJI.I(name, group.BE))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// TB of the first target group with this name and MG, or -1 when there is none.
		/// </summary>
		private int FindGroupId(string name, string account)
		{
			using (IEnumerator<BAI> enumerator = hm.EC.EH.GetEnumerator())
			{
				while (((IEnumerator)enumerator).MoveNext())
				{
					BAI group = enumerator.Current;
					if (FJI.I(group.BE, name))
					{
						if (FJI.I(((GZH)group).MG, account))
						{
							return ((RBI)group).TB;
						}
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// BE of the group with this TB in device.EC.EH, or an empty string when none has it.
		/// </summary>
		private string GetGroupName(CBI device, int groupId)
		{
			using (IEnumerator<BAI> enumerator = device.EC.EH.GetEnumerator())
			{
				while (((IEnumerator)enumerator).MoveNext())
				{
					BAI group = enumerator.Current;
					if (((RBI)group).TB == groupId)
					{
						return group.BE;
					}
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Adds each OH entry with its value and a label mapped as KZH.FB.
		/// </summary>
		private void AddOthers(VZH items, PZH target)
		{
			using (IEnumerator<IAI> enumerator = items.GetEnumerator())
			{
				while (((IEnumerator)enumerator).MoveNext())
				{
					IAI item = enumerator.Current;
					string label = MapLabel(hl, ((FAI)item).BE, hm, KZH.FB);
					IAI added = target.OH.I(label, item.WH);
				}
			}
		}

		/// <summary>
		/// Copies each address field. EI falls back to ZH when the source EI is empty.
		/// </summary>
		private void AddAddresses(AAI items, PZH target)
		{
			using (IEnumerator<LAI> enumerator = items.GetEnumerator())
			{
				while (((IEnumerator)enumerator).MoveNext())
				{
					LAI address = enumerator.Current;
					string label = MapLabel(hl, ((FAI)address).BE, hm, KZH.GB);
					LAI added = target.IH.I(label);
					added.DI = address.DI;
					added.AI = address.AI;
					added.GI = address.GI;
					added.FI = address.FI;
					added.CI = address.CI;
					added.HI = address.HI;
					added.ZH = address.ZH;
					LAI copy = added;
					string street;
					if (string.IsNullOrEmpty(address.EI))
					{
						street = address.ZH;
					}
					else
					{
						street = address.EI;
					}
					copy.EI = street;
				}
			}
		}

		/// <summary>
		/// Adds phones not marked IWH.AB under mapped KZH.SN labels, keeping XH.
		/// </summary>
		private void AddPhones(VZH items, PZH target)
		{
			using (IEnumerator<IAI> enumerator = items.GetEnumerator())
			{
				while (((IEnumerator)enumerator).MoveNext())
				{
					IAI phone = enumerator.Current;
					if (((FWH)phone).FAB != IWH.AB)
					{
						string label = MapLabel(hl, ((FAI)phone).BE, hm, KZH.SN);
						IAI added = target.GH.I(label, phone.WH);
						added.XH = phone.XH;
					}
				}
			}
		}

		/// <summary>
		/// Creates each organization from the mapped label, KI and MI, then copies NI, LI, MI, OI,
		/// JI and PI.
		/// </summary>
		private void AddOrganizations(YZH items, PZH target)
		{
			using (IEnumerator<MAI> enumerator = items.GetEnumerator())
			{
				while (((IEnumerator)enumerator).MoveNext())
				{
					MAI organization = enumerator.Current;
					if (((FWH)organization).FAB != IWH.AB)
					{
						string label = MapLabel(hl, ((FAI)organization).BE, hm, KZH.EB);
						MAI added = target.JH.I(label, organization.KI, organization.MI);
						added.NI = organization.NI;
						added.LI = organization.LI;
						added.MI = organization.MI;
						added.OI = organization.OI;
						added.JI = organization.JI;
						added.PI = organization.PI;
					}
				}
			}
		}

		/// <summary>
		/// Keeps YH along with the value and the mapped KZH.HB label.
		/// </summary>
		private void AddIms(WZH items, PZH target)
		{
			using (IEnumerator<JAI> enumerator = items.GetEnumerator())
			{
				while (((IEnumerator)enumerator).MoveNext())
				{
					JAI im = enumerator.Current;
					if (((FWH)im).FAB != IWH.AB)
					{
						string label = MapLabel(hl, ((FAI)im).BE, hm, KZH.HB);
						JAI added = target.HH.I(label, im.WH);
						added.YH = im.YH;
					}
				}
			}
		}

		/// <summary>
		/// Keeps XH along with the value and the mapped KZH.I label.
		/// </summary>
		private void AddEmails(VZH items, PZH target)
		{
			using (IEnumerator<IAI> enumerator = items.GetEnumerator())
			{
				while (((IEnumerator)enumerator).MoveNext())
				{
					IAI email = enumerator.Current;
					if (((FWH)email).FAB != IWH.AB)
					{
						string label = MapLabel(hl, ((FAI)email).BE, hm, KZH.I);
						IAI added = target.FH.I(label, email.WH);
						added.XH = email.XH;
					}
				}
			}
		}

		private void AddUrls(VZH items, PZH target)
		{
			using (IEnumerator<IAI> enumerator = items.GetEnumerator())
			{
				while (((IEnumerator)enumerator).MoveNext())
				{
					IAI url = enumerator.Current;
					if (((FWH)url).FAB != IWH.AB)
					{
						string label = MapLabel(hl, ((FAI)url).BE, hm, KZH.HJ);
						IAI added = target.KH.I(label, url.WH);
					}
				}
			}
		}

		/// <summary>
		/// Adds each date not marked IWH.AB under a KZH.JB label mapped from the source.
		/// </summary>
		private void AddDates(ZZH items, PZH target)
		{
			using (IEnumerator<GAI> enumerator = items.GetEnumerator())
			{
				while (((IEnumerator)enumerator).MoveNext())
				{
					GAI date = enumerator.Current;
					if (((FWH)date).FAB != IWH.AB)
					{
						string label = MapLabel(hl, ((FAI)date).BE, hm, KZH.JB);
						GAI added = target.NH.I(label, Convert.ToDateTime(date.WH));
					}
				}
			}
		}

		/// <summary>
		/// Each text becomes its own entry, with no check for empty or repeated text as MergeNotes
		/// does.
		/// </summary>
		private void AddNotes(XZH items, PZH target)
		{
			using (IEnumerator<KAI> enumerator = items.GetEnumerator())
			{
				while (((IEnumerator)enumerator).MoveNext())
				{
					KAI note = enumerator.Current;
					if (((FWH)note).FAB != IWH.AB)
					{
						KAI added = target.LH.I(note.WH);
					}
				}
			}
		}

		private void AddMemos(XZH items, PZH target)
		{
			using (IEnumerator<KAI> enumerator = items.GetEnumerator())
			{
				while (((IEnumerator)enumerator).MoveNext())
				{
					KAI memo = enumerator.Current;
					if (((FWH)memo).FAB != IWH.AB)
					{
						KAI added = target.MH.I(memo.WH);
					}
				}
			}
		}

		/// <summary>
		/// Puts the new contact in the selected target account, or keeps the source MG and NG when
		/// none was selected, as when hm.FC.JD is XVD.SN. Unlike MergeBasicFields, every field is
		/// copied even when empty.
		/// </summary>
		private void CopyBasicFields(PZH source, PZH target)
		{
			if (!string.IsNullOrEmpty(targetAccountName))
			{
				((GZH)target).MG = targetAccountName;
				((GZH)target).NG = targetAccountType;
			}
			else
			{
				((GZH)target).MG = ((GZH)source).MG;
				((GZH)target).NG = ((GZH)source).NG;
			}
			target.XG = source.XG;
			target.SB = source.SB;
			target.DH = source.DH;
			target.BH = source.BH;
			target.AH = source.AH;
			target.CH = source.CH;
			target.QG = source.QG;
			target.SG = source.SG;
			target.UG = source.UG;
			target.VG = source.VG;
			target.WG = source.WG;
			target.ZG = source.ZG;
			target.YG = source.YG;
		}

		/// <summary>
		/// Resolves the label on hl through TryGetLabel and returns the equivalent FindTargetLabel
		/// finds on hm. A label that does not resolve is returned unchanged.
		/// </summary>
		private string MapLabel(CBI source, string label, CBI target, KZH kind)
		{
			string customName;
			string labelName;
			if (TryGetLabel(label, hl, kind, out labelName, out customName))
			{
				return FindTargetLabel(labelName, customName, hm, kind);
			}
			return label;
		}

		/// <summary>
		/// Same mapping, but also returns the source custom name, empty when unresolved, for
		/// MergeDates to compare.
		/// </summary>
		private string MapLabel(CBI source, string label, CBI target, KZH kind, out string customName)
		{
			string labelName;
			if (TryGetLabel(label, hl, kind, out labelName, out customName))
			{
				return FindTargetLabel(labelName, customName, hm, kind);
			}
			return label;
		}

		/// <summary>
		/// A label that parses as an integer is looked up by id, anything else by name, both within
		/// kind. Example: "12" is always treated as id 12, never as a name. On failure, both
		/// outputs are empty strings.
		/// </summary>
		private bool TryGetLabel(string label, CBI device, KZH kind, out string labelName, out string customName)
		{
			int labelId;
			if (int.TryParse(label, out labelId))
			{
				IZH byId = device.EC.ZT.OD(labelId, kind);
				if (byId != null)
				{
					labelName = byId.BE;
					customName = byId.AJ;
					return true;
				}
			}
			else
			{
				IZH byName = device.EC.ZT.OD(label, kind);
				if (byName != null)
				{
					labelName = byName.BE;
					customName = byName.AJ;
					return true;
				}
			}
			labelName = string.Empty;
			customName = string.Empty;
			return false;
		}

		/// <summary>
		/// Returns the first target label of kind whose AJ equals customName or whose BE equals
		/// labelName, ignoring case. A match with VI equal to JZH.I is returned as its TB in text,
		/// which TryGetLabel parses back as an id; otherwise its AJ is returned when AJ differs
		/// from BE. A match with equal AJ and BE is passed over. With no usable match, customName
		/// is returned if non-empty, else labelName.
		/// </summary>
		private string FindTargetLabel(string labelName, string customName, CBI device, KZH kind)
		{
			IZH[] labels = device.EC.ZT.YI(kind);
			if (labels != null)
			{
				IZH[] array = labels;
				for (int i = 0; i < (int)UNI.I(array); i++)
				{
					IZH label = array[i];
					if (string.Compare(label.AJ, customName, true) == 0 || string.Compare(label.BE, labelName, true) == 0)
					{
						if (label.VI == JZH.I)
						{
							return label.TB.ToString();
						}
						if (!string.Equals(label.BE, label.AJ))
						{
							return label.AJ;
						}
					}
				}
			}
			return (!string.IsNullOrEmpty(customName)) ? customName : labelName;
		}
	}
}
