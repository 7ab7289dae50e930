/*
 * Enums and argument objects that modules pass over the message bus, plus the recording row item.
 * Each argument class stores its constructor values in properties with private setters, and
 * NewRecordingEventArgs is the one with public setters. Workers raise ItemUpdatedEventArgs and
 * UnreadCountEventArgs on the default module. NewRecordingEventArgs implements ITreeListItem, so
 * the generic list can key its rows by UID and workers can change IsRead and BinaryFilePath on it
 * directly.
 */
using System;
using System.Collections.Generic;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Framework.Default.Types;
using PELDEBEX.Client.Framework.Main.NewItemPanel;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.Library.FormLibrary;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Client.Framework.Default.Types
{
	public enum ConnectionStatus { Connected, Disconnected, Connecting }

	/// <summary>
	/// Of these kinds, the shown workers raise Comment after a comment edit and ReadUnread after
	/// read states are stored.
	/// </summary>
	public enum ItemUpdatedType { Comment, Binary, KnownUnknown, ReadUnread }
}

namespace PELDEBEX.Client.Framework.Default.EventArgs
{
	public class ConnectionStatusEventArgs : System.EventArgs
	{
		public ConnectionStatusEventArgs(ConnectionStatus connected, frmProgress frmProgress)
		{
			Connected = connected;
			FrmProgress = frmProgress;
		}

		/// <summary>
		/// Holds one of three ConnectionStatus values rather than a true or false flag.
		/// </summary>
		public ConnectionStatus Connected { get; private set; }
		/// <summary>The host's progress form while it logs in again; may be null.</summary>
		public frmProgress FrmProgress { get; private set; }
	}

	/// <summary>
	/// BaseWorker builds this with a new List copied from its input, so Args keeps the items as
	/// they stood when raised, while the items themselves stay shared with the tree list.
	/// </summary>
	public class ItemUpdatedEventArgs<T> : System.EventArgs
	{
		public ItemUpdatedEventArgs(ItemUpdatedType type, IList<T> args)
		{
			Type = type;
			Args = args;
		}

		public ItemUpdatedType Type { get; private set; }
		public IList<T> Args { get; private set; }
	}

	/// <summary>
	/// The number of unread items of a type, raised on the default module as it changes.
	/// </summary>
	public class UnreadCountEventArgs : System.EventArgs
	{
		/// <summary>
		/// CountWorker raises this only when the unread count differs from its last value, counting
		/// the items whose IsRead is false.
		/// </summary>
		public UnreadCountEventArgs(ItemType itemType, int count)
		{
			ItemType = itemType;
			Count = count;
		}

		public ItemType ItemType { get; private set; }
		public int Count { get; private set; }
	}
}

namespace PELDEBEX.Client.Framework.Background.Types
{
	public enum RequestType { DownloadBinary }
}

namespace PELDEBEX.Client.Framework.Background
{
	using PELDEBEX.Client.Framework.Background.Types;

	/// <summary>
	/// A job for the background manager.
	/// </summary>
	public class RequestInfo
	{
		/// <summary>
		/// Owner, Tag and Args are untyped, so their meaning lies with whoever builds the request
		/// and whoever handles it.
		/// </summary>
		public RequestInfo(object owner, RequestType requestType, ItemType itemType, Guid itemId, object tag, object args)
		{
			Owner = owner;
			RequestType = requestType;
			ItemType = itemType;
			ItemId = itemId;
			Tag = tag;
			Args = args;
		}

		public object Owner { get; private set; }
		public RequestType RequestType { get; private set; }
		public ItemType ItemType { get; private set; }
		public Guid ItemId { get; private set; }
		public object Tag { get; private set; }
		public object Args { get; private set; }
	}
}

namespace PELDEBEX.Client.Framework.Background.EventArgs
{
	public class RequestEventArgs : System.EventArgs
	{
		public RequestEventArgs(List<RequestInfo> requests)
		{
			// The caller's list is kept as given, not copied.
			Requests = requests;
		}

		public List<RequestInfo> Requests { get; private set; }
	}
}

namespace PELDEBEX.Client.Framework.Main.NewItemPanel
{
	public enum TabPage { Recording }
}

namespace PELDEBEX.Client.Framework.Main.PreviewPanel.EventArgs
{
	public class ShowTabPageEventArgs : System.EventArgs
	{
		public ShowTabPageEventArgs(TabPage type)
		{
			Type = type;
		}

		public TabPage Type { get; private set; }
	}
}

namespace PELDEBEX.Client.Framework.Main.BusinessPanel.EventArgs
{
	public class SelectItemsArgs : System.EventArgs
	{
		public SelectItemsArgs(EntityType entityType, IEntityItem[] items)
		{
			EntityType = entityType;
			Items = items;
		}

		public EntityType EntityType { get; private set; }
		public IEntityItem[] Items { get; private set; }
	}
}

namespace PELDEBEX.Client.Framework.Business
{
	/// <summary>
	/// CommonDB looks the entity up on the server by this pair of EntityType and Id.
	/// </summary>
	public class EntityBase
	{
		public EntityBase(EntityType entityType, Guid id)
		{
			EntityType = entityType;
			Id = id;
		}

		public EntityType EntityType { get; private set; }
		public Guid Id { get; private set; }
	}
}

namespace PELDEBEX.Client.Framework.Recording.Action.EventArgs
{
	using PELDEBEX.ServerCluster.Recording;

	/// <summary>
	/// A recording as the signed-in user has it: the list's row item and the bus's event args.
	/// </summary>
	[Serializable]
	public class NewRecordingEventArgs : System.EventArgs, ITreeListItem
	{
		/// <summary>
		/// BinaryFilePath is not set here; it stays null until a download worker stores the local
		/// file.
		/// </summary>
		public NewRecordingEventArgs(Recording recording, ItemDirection direction, bool isKnown, bool isRead, DateTime timestamp)
		{
			Recording = recording;
			Direction = direction;
			IsKnown = isKnown;
			IsRead = isRead;
			Timestamp = timestamp;
		}

		/// <summary>
		/// Recording must not be null, since ItemId, UID and CommentId all read through it.
		/// </summary>
		public Recording Recording { get; set; }
		public ItemDirection Direction { get; private set; }
		public DateTime Timestamp { get; private set; }
		public bool IsKnown { get; set; }
		public bool IsRead { get; set; }
		/// <summary>The local file once the recording is downloaded.</summary>
		public string BinaryFilePath { get; set; }

		public Guid ItemId
		{
			get { return Recording.Id; }
		}

		public string UID
		{
			// The tree list keys its nodes by this string, so LoadWorker finds a recording already
			// shown and updates its row instead of adding a second one.
			get { return ItemId.ToString(); }
		}

		/// <summary>Recordings are listed flat: no parent.</summary>
		public string ParentID
		{
			// The tree list hides the UID, ParentID and ImageIndex columns, so these values never
			// show as columns.
			get { return string.Empty; }
		}

		/// <summary>The icon comes from the row's image column, not from an index.</summary>
		public int ImageIndex
		{
			get { return -1; }
		}

		public Guid CommentId
		{
			get { return Recording.CommentId; }
			// The setter writes into the Recording object itself, so every holder of that same
			// Recording sees the new comment id.
			set { Recording.CommentId = value; }
		}
	}
}

namespace PELDEBEX.Client.Framework.Recording.Action.DragItems
{
	using System;
	using PELDEBEX.Client.Framework.Recording.Action.EventArgs;

	/// <summary>
	/// Recordings copied or dragged out of a module.
	/// </summary>
	[Serializable]
	public class RecordingDragItem
	{
		public RecordingDragItem(string moduleName, NewRecordingEventArgs[] items)
		{
			ModuleName = moduleName;
			Items = items;
		}

		/// <summary>
		/// Names the module the copied or dragged recordings came from.
		/// </summary>
		public string ModuleName { get; private set; }
		public NewRecordingEventArgs[] Items { get; private set; }
	}
}

namespace PELDEBEX.Client.Framework.Recording.Viewer.EventArgs
{
	public class MediaPlayingArgs : System.EventArgs
	{
		public MediaPlayingArgs(string url)
		{
			Url = url;
		}

		public string Url { get; private set; }
	}

	public class LoadRecordingEventArgs : System.EventArgs
	{
		public LoadRecordingEventArgs(string path)
		{
			Path = path;
		}

		public string Path { get; private set; }
	}

	public class LoadingRecordingEventArgs : System.EventArgs
	{
		public LoadingRecordingEventArgs(string name, DateTime endTime, long total, long current)
		{
			Name = name;
			EndTime = endTime;
			Total = total;
			Current = current;
		}

		public string Name { get; private set; }
		public DateTime EndTime { get; private set; }
		public long Total { get; private set; }
		public long Current { get; private set; }
	}
}
