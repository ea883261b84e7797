// Stand-in for the device library's calendar (calendar.ics), call log (calllog.csv), messages
// (messages.csv, attachments in messages/) and apps (apps.csv, packages in apps/) of a phone folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WMM.Device;

namespace A
{
	/// <summary>A calendar: its title, account (MG name, NG type) and id (TB).</summary>
	public class NYH : FWH
	{
		public string Title { get; set; }
		public string MG { get; set; }
		public string NG { get; set; }
		public int TB { get; internal set; }

		protected override void CopyFrom (FWH source)
		{
			var s = (NYH)source;
			Title = s.Title; MG = s.MG; NG = s.NG;
		}
	}

	/// <summary>An event: ET start, FT end, KT and JT the title and id of its calendar.</summary>
	public class SYH : FWH
	{
		internal string Uid = Guid.NewGuid ().ToString ();
		internal string Summary, Location, Notes;

		public DateTime ET { get; set; }
		public DateTime FT { get; set; }
		public string KT { get; set; }
		public int JT { get; set; }

		protected override void CopyFrom (FWH source)
		{
			var s = (SYH)source;
			ET = s.ET; FT = s.FT; KT = s.KT; Summary = s.Summary; Location = s.Location; Notes = s.Notes;
		}
	}

	public class Events : Records<SYH>
	{
		internal Events (Store owner) : base (owner) { }
		public SYH I () => Add (new SYH ());
	}

	public class Calendars : Records<NYH>
	{
		internal Calendars (Store owner) : base (owner) { }
		public NYH I () => Add (new NYH { TB = this.Select (c => c.TB).DefaultIfEmpty (0).Max () + 1 });
		public NYH OD (int id) => this.FirstOrDefault (c => c.TB == id);
	}

	/// <summary>The calendar store (calendar.ics): one VCALENDAR per calendar.</summary>
	public class MYH : Store
	{
		internal MYH (CBI device) : base (device)
		{
			LD = new Events (this);
			MD = new Calendars (this);
		}

		public Events LD { get; }
		public Calendars MD { get; }

		string DataFile => Path.Combine (Folder, "calendar.ics");

		internal override IEnumerable<IRecords> Lists => new IRecords [] { LD, MD };

		protected override void Read ()
		{
			LD.Clear ();
			MD.Clear ();
			if (!System.IO.File.Exists (DataFile))
				return;
			NYH cal = null;
			SYH ev = null;
			foreach (string raw in System.IO.File.ReadAllLines (DataFile)) {
				int colon = raw.IndexOf (':');
				if (colon < 0)
					continue;
				string name = raw.Substring (0, colon).Split (';') [0].ToUpperInvariant (), v = Unescape (raw.Substring (colon + 1));
				if (name == "BEGIN" && v == "VCALENDAR")
					cal = MD.Add (new NYH { Title = "Calendar", TB = MD.Count + 1 }, true);
				else if (name == "BEGIN" && v == "VEVENT" && cal != null)
					ev = new SYH { KT = cal.Title, JT = cal.TB };
				else if (name == "END" && v == "VEVENT" && ev != null) {
					LD.Add (ev, true);
					ev = null;
				} else if (ev != null) {
					switch (name) {
					case "UID": ev.Uid = v; break;
					case "DTSTART": ev.ET = Time (v); break;
					case "DTEND": ev.FT = Time (v); break;
					case "SUMMARY": ev.Summary = v; break;
					case "LOCATION": ev.Location = v; break;
					case "DESCRIPTION": ev.Notes = v; break;
					}
				} else if (cal != null) {
					switch (name) {
					case "X-WR-CALNAME": cal.Title = v; break;
					case "X-ACCOUNT-NAME": cal.MG = v; break;
					case "X-ACCOUNT-TYPE": cal.NG = v; break;
					}
				}
			}
			foreach (SYH e in LD)
				e.KT = MD.OD (e.JT)?.Title;
		}

		protected override void Write ()
		{
			var lines = new List<string> ();
			foreach (NYH cal in MD) {
				lines.AddRange (new [] { "BEGIN:VCALENDAR", "VERSION:2.0", "PRODID:-//standin//phone folder//EN", "X-WR-CALNAME:" + Escape (cal.Title) });
				if (!string.IsNullOrEmpty (cal.MG))
					lines.Add ("X-ACCOUNT-NAME:" + Escape (cal.MG));
				if (!string.IsNullOrEmpty (cal.NG))
					lines.Add ("X-ACCOUNT-TYPE:" + Escape (cal.NG));
				foreach (SYH e in LD.Where (e => e.JT == cal.TB)) {
					lines.AddRange (new [] { "BEGIN:VEVENT", "UID:" + e.Uid, "DTSTAMP:" + Time (DateTime.UtcNow), "DTSTART:" + Time (e.ET), "DTEND:" + Time (e.FT), "SUMMARY:" + Escape (e.Summary) });
					if (!string.IsNullOrEmpty (e.Location))
						lines.Add ("LOCATION:" + Escape (e.Location));
					if (!string.IsNullOrEmpty (e.Notes))
						lines.Add ("DESCRIPTION:" + Escape (e.Notes));
					lines.Add ("END:VEVENT");
				}
				lines.Add ("END:VCALENDAR");
			}
			Directory.CreateDirectory (Folder);
			System.IO.File.WriteAllLines (DataFile, lines);
		}

		protected override void Erase ()
		{
			LD.Clear ();
			MD.Clear ();
		}

		static DateTime Time (string v)
		{
			return DateTime.TryParseExact (v.TrimEnd ('Z'), new [] { "yyyyMMdd'T'HHmmss", "yyyyMMdd" }, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var d) ? d : DateTime.MinValue;
		}

		static string Time (DateTime d) => d.ToString ("yyyyMMdd'T'HHmmss");

		static string Escape (string s) => (s ?? "").Replace ("\\", "\\\\").Replace ("\n", "\\n").Replace (",", "\\,").Replace (";", "\\;");

		static string Unescape (string s) => s.Replace ("\\n", "\n").Replace ("\\,", ",").Replace ("\\;", ";").Replace ("\\\\", "\\");
	}

	/// <summary>A call: JP number, OP date, PM duration in seconds, WT kind (incoming, outgoing, missed).</summary>
	public class AZH : FWH
	{
		public string JP { get; internal set; }
		public DateTime OP { get; internal set; }
		public int PM { get; internal set; }
		public string WT { get; internal set; }
	}

	public class Calls : Records<AZH>
	{
		internal Calls (Store owner) : base (owner) { }
		public AZH I (string number, DateTime date, int duration, string kind) => Add (new AZH { JP = number, OP = date, PM = duration, WT = kind });
	}

	/// <summary>The call log (calllog.csv: number, date, duration, type).</summary>
	public class CallLogSource : Store
	{
		internal CallLogSource (CBI device) : base (device)
		{
			GE = new Calls (this);
		}

		public Calls GE { get; }

		string DataFile => Path.Combine (Folder, "calllog.csv");

		internal override IEnumerable<IRecords> Lists => new IRecords [] { GE };

		protected override void Read ()
		{
			GE.Clear ();
			foreach (var r in PhoneFolder.ReadCsv (DataFile))
				GE.Add (new AZH { JP = r ["number"], OP = PhoneFolder.Date (r ["date"]), PM = int.TryParse (r ["duration"], out int d) ? d : 0, WT = r ["type"] }, true);
		}

		protected override void Write ()
		{
			PhoneFolder.WriteCsv (DataFile, new [] { "number", "date", "duration", "type" }, GE.Select (c => new [] { c.JP, PhoneFolder.Date (c.OP), c.PM.ToString (), c.WT }));
		}

		protected override void Erase ()
		{
			GE.Clear ();
		}
	}

	/// <summary>Kind of a message.</summary>
	public enum GEI { Text, Picture, Application }

	/// <summary>How a message was sent.</summary>
	public enum KEI { Normal, Shared, Converted }

	/// <summary>A conversation: BQ the people in it, TB its key, OP its date, HBB its messages.</summary>
	public class BEI : FWH
	{
		internal BEI (Store owner)
		{
			HBB = new Messages (owner);
		}

		public string [] BQ { get; internal set; }
		public object TB { get; internal set; }
		public DateTime OP { get; internal set; }
		public Messages HBB { get; }
	}

	/// <summary>A message: JP sender, MP text, NP kind, PP how it was sent, UP outgoing, OP date, LP read; FBB its attachments.</summary>
	public class EEI : FWH
	{
		internal EEI (Store owner)
		{
			FBB = new Attachments (owner);
		}

		public string JP { get; set; }
		public GEI NP { get; set; }
		public string MP { get; set; }
		public KEI PP { get; set; }
		public bool UP { get; set; }
		public DateTime OP { get; set; }
		public bool LP { get; set; }
		public Attachments FBB { get; }

		/// <summary>Reads the message's details (a folder phone has them all).</summary>
		public void GF ()
		{
		}
	}

	public class Messages : Records<EEI>
	{
		internal Messages (Store owner) : base (owner) { }
		public EEI I (GEI kind, string from, string text) => Add (new EEI (Owner) { NP = kind, JP = from, MP = text, OP = DateTime.Now });
	}

	/// <summary>The conversations of the phone.</summary>
	public class AEI : Records<BEI>
	{
		internal AEI (Store owner) : base (owner) { }

		public BEI I (object key, string [] people, DateTime date)
		{
			var t = Add (new BEI (Owner) { TB = key, BQ = people, OP = date });
			if (Owner.Device.SC.KU == TUD.AQ)
				t.FAB = IWH.ReadOnly;
			return t;
		}
	}

	/// <summary>Attachments of a message (files in messages/).</summary>
	public class Attachments : Records<MediaFile>
	{
		internal Attachments (Store owner) : base (owner) { }

		public HEI I (string title, string name, string type, MediaType kind)
		{
			return Add (new MediaFile (PhoneFolder.Free (Path.Combine (Owner.Folder, "messages"), PhoneFolder.Safe (name)), kind) { NB = type });
		}

		public void RN (HEI file)
		{
			Remove ((MediaFile)file);
			Owner.Dropped ((MediaFile)file);
		}
	}

	/// <summary>The messages store (messages.csv: thread, date, from, text, kind, outgoing, read, attachments).</summary>
	public class WDI : Store
	{
		internal WDI (CBI device) : base (device)
		{
			DBB = new AEI (this);
		}

		public AEI DBB { get; }

		public int PO => DBB.Sum (t => t.HBB.Count);

		string DataFile => Path.Combine (Folder, "messages.csv");

		internal override IEnumerable<IRecords> Lists => new IRecords [] { DBB }.Concat (DBB.SelectMany (t => new IRecords [] { t.HBB }.Concat (t.HBB.Select (m => (IRecords)m.FBB))));

		protected override void Read ()
		{
			DBB.Clear ();
			foreach (var r in PhoneFolder.ReadCsv (DataFile)) {
				string key = r ["thread"];
				var t = DBB.FirstOrDefault (x => (string)x.TB == key) ?? DBB.Add (new BEI (this) { TB = key, BQ = key.Split (';') }, true);
				if (Device.SC.KU == TUD.AQ)
					t.FAB = IWH.ReadOnly;
				var m = t.HBB.Add (new EEI (this) {
					OP = PhoneFolder.Date (r ["date"]), JP = r ["from"], MP = r ["text"], UP = r ["outgoing"] == "yes", LP = r ["read"] == "yes",
					NP = Enum.TryParse (r ["kind"], out GEI k) ? k : GEI.Text,
				}, true);
				if (m.OP > t.OP)
					t.OP = m.OP;
				foreach (string a in r ["attachments"].Split (';').Where (a => a.Length > 0))
					m.FBB.Add (new MediaFile (Path.Combine (Folder, a), MediaFile.Kind (a)) { NB = MediaFile.Mime (a) }, true);
			}
		}

		protected override void Write ()
		{
			var rows = from t in DBB from m in t.HBB
				select new [] { string.Join (";", t.BQ ?? new [] { t.TB?.ToString () }), PhoneFolder.Date (m.OP), m.JP, m.MP, m.NP.ToString (), m.UP ? "yes" : "no", m.LP ? "yes" : "no",
					string.Join (";", m.FBB.Where (f => File.Exists (f.Path)).Select (f => "messages/" + f.KB)) };
			PhoneFolder.WriteCsv (DataFile, new [] { "thread", "date", "from", "text", "kind", "outgoing", "read", "attachments" }, rows.ToList ());
		}

		protected override void Erase ()
		{
			foreach (var f in DBB.SelectMany (t => t.HBB).SelectMany (m => m.FBB))
				f.Delete ();
			DBB.Clear ();
		}

		internal override void Dropped (FWH item)
		{
			(item as MediaFile)?.Delete ();
		}
	}

	/// <summary>An app: WC id, XC name, ZC version, QB size, Title and MB (package name and extension), ED flags, FD hidden.</summary>
	public class HYH : FWH
	{
		[Flags]
		public enum F { None = 0, I = 4 }

		internal string Package;

		public string WC { get; internal set; }
		public string XC { get; internal set; }
		public string ZC { get; internal set; }
		public string Title { get; internal set; }
		public string MB { get; internal set; }
		public long QB { get; internal set; }
		public F ED { get; internal set; }
		public bool FD { get; internal set; }

		protected override void CopyFrom (FWH source)
		{
			var s = (HYH)source;
			WC = s.WC; XC = s.XC; ZC = s.ZC; Title = s.Title; MB = s.MB; ED = s.ED; FD = s.FD;
		}

		/// <summary>Reads the package's size.</summary>
		public void GF ()
		{
			if (File.Exists (Package))
				QB = new FileInfo (Package).Length;
		}

		/// <summary>Installs the app from the source's package.</summary>
		public AGK GB (NTB source, JYH options, KYH location, SyncCompletedHandler completed, object state)
		{
			return BGK.Run (this, op => {
				var from = (HYH)source.Source;
				if (!File.Exists (from.Package))
					return IHK.Z;
				Package = PhoneFolder.Free (Path.Combine (Owner.Folder, "apps"), Path.GetFileName (from.Package));
				Media.Copy (from.Package, Package, op);
				CopyFrom (from);
				GF ();
				return IHK.I;
			}, completed, state);
		}

		/// <summary>Removes a failed installation.</summary>
		public void AAB ()
		{
			if (File.Exists (Package))
				File.Delete (Package);
			((AppSource)Owner).MS.Remove (this);
		}
	}

	public enum JYH { None }

	public enum KYH { I }

	public class GYH : Records<HYH>
	{
		internal GYH (Store owner) : base (owner) { }

		public new HGK BB => HGK.B;

		public HYH I (string path) => Add (new HYH { Package = Path.Combine (Owner.Folder, "apps", PhoneFolder.Safe (path)) });
	}

	/// <summary>The apps (apps.csv: id, name, version, file, system; packages in apps/).</summary>
	public class AppSource : Store
	{
		internal AppSource (CBI device) : base (device)
		{
			MS = new GYH (this);
		}

		public GYH MS { get; }

		public EXH IC => EXH.Apps;

		string DataFile => Path.Combine (Folder, "apps.csv");

		internal override IEnumerable<IRecords> Lists => new IRecords [] { MS };

		protected override void Read ()
		{
			MS.Clear ();
			foreach (var r in PhoneFolder.ReadCsv (DataFile)) {
				string package = Path.Combine (Folder, "apps", r ["file"]);
				var a = MS.Add (new HYH { WC = r ["id"], XC = r ["name"], ZC = r ["version"], Title = Path.GetFileNameWithoutExtension (package), MB = Path.GetExtension (package).TrimStart ('.'), Package = package, ED = r ["system"] == "yes" ? HYH.F.I : HYH.F.None }, true);
				a.GF ();
			}
		}

		protected override void Write ()
		{
			PhoneFolder.WriteCsv (DataFile, new [] { "id", "name", "version", "file", "system" },
				MS.Where (a => File.Exists (a.Package)).Select (a => new [] { a.WC, a.XC, a.ZC, Path.GetFileName (a.Package), (a.ED & HYH.F.I) != 0 ? "yes" : "no" }).ToList ());
		}

		protected override void Erase ()
		{
			foreach (HYH a in MS.Where (a => (a.ED & HYH.F.I) == 0).ToList ()) {
				if (File.Exists (a.Package))
					File.Delete (a.Package);
				MS.Remove (a);
			}
		}

		internal override void Dropped (FWH item)
		{
			var a = (HYH)item;
			if (File.Exists (a.Package))
				File.Delete (a.Package);
		}
	}
}
