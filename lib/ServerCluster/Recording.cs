using System;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.ServerCluster.Recording
{
	public enum RecordingType { Recording, PhoneCall, Voicemail }

	[Serializable]
	public class Recording
	{
		public Recording() { }

		public Recording(Recording other)
		{
			Id = other.Id;
			Name = other.Name;
			TypeEnum = other.TypeEnum;
			StartTime = other.StartTime;
			EndTime = other.EndTime;
			Duration = other.Duration;
			CommentId = other.CommentId;
			TempLoc = other.TempLoc;
		}

		public Guid Id { get; set; }
		public string Name { get; set; }
		public RecordingType TypeEnum { get; set; }
		public DateTime StartTime { get; set; }
		public DateTime EndTime { get; set; }
		/// <summary>Length in seconds.</summary>
		public int Duration { get; set; }
		/// <summary>The user's comment on the recording; Guid.Empty while there is none.</summary>
		public Guid CommentId { get; set; }
		/// <summary>Local file the recording was last read into.</summary>
		public string TempLoc { get; set; }
	}

	/// <summary>
	/// A recording with one user's own state of it.
	/// </summary>
	public class RecordingUser : Recording
	{
		public ItemDirection ItemNewDirection { get; set; }
		public bool ItemNewIsKnown { get; set; }
		public bool ItemNewIsRead { get; set; }
		public DateTime ItemNewTimestamp { get; set; }
	}
}
