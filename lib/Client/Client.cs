using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.ServerCluster.License;

namespace PELDEBEX.Client.Global
{
	/// <summary>
	/// The client's state, set by the host at start.
	/// </summary>
	public static class Global
	{
		public static Form FrmMain { get; set; }
		public static Guid LoginUserId { get; set; }
		public static bool IsFinishedLoading { get; set; }

		/// <summary>
		/// Licence check: whether the server's licence allows the feature.
		/// </summary>
		public static bool IsEnabled(ClientFeatureType feature)
		{
			return ServerProvider.Server.LicenseDB.IsEnabled(feature);
		}
	}
}

namespace PELDEBEX.Client.Config
{
	public static class Administration
	{
		/// <summary>
		/// Whether the signed-in user holds the permission on the server.
		/// </summary>
		public static bool IsAllowed(Permission permission)
		{
			return ServerProvider.Server.UserDB.IsAllowed(Global.Global.LoginUserId, permission);
		}
	}
}

namespace PELDEBEX.Client.Config.ClientPrompt
{
	public static class Prompt
	{
		private static int m_logItemsConfirmDelete = 2;

		/// <summary>
		/// From how many selected items on a delete asks first.
		/// </summary>
		public static int LogItemsConfirmDelete
		{
			get { return m_logItemsConfirmDelete; }
			set { m_logItemsConfirmDelete = value; }
		}
	}
}

namespace PELDEBEX.Client.Language
{
	public delegate void LanguageChangedHandler(object sender, string newLanguage);

	/// <summary>
	/// The user interface's strings, from the current language's file (key=value lines) in
	/// the Language folder beside the program.
	/// </summary>
	public static class LanguageService
	{
		private static string m_folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Language");
		private static string m_language = "English";
		private static Dictionary<string, string> m_strings;

		public static event LanguageChangedHandler OnLanguageChanged;

		public static string Language
		{
			get { return m_language; }
		}

		/// <summary>
		/// The string for key in the current language; the key itself when the file lacks it.
		/// </summary>
		public static string GetString(string key)
		{
			if (m_strings == null) m_strings = Load(m_language);
			string text;
			return m_strings.TryGetValue(key, out text) ? text : key;
		}

		public static void ChangeLanguage(string language)
		{
			m_strings = Load(language);
			m_language = language;
			if (OnLanguageChanged != null) OnLanguageChanged(null, language);
		}

		private static Dictionary<string, string> Load(string language)
		{
			var strings = new Dictionary<string, string>();
			foreach (string line in File.ReadAllLines(Path.Combine(m_folder, language + ".lang")))
			{
				int index = line.IndexOf('=');
				if (index > 0 && !line.StartsWith("#")) strings[line.Substring(0, index).Trim()] = line.Substring(index + 1).Trim();
			}
			return strings;
		}
	}
}

namespace PELDEBEX.Client.Icon
{
	/// <summary>
	/// The client's icons by name. The images are blank 16x16 placeholders.
	/// </summary>
	public static class ControlIconList
	{
		public const int Play = 0, Remove = 1, Known = 2, Unknown = 3, Copy = 4, Find = 5, Comment = 6, Recording = 7,
			RecordingComment = 8, PhoneCallList = 9, PhoneCallComment = 10, VoicemailList = 11, VoicemailComment = 12, File = 13;

		private static ImageList m_imageList;

		public static ImageList ImageList
		{
			get
			{
				if (m_imageList == null)
				{
					m_imageList = new ImageList { ImageSize = new Size(16, 16) };
					for (int i = 0; i <= File; i++) m_imageList.Images.Add(new Bitmap(16, 16));
				}
				return m_imageList;
			}
		}
	}
}

namespace PELDEBEX.Client.Access.Cache.Shared
{
	public static class CommonDB
	{
		/// <summary>
		/// The entity's item, read through the server; null when the server has none.
		/// </summary>
		public static IEntityItem GetEntityItem(EntityBase entity)
		{
			return ServerProvider.Server.EntityDB.Read(entity.EntityType, entity.Id);
		}
	}
}

namespace PELDEBEX.Library.CommonLibrary
{
	public static class Format
	{
		/// <summary>
		/// m:ss, or h:mm:ss from an hour on; 125 seconds give 2:05.
		/// </summary>
		public static string formatDuration(TimeSpan duration)
		{
			if (duration.TotalHours >= 1)
				return string.Format("{0}:{1:00}:{2:00}", (int)duration.TotalHours, duration.Minutes, duration.Seconds);
			return string.Format("{0}:{1:00}", duration.Minutes, duration.Seconds);
		}
	}

	public static class Disk
	{
		/// <summary>
		/// Whether path names an existing file.
		/// </summary>
		public static bool IsValidFile(string path)
		{
			return !string.IsNullOrEmpty(path) && File.Exists(path);
		}
	}
}
