// Stand-in for the device library's contacts: the contact store of a phone folder (contacts.vcf,
// vCard 3.0), its contacts with their entries, groups (group cards, CATEGORIES), accounts and labels.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace A
{
	/// <summary>Kind of a label: SN phone, I e-mail, HB messaging, JB date, GB address, EB organisation, HJ web page, FB other.</summary>
	public enum KZH { SN, I, HB, JB, GB, EB, HJ, FB }

	/// <summary>How a label is referred to: I by its number.</summary>
	public enum JZH { I, Z }

	/// <summary>Kind of an account: I a plain account, Z an unknown one.</summary>
	public enum DAI { I, Z }

	/// <summary>Features of a contact store: groups, notes and memos kept as separate entries.</summary>
	[Flags]
	public enum OZH { Groups = 1, Notes = 8, Memos = 16 }

	/// <summary>The account a contact or group belongs to: name (MG) and type (NG).</summary>
	public interface GZH
	{
		string MG { get; set; }
		string NG { get; set; }
	}

	public interface RBI
	{
		int TB { get; }
	}

	public interface BAI
	{
		string BE { get; }
	}

	/// <summary>A labelled entry (BE is the label).</summary>
	public abstract class FAI : FWH
	{
		public string BE { get; set; }
	}

	/// <summary>Phone number, e-mail, web page or other value; XH marks the preferred one.</summary>
	public class IAI : FAI
	{
		public string WH { get; set; }
		public bool XH { get; set; }
	}

	/// <summary>Messaging address; YH is the service.</summary>
	public class JAI : IAI
	{
		public string YH { get; set; }
	}

	/// <summary>A note or memo.</summary>
	public class KAI : FWH
	{
		public string WH { get; set; }
	}

	public class GAI : FAI
	{
		public DateTime WH { get; set; }
	}

	/// <summary>Address: ZH as written, EI street, DI city, CI region, AI postal code, FI country, GI post box, HI extended.</summary>
	public class LAI : FAI
	{
		public string ZH { get; set; }
		public string AI { get; set; }
		public string CI { get; set; }
		public string DI { get; set; }
		public string EI { get; set; }
		public string FI { get; set; }
		public string GI { get; set; }
		public string HI { get; set; }
	}

	/// <summary>Organisation: KI company, MI department, JI title and further parts.</summary>
	public class MAI : FAI
	{
		public string KI { get; set; }
		public string MI { get; set; }
		public string JI { get; set; }
		public string LI { get; set; }
		public string NI { get; set; }
		public string OI { get; set; }
		public string PI { get; set; }
	}

	/// <summary>Membership of a group: its name (BE) and id (VH).</summary>
	public class HAI : FWH
	{
		public string BE { get; internal set; }
		public int VH { get; internal set; }
	}

	/// <summary>A label of the phone.</summary>
	public class IZH : FWH
	{
		public int TB { get; internal set; }
		public string AJ { get; internal set; }
		public string BE { get; internal set; }
		public KZH BJ { get; internal set; }
		public JZH VI { get; internal set; }

		protected override void CopyFrom (FWH source)
		{
			var s = (IZH)source;
			AJ = s.AJ; BE = s.BE; BJ = s.BJ; VI = s.VI;
		}
	}

	/// <summary>An account: name (BE), type (UI), kind (VI), and whether new contacts go into it (WI).</summary>
	public class CAI : FWH
	{
		public string BE { get; internal set; }
		public string UI { get; internal set; }
		public DAI VI { get; internal set; }
		public bool WI { get; internal set; }

		protected override void CopyFrom (FWH source)
		{
			var s = (CAI)source;
			BE = s.BE; UI = s.UI; VI = s.VI; WI = s.WI;
		}
	}

	public class ContactGroup : FWH, BAI, GZH, RBI
	{
		public string BE { get; internal set; }
		public string MG { get; set; }
		public string NG { get; set; }
		public int TB { get; internal set; }
	}

	/// <summary>A contact: SG display name, OG/QG/RG given/middle/family name, AH prefix, BH suffix, CH nickname,
	/// DH birthday, XG title, SB sort string, WG/YG/ZG phonetic names, UG/VG photo type and data.</summary>
	public class PZH : FWH, GZH
	{
		internal PZH (Store owner)
		{
			Owner = owner;
			GH = new VZH (owner); FH = new VZH (owner); KH = new VZH (owner); OH = new VZH (owner);
			IH = new AAI (owner); JH = new YZH (owner); HH = new WZH (owner); NH = new ZZH (owner);
			LH = new XZH (owner); MH = new XZH (owner); EH = new Memberships ((FZH)owner);
		}

		public string SG { get; set; }
		public string OG { get; set; }
		public string QG { get; set; }
		public string RG { get; set; }
		public string AH { get; set; }
		public string BH { get; set; }
		public string CH { get; set; }
		public string DH { get; set; }
		public string XG { get; set; }
		public string SB { get; set; }
		public string WG { get; set; }
		public string YG { get; set; }
		public string ZG { get; set; }
		public string UG { get; set; }
		public byte [] VG { get; set; }
		public string MG { get; set; }
		public string NG { get; set; }

		public VZH GH { get; }
		public VZH FH { get; }
		public VZH KH { get; }
		public VZH OH { get; }
		public AAI IH { get; }
		public YZH JH { get; }
		public WZH HH { get; }
		public ZZH NH { get; }
		public XZH LH { get; }
		public XZH MH { get; }
		public Memberships EH { get; }
	}

	public class VZH : Records<IAI>
	{
		internal VZH (Store owner) : base (owner) { }
		public IAI I (string label, string value) => Add (new IAI { BE = label, WH = value }, true);
	}

	public class AAI : Records<LAI>
	{
		internal AAI (Store owner) : base (owner) { }
		public LAI I (string label) => Add (new LAI { BE = label }, true);
	}

	public class YZH : Records<MAI>
	{
		internal YZH (Store owner) : base (owner) { }
		public MAI I (string label, string company, string department) => Add (new MAI { BE = label, KI = company, MI = department }, true);
	}

	public class WZH : Records<JAI>
	{
		internal WZH (Store owner) : base (owner) { }
		public JAI I (string label, string value) => Add (new JAI { BE = label, WH = value }, true);
	}

	public class ZZH : Records<GAI>
	{
		internal ZZH (Store owner) : base (owner) { }
		public GAI I (string label, DateTime value) => Add (new GAI { BE = label, WH = value }, true);
	}

	public class XZH : Records<KAI>
	{
		internal XZH (Store owner) : base (owner) { }
		public KAI I (string text) => Add (new KAI { WH = text }, true);
	}

	/// <summary>The groups a contact is in.</summary>
	public class Memberships : Records<HAI>
	{
		readonly FZH store;

		internal Memberships (FZH store) : base (store)
		{
			this.store = store;
		}

		public bool Contains (int group) => this.Any (m => m.VH == group);

		public HAI I (int group) => Add (new HAI { VH = group, BE = store.EH.Name (group) }, true);
	}

	public class LZH : Records<PZH>
	{
		internal LZH (Store owner) : base (owner) { }
		public PZH I (string given, string middle, string family) => Add (new PZH (Owner) { OG = given, QG = middle, RG = family });
	}

	public class MZH : Records<ContactGroup>
	{
		internal MZH (Store owner) : base (owner) { }

		public BAI OD (string name) => this.FirstOrDefault (g => g.BE == name);

		public BAI I (string name) => Add (new ContactGroup { BE = name, TB = this.Select (g => g.TB).DefaultIfEmpty (0).Max () + 1 });

		internal string Name (int id) => this.FirstOrDefault (g => g.TB == id)?.BE ?? "";
	}

	/// <summary>The labels of the phone (a folder phone names its labels in the vCard types, so it keeps no table).</summary>
	public class LabelTable : Records<IZH>
	{
		internal LabelTable (Store owner) : base (owner) { }

		public IZH I (int id, string custom, string name, KZH kind, JZH reference) => Add (new IZH { TB = id, AJ = custom, BE = name, BJ = kind, VI = reference });

		public IZH OD (int id, KZH kind) => this.FirstOrDefault (l => l.TB == id && l.BJ == kind);

		public IZH OD (string name, KZH kind) => this.FirstOrDefault (l => l.BE == name && l.BJ == kind);

		public IZH [] YI (KZH kind) => this.Where (l => l.BJ == kind).ToArray ();
	}

	public class AccountList : Records<CAI>
	{
		internal AccountList (Store owner) : base (owner) { }
		public CAI I () => Add (new CAI ());
	}

	/// <summary>The contact store (contacts.vcf).</summary>
	public class FZH : Store
	{
		internal FZH (CBI device) : base (device)
		{
			KQ = new LZH (this);
			EH = new MZH (this);
			ZT = new LabelTable (this);
			YT = new AccountList (this);
		}

		public LZH KQ { get; }
		public MZH EH { get; }
		public LabelTable ZT { get; }
		public AccountList YT { get; }
		public OZH XF => OZH.Groups | OZH.Notes | OZH.Memos;

		string DataFile => Path.Combine (Folder, "contacts.vcf");

		internal override IEnumerable<IRecords> Lists => new IRecords [] { KQ, EH, ZT, YT };

		protected override void Read ()
		{
			KQ.Clear ();
			EH.Clear ();
			YT.Clear ();
			if (!System.IO.File.Exists (DataFile))
				return;
			foreach (var card in VCard.Parse (System.IO.File.ReadAllLines (DataFile))) {
				string account = card.Value ("X-ACCOUNT-NAME"), type = card.Value ("X-ACCOUNT-TYPE");
				if (!string.IsNullOrEmpty (account) && !YT.Any (a => a.BE == account))
					YT.Add (new CAI { BE = account, UI = type, VI = DAI.I, WI = true }, true);
				if (card.Value ("X-ADDRESSBOOKSERVER-KIND") == "group") {
					Group (card.Value ("FN"), account, type);
					continue;
				}
				var c = new PZH (this) { MG = account, NG = type };
				card.To (c);
				foreach (string g in card.Values ("CATEGORIES").SelectMany (v => v.Split (',')).Where (g => g.Length > 0))
					c.EH.I (Group (g, account, type).TB);
				KQ.Add (c, true);
			}
		}

		ContactGroup Group (string name, string account, string type)
		{
			var g = (ContactGroup)EH.OD (name);
			if (g == null)
				g = EH.Add (new ContactGroup { BE = name, MG = account, NG = type, TB = EH.Count + 1 }, true);
			return g;
		}

		protected override void Write ()
		{
			var lines = new List<string> ();
			foreach (ContactGroup g in EH)
				VCard.Write (lines, new [] { "X-ADDRESSBOOKSERVER-KIND:group", "FN:" + VCard.Escape (g.BE) }, g.MG, g.NG);
			foreach (PZH c in KQ) {
				var props = VCard.From (c);
				var groups = c.EH.Select (m => EH.Name (m.VH)).Where (n => n.Length > 0).Select (VCard.Escape).ToList ();
				if (groups.Count > 0)
					props.Add ("CATEGORIES:" + string.Join (",", groups));
				VCard.Write (lines, props, c.MG, c.NG);
			}
			Directory.CreateDirectory (Folder);
			System.IO.File.WriteAllLines (DataFile, lines);
		}

		protected override void Erase ()
		{
			KQ.Clear ();
			EH.Clear ();
		}
	}

	/// <summary>One vCard: its properties as (name, parameters, value).</summary>
	class VCard
	{
		readonly List<Tuple<string, string, string>> props = new List<Tuple<string, string, string>> ();

		internal static IEnumerable<VCard> Parse (IEnumerable<string> lines)
		{
			var unfolded = new List<string> ();
			foreach (string l in lines)
				if ((l.StartsWith (" ") || l.StartsWith ("\t")) && unfolded.Count > 0)
					unfolded [unfolded.Count - 1] += l.Substring (1);
				else
					unfolded.Add (l);
			VCard card = null;
			foreach (string line in unfolded) {
				int colon = line.IndexOf (':');
				if (colon < 0)
					continue;
				string head = line.Substring (0, colon), value = line.Substring (colon + 1);
				int semi = head.IndexOf (';');
				string name = (semi < 0 ? head : head.Substring (0, semi)).ToUpperInvariant ();
				string param = semi < 0 ? "" : head.Substring (semi + 1);
				if (name == "BEGIN")
					card = new VCard ();
				else if (name == "END" && card != null) {
					yield return card;
					card = null;
				} else
					card?.props.Add (Tuple.Create (name, param, value));
			}
		}

		internal string Value (string name) => Unescape (props.FirstOrDefault (p => p.Item1 == name)?.Item3);

		internal IEnumerable<string> Values (string name) => props.Where (p => p.Item1 == name).Select (p => Unescape (p.Item3));

		/// <summary>The label of a property: its TYPE other than PREF.</summary>
		static string Label (string param) => string.Join (",", Params (param, "TYPE").Where (t => !t.Equals ("PREF", StringComparison.OrdinalIgnoreCase)));

		static IEnumerable<string> Params (string param, string key)
		{
			foreach (string p in param.Split (';')) {
				int eq = p.IndexOf ('=');
				if (eq > 0 && p.Substring (0, eq).Equals (key, StringComparison.OrdinalIgnoreCase))
					foreach (string v in p.Substring (eq + 1).Split (','))
						yield return v.Trim ('"');
			}
		}

		static string Param (string param, string key) => Params (param, key).FirstOrDefault ();

		static string [] Parts (string value, int n)
		{
			var parts = new List<string> ();
			var sb = new StringBuilder ();
			for (int i = 0; i < (value ?? "").Length; i++) {
				if (value [i] == '\\' && i + 1 < value.Length) {
					sb.Append (value [i]).Append (value [++i]);
				} else if (value [i] == ';') {
					parts.Add (Unescape (sb.ToString ()));
					sb.Clear ();
				} else
					sb.Append (value [i]);
			}
			parts.Add (Unescape (sb.ToString ()));
			while (parts.Count < n)
				parts.Add ("");
			return parts.ToArray ();
		}

		internal static string Escape (string s) => (s ?? "").Replace ("\\", "\\\\").Replace ("\n", "\\n").Replace (",", "\\,").Replace (";", "\\;");

		static string Unescape (string s) => s?.Replace ("\\n", "\n").Replace ("\\N", "\n").Replace ("\\,", ",").Replace ("\\;", ";").Replace ("\\\\", "\\");

		static string Typed (string name, string label) => string.IsNullOrEmpty (label) ? name : name + ";TYPE=" + label;

		internal void To (PZH c)
		{
			c.SG = Value ("FN");
			var n = Parts (props.FirstOrDefault (p => p.Item1 == "N")?.Item3, 5);
			c.RG = n [0]; c.OG = n [1]; c.QG = n [2]; c.AH = n [3]; c.BH = n [4];
			c.CH = Value ("NICKNAME"); c.DH = Value ("BDAY"); c.XG = Value ("TITLE"); c.SB = Value ("SORT-STRING");
			c.WG = Value ("X-PHONETIC-FIRST-NAME"); c.YG = Value ("X-PHONETIC-MIDDLE-NAME"); c.ZG = Value ("X-PHONETIC-LAST-NAME");
			foreach (var p in props) {
				string label = Label (p.Item2), v = Unescape (p.Item3);
				bool pref = Params (p.Item2, "TYPE").Any (t => t.Equals ("PREF", StringComparison.OrdinalIgnoreCase));
				switch (p.Item1) {
				case "TEL": c.GH.I (label, v).XH = pref; break;
				case "EMAIL": c.FH.I (label, v).XH = pref; break;
				case "URL": c.KH.I (label, v); break;
				case "X-OTHER": c.OH.I (label, v); break;
				case "IMPP": c.HH.I (label, v).YH = Param (p.Item2, "X-SERVICE"); break;
				case "X-DATE": c.NH.I (label, PhoneFolder.Date (v)); break;
				case "NOTE": c.LH.I (v); break;
				case "X-MEMO": c.MH.I (v); break;
				case "PHOTO":
					c.UG = Param (p.Item2, "TYPE");
					try { c.VG = Convert.FromBase64String (p.Item3); } catch (FormatException) { }
					break;
				case "ADR":
					var a = Parts (p.Item3, 7);
					var adr = c.IH.I (label);
					adr.GI = a [0]; adr.HI = a [1]; adr.EI = a [2]; adr.DI = a [3]; adr.CI = a [4]; adr.AI = a [5]; adr.FI = a [6];
					adr.ZH = Param (p.Item2, "LABEL");
					break;
				case "ORG":
					var o = Parts (p.Item3, 7);
					var org = c.JH.I (label, o [0], o [1]);
					org.JI = o [2]; org.LI = o [3]; org.NI = o [4]; org.OI = o [5]; org.PI = o [6];
					break;
				}
			}
		}

		internal static List<string> From (PZH c)
		{
			var l = new List<string> {
				"FN:" + Escape (c.SG),
				"N:" + string.Join (";", new [] { c.RG, c.OG, c.QG, c.AH, c.BH }.Select (Escape)),
			};
			void Add (string name, string value)
			{
				if (!string.IsNullOrEmpty (value))
					l.Add (name + ":" + Escape (value));
			}
			Add ("NICKNAME", c.CH); Add ("BDAY", c.DH); Add ("TITLE", c.XG); Add ("SORT-STRING", c.SB);
			Add ("X-PHONETIC-FIRST-NAME", c.WG); Add ("X-PHONETIC-MIDDLE-NAME", c.YG); Add ("X-PHONETIC-LAST-NAME", c.ZG);
			foreach (var e in c.GH) l.Add (Typed ("TEL", e.XH ? Join (e.BE, "PREF") : e.BE) + ":" + Escape (e.WH));
			foreach (var e in c.FH) l.Add (Typed ("EMAIL", e.XH ? Join (e.BE, "PREF") : e.BE) + ":" + Escape (e.WH));
			foreach (var e in c.KH) l.Add (Typed ("URL", e.BE) + ":" + Escape (e.WH));
			foreach (var e in c.OH) l.Add (Typed ("X-OTHER", e.BE) + ":" + Escape (e.WH));
			foreach (var e in c.HH) l.Add (Typed ("IMPP", e.BE) + (string.IsNullOrEmpty (e.YH) ? "" : ";X-SERVICE=" + e.YH) + ":" + Escape (e.WH));
			foreach (var e in c.NH) l.Add (Typed ("X-DATE", e.BE) + ":" + e.WH.ToString ("yyyy-MM-dd"));
			foreach (var e in c.IH)
				l.Add (Typed ("ADR", e.BE) + (string.IsNullOrEmpty (e.ZH) ? "" : ";LABEL=\"" + e.ZH.Replace ("\"", "'").Replace ("\n", " ") + "\"") + ":"
					+ string.Join (";", new [] { e.GI, e.HI, e.EI, e.DI, e.CI, e.AI, e.FI }.Select (Escape)));
			foreach (var e in c.JH) l.Add (Typed ("ORG", e.BE) + ":" + string.Join (";", new [] { e.KI, e.MI, e.JI, e.LI, e.NI, e.OI, e.PI }.Select (Escape)));
			foreach (var e in c.LH) Add ("NOTE", e.WH);
			foreach (var e in c.MH) Add ("X-MEMO", e.WH);
			if (c.VG != null && c.VG.Length > 0)
				l.Add ("PHOTO;ENCODING=b;TYPE=" + (string.IsNullOrEmpty (c.UG) ? "JPEG" : c.UG) + ":" + Convert.ToBase64String (c.VG));
			return l;
		}

		static string Join (string label, string more) => string.IsNullOrEmpty (label) ? more : label + "," + more;

		internal static void Write (List<string> lines, IEnumerable<string> props, string account, string type)
		{
			lines.Add ("BEGIN:VCARD");
			lines.Add ("VERSION:3.0");
			lines.AddRange (props);
			if (!string.IsNullOrEmpty (account))
				lines.Add ("X-ACCOUNT-NAME:" + Escape (account));
			if (!string.IsNullOrEmpty (type))
				lines.Add ("X-ACCOUNT-TYPE:" + Escape (type));
			lines.Add ("END:VCARD");
		}
	}
}
