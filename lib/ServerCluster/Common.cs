using System;

namespace PELDEBEX.ServerCluster.Common
{
	public enum ItemType { Recording }

	public enum ItemDirection { Incoming, Outgoing }

	public enum EntityType { Business, Contact, Client, CalendarItem }

	/// <summary>
	/// Links an entity (the left side) to an item of a user's, in one direction.
	/// </summary>
	public class ItemRelation
	{
		public Guid UserId { get; set; }
		public ItemType ItemType { get; set; }
		public Guid ItemId { get; set; }
		public ItemDirection Direction { get; set; }
		public EntityType LeftType { get; set; }
		public Guid LeftId { get; set; }
		public bool IsShared { get; set; }
	}

	/// <summary>
	/// A user's own state of one item.
	/// </summary>
	public class ItemNew
	{
		public Guid UserId { get; set; }
		public ItemType ItemType { get; set; }
		public Guid ItemId { get; set; }
		public ItemDirection Direction { get; set; }
		public bool IsKnown { get; set; }
		public bool IsRead { get; set; }
		public DateTime Timestamp { get; set; }
		public string Comment { get; set; }
	}

	public class FileTransferEventArgs : EventArgs
	{
		public FileTransferEventArgs(long bytesTransferred, long bytesTotal, string message)
		{
			BytesTransferred = bytesTransferred;
			BytesTotal = bytesTotal;
			Message = message;
		}

		public long BytesTransferred { get; private set; }
		public long BytesTotal { get; private set; }
		public string Message { get; private set; }
	}
}
