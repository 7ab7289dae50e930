// Stand-in for the server cluster and the network proxy, written for this project.
using System;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Stub.Server
{
	/// <summary>An entity (contact, business...) of the server's XML file.</summary>
	public class EntityItem : IEntityItem
	{
		public EntityItem(EntityType entityType, Guid id, string name)
		{
			EntityType = entityType;
			Id = id;
			Name = name;
		}

		public EntityType EntityType { get; }
		public Guid Id { get; }
		public string Name { get; }
	}
}
