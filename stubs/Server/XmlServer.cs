// Stand-in for the server cluster and the network proxy, written for this project.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.License;
using PELDEBEX.ServerCluster.Recording;

namespace PELDEBEX.Stub.Server
{
	/// <summary>The server in-process: data from one XML file, changes kept in memory only.</summary>
	public class XmlServer : IClientImpl, IRecordingDB, IItemRelationDB, IItemNewDB, IEntityDB, ILicenseDB, IUserDB
	{
		// One user's own state of one recording.
		class State
		{
			public Guid User, Rec, CommentId;
			public ItemDirection Dir;
			public bool Known, Read;
			public DateTime Time;
			public string Comment;
		}

		readonly object m_Lock = new object();
		readonly Dictionary<Guid, Recording> m_Recs = new Dictionary<Guid, Recording>();
		readonly Dictionary<Guid, string> m_Files = new Dictionary<Guid, string>();
		readonly List<State> m_States = new List<State>();
		readonly List<XElement> m_Users, m_Entities, m_Relations;
		volatile bool m_Cancel;

		public XmlServer(string xmlPath)
		{
			var root = XDocument.Load(xmlPath).Root;
			var dir = Path.GetDirectoryName(Path.GetFullPath(xmlPath));
			m_Users = root.Elements("user").ToList();
			m_Entities = root.Elements("entity").ToList();
			m_Relations = root.Elements("relation").ToList();
			foreach (var x in root.Elements("recording"))
			{
				var r = new Recording { Id = G(x, "id"), Name = A(x, "name"), TypeEnum = E<RecordingType>(x, "type"),
					StartTime = Utc(x, "start"), EndTime = Utc(x, "end"), Duration = int.Parse(A(x, "duration")) };
				m_Recs[r.Id] = r;
				m_Files[r.Id] = Path.Combine(dir, A(x, "file"));
			}
			foreach (var x in root.Elements("state"))
			{
				var c = A(x, "comment");
				m_States.Add(new State { User = G(x, "user"), Rec = Rec(G(x, "recording")).Id, Dir = E<ItemDirection>(x, "direction"),
					Known = B(x, "known"), Read = B(x, "read"), Time = Utc(x, "timestamp"), Comment = c, CommentId = c == "" ? Guid.Empty : Guid.NewGuid() });
			}
		}

		public IRecordingDB RecordingDB => this;
		public IItemRelationDB ItemRelationDB => this;
		public IItemNewDB ItemNewDB => this;
		public IEntityDB EntityDB => this;
		public ILicenseDB LicenseDB => this;
		public IUserDB UserDB => this;

		public event FileTransferEventHandler OnProgress;

		/// <summary>Milliseconds Read waits after each chunk, standing for network latency.</summary>
		public int ChunkDelayMs { get; set; }

		/// <summary>The id of the user with that name (case ignored), to sign in.</summary>
		public Guid FindUser(string name)
		{
			var u = m_Users.FirstOrDefault(x => string.Equals(A(x, "name"), name, StringComparison.OrdinalIgnoreCase));
			if (u == null) throw new ArgumentException("The server has no user named '" + name + "'.", nameof(name));
			return G(u, "id");
		}

		/// <summary>Stands in for the recorder delivering a new recording (file path kept as given) to a user, unread.</summary>
		public RecordingUser AddRecording(Guid userId, Recording recording, string file, ItemDirection direction, bool isKnown)
		{
			lock (m_Lock)
			{
				var r = new Recording(recording) { CommentId = Guid.Empty, TempLoc = null };
				if (r.Id == Guid.Empty) r.Id = Guid.NewGuid();
				m_Recs[r.Id] = r;
				m_Files[r.Id] = file;
				m_States.RemoveAll(s => s.User == userId && s.Rec == r.Id);
				var st = new State { User = userId, Rec = r.Id, Dir = direction, Known = isKnown, Time = DateTime.UtcNow };
				m_States.Add(st);
				return ToUser(st);
			}
		}

		public Recording Read(Guid id)
		{
			m_Cancel = false;
			Recording r;
			string src;
			lock (m_Lock)
			{
				r = new Recording(Rec(id));
				src = m_Files[id];
			}
			if (!File.Exists(src)) throw new FileNotFoundException("The file of recording '" + r.Name + "' is missing.", src);
			r.TempLoc = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + Path.GetExtension(src));
			try
			{
				using (var i = File.OpenRead(src))
				using (var o = File.Create(r.TempLoc))
				{
					var buf = new byte[8192];
					long done = 0;
					int n;
					while ((n = i.Read(buf, 0, buf.Length)) > 0)
					{
						o.Write(buf, 0, n);
						done += n;
						OnProgress?.Invoke(this, new FileTransferEventArgs(done, i.Length, "Downloading '" + r.Name + "'..."));
						if (ChunkDelayMs > 0) Thread.Sleep(ChunkDelayMs);
						if (m_Cancel) throw new OperationCanceledException("The download of '" + r.Name + "' was cancelled.");
					}
				}
			}
			catch
			{
				File.Delete(r.TempLoc);
				throw;
			}
			return r;
		}

		public IList<RecordingUser> ReadAll(Guid userId, DateTime from)
		{
			if (from.Kind == DateTimeKind.Local) from = from.ToUniversalTime();
			lock (m_Lock) return m_States.Where(s => s.User == userId && s.Time >= from).OrderBy(s => s.Time).Select(ToUser).ToList();
		}

		public Recording Update(Recording recording, ItemNew itemNew)
		{
			lock (m_Lock) return new Recording(Rec(recording.Id)) { CommentId = Store(itemNew.UserId, recording.Id, itemNew).CommentId };
		}

		public void CancelFileUpload() => m_Cancel = true;

		public IList<ItemRelation> ListAll(Guid userId, ItemType itemType, Guid itemId) =>
			Relations(itemId, x => G(x, "user") == userId && !B(x, "shared"));

		public IList<ItemRelation> ListAllShared(Guid userId, ItemType itemType, Guid itemId) => Relations(itemId, x => B(x, "shared"));

		public ItemNew Read(Guid userId, ItemType itemType, Guid itemId)
		{
			lock (m_Lock)
			{
				var s = Find(userId, itemId);
				return s == null ? null : new ItemNew { UserId = userId, ItemType = itemType, ItemId = itemId, Direction = s.Dir,
					IsKnown = s.Known, IsRead = s.Read, Timestamp = s.Time, Comment = s.Comment };
			}
		}

		public void Update(ItemNew itemNew)
		{
			lock (m_Lock) Store(itemNew.UserId, itemNew.ItemId, itemNew);
		}

		public void Remove(Guid userId, ItemType itemType, Guid itemId)
		{
			lock (m_Lock) m_States.RemoveAll(s => s.User == userId && s.Rec == itemId);
		}

		public IEntityItem Read(EntityType entityType, Guid id)
		{
			var x = m_Entities.FirstOrDefault(e => G(e, "id") == id && E<EntityType>(e, "type") == entityType);
			return x == null ? null : new EntityItem(entityType, id, A(x, "name"));
		}

		/// <summary>This stand-in has no licence: every feature is refused.</summary>
		public bool IsEnabled(ClientFeatureType feature) => false;

		public bool IsAllowed(Guid userId, Permission permission) =>
			m_Users.Any(x => G(x, "id") == userId && A(x, "permissions").Split(',').Any(p => p.Trim() == permission.ToString()));

		// Stores the user's state of a recording, under the lock.
		State Store(Guid userId, Guid recId, ItemNew n)
		{
			Rec(recId);
			var s = Find(userId, recId);
			if (s == null) m_States.Add(s = new State { User = userId, Rec = recId });
			s.Dir = n.Direction;
			s.Known = n.IsKnown;
			s.Read = n.IsRead;
			s.Comment = n.Comment;
			s.Time = DateTime.UtcNow;
			s.CommentId = string.IsNullOrEmpty(n.Comment) ? Guid.Empty : s.CommentId == Guid.Empty ? Guid.NewGuid() : s.CommentId;
			return s;
		}

		State Find(Guid userId, Guid recId) => m_States.FirstOrDefault(s => s.User == userId && s.Rec == recId);

		Recording Rec(Guid id) => m_Recs.TryGetValue(id, out var r) ? r : throw new ArgumentException("The server has no recording " + id + ".");

		RecordingUser ToUser(State s)
		{
			var r = Rec(s.Rec);
			return new RecordingUser { Id = r.Id, Name = r.Name, TypeEnum = r.TypeEnum, StartTime = r.StartTime, EndTime = r.EndTime,
				Duration = r.Duration, CommentId = s.CommentId, ItemNewDirection = s.Dir, ItemNewIsKnown = s.Known, ItemNewIsRead = s.Read,
				ItemNewTimestamp = s.Time };
		}

		List<ItemRelation> Relations(Guid itemId, Func<XElement, bool> which) => m_Relations.Where(x => G(x, "recording") == itemId && which(x))
			.Select(x => new ItemRelation { UserId = G(x, "user"), ItemType = ItemType.Recording, ItemId = itemId,
				Direction = E<ItemDirection>(x, "direction"), LeftId = G(x, "entity"), LeftType = E<EntityType>(Entity(G(x, "entity")), "type"),
				IsShared = B(x, "shared") }).ToList();

		XElement Entity(Guid id) => m_Entities.FirstOrDefault(e => G(e, "id") == id) ?? throw new InvalidDataException("The server has no entity " + id + ".");

		// Attribute readers: text ("" if absent), Guid, enum name, UTC time, boolean.
		static string A(XElement x, string n) => (string)x.Attribute(n) ?? "";
		static Guid G(XElement x, string n) => Guid.Parse(A(x, n));
		static T E<T>(XElement x, string n) => (T)Enum.Parse(typeof(T), A(x, n));
		static DateTime Utc(XElement x, string n) => XmlConvert.ToDateTime(A(x, n), XmlDateTimeSerializationMode.Utc);
		static bool B(XElement x, string n) => bool.TryParse(A(x, n), out var b) && b;
	}
}
