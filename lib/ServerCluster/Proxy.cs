using System;
using System.Collections.Generic;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.License;
using PELDEBEX.ServerCluster.Recording;

namespace PELDEBEX.Client.Access.Proxy
{
	/// <summary>
	/// The connection to the server cluster the client works with; set once at start.
	/// </summary>
	public static class ServerProvider
	{
		public static IClientImpl Server { get; set; }
	}

	public interface IClientImpl
	{
		IRecordingDB RecordingDB { get; }
		IItemRelationDB ItemRelationDB { get; }
		IItemNewDB ItemNewDB { get; }
		IEntityDB EntityDB { get; }
		ILicenseDB LicenseDB { get; }
		IUserDB UserDB { get; }
	}

	public delegate void FileTransferEventHandler(object sender, FileTransferEventArgs args);

	public interface IRecordingDB
	{
		/// <summary>Raised after each chunk that Read transfers.</summary>
		event FileTransferEventHandler OnProgress;
		/// <summary>Downloads the recording's file into a new local file, named by TempLoc.</summary>
		Recording Read(Guid id);
		/// <summary>The user's recordings whose state changed at or after from.</summary>
		IList<RecordingUser> ReadAll(Guid userId, DateTime from);
		/// <summary>Stores the user's state of the recording, comment included.</summary>
		Recording Update(Recording recording, ItemNew itemNew);
		/// <summary>Stops the Read in progress, which then throws.</summary>
		void CancelFileUpload();
	}

	public interface IItemRelationDB
	{
		IList<ItemRelation> ListAll(Guid userId, ItemType itemType, Guid itemId);
		IList<ItemRelation> ListAllShared(Guid userId, ItemType itemType, Guid itemId);
	}

	/// <summary>
	/// Each user's own state of the items they have.
	/// </summary>
	public interface IItemNewDB
	{
		ItemNew Read(Guid userId, ItemType itemType, Guid itemId);
		void Update(ItemNew itemNew);
		/// <summary>Removes the item from the user's items.</summary>
		void Remove(Guid userId, ItemType itemType, Guid itemId);
	}

	public interface IEntityDB
	{
		IEntityItem Read(EntityType entityType, Guid id);
	}

	public interface ILicenseDB
	{
		bool IsEnabled(ClientFeatureType feature);
	}

	public interface IUserDB
	{
		bool IsAllowed(Guid userId, Permission permission);
	}
}

namespace PELDEBEX.Client.Framework.Business
{
	public interface IEntityItem
	{
		EntityType EntityType { get; }
		Guid Id { get; }
		string Name { get; }
	}
}
