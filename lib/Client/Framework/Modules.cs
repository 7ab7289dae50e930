using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using PELDEBEX.Client.Framework.Attributes;

namespace PELDEBEX.Client.Framework
{
	/// <summary>
	/// Handler of a bus event or of an action a module supports.
	/// </summary>
	public delegate EventArgs ModuleEventHandler(string key, object sender, EventArgs e);

	/// <summary>
	/// One module on the client's message bus: the actions it performs for others and the events
	/// it raises to its subscribers.
	/// </summary>
	public class ModuleInfo
	{
		private readonly Dictionary<string, ModuleEventHandler> m_actions = new Dictionary<string, ModuleEventHandler>();
		private readonly Dictionary<string, List<ModuleEventHandler>> m_events = new Dictionary<string, List<ModuleEventHandler>>();

		/// <summary>
		/// The module instance that performs the actions; each module runs once here.
		/// </summary>
		public ModuleInfo PrimaryModule
		{
			get { return this; }
		}

		public void AddSupportedAction(string key, ModuleEventHandler handler)
		{
			lock (m_actions) m_actions[key] = handler;
		}

		/// <summary>
		/// Calls the handler registered for key; nothing happens when there is none.
		/// </summary>
		public EventArgs PerformAction(string key, object sender, EventArgs e)
		{
			ModuleEventHandler handler;
			lock (m_actions) m_actions.TryGetValue(key, out handler);
			return handler == null ? null : handler(key, sender, e);
		}

		public void AddSupportedEvent(string key, ModuleEventHandler handler)
		{
			lock (m_events)
			{
				if (!m_events.ContainsKey(key)) m_events[key] = new List<ModuleEventHandler>();
				m_events[key].Add(handler);
			}
		}

		public void RemoveSupportedEvent(string key, ModuleEventHandler handler)
		{
			lock (m_events)
				if (m_events.ContainsKey(key)) m_events[key].Remove(handler);
		}

		/// <summary>
		/// Raises the event to every handler subscribed to key.
		/// </summary>
		public void RaiseEvent(string key, object sender, EventArgs e)
		{
			List<ModuleEventHandler> handlers;
			lock (m_events)
			{
				if (!m_events.ContainsKey(key)) return;
				handlers = new List<ModuleEventHandler>(m_events[key]);
			}
			foreach (ModuleEventHandler handler in handlers) handler(key, sender, e);
		}
	}

	/// <summary>
	/// All modules of the client by name; the default module carries the events every panel shares.
	/// </summary>
	public class ModuleInfoCollection
	{
		private static readonly ModuleInfoCollection m_instance = new ModuleInfoCollection();
		private readonly Dictionary<string, ModuleInfo> m_modules = new Dictionary<string, ModuleInfo>();

		public static ModuleInfoCollection InstanceOf()
		{
			return m_instance;
		}

		public static ModuleInfo DefaultModule
		{
			get { return m_instance["Default"]; }
		}

		public ModuleInfo this[string moduleName]
		{
			get
			{
				lock (m_modules)
				{
					if (!m_modules.ContainsKey(moduleName)) m_modules[moduleName] = new ModuleInfo();
					return m_modules[moduleName];
				}
			}
		}

		/// <summary>
		/// Creates the module whose ModuleAttribute carries the name, looking in the loaded
		/// assemblies and then in the assemblies beside the program.
		/// </summary>
		public static Control CreateModule(string moduleName)
		{
			var assemblies = new List<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
			foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
			{
				try { assemblies.Add(Assembly.LoadFrom(file)); }
				catch (BadImageFormatException) { }
			}
			foreach (Assembly assembly in assemblies)
			{
				Type[] types;
				try { types = assembly.GetTypes(); }
				catch (ReflectionTypeLoadException) { continue; }
				foreach (Type type in types)
				{
					var attribute = (ModuleAttribute)Attribute.GetCustomAttribute(type, typeof(ModuleAttribute));
					if (attribute != null && attribute.Name == moduleName) return (Control)Activator.CreateInstance(type);
				}
			}
			throw new ArgumentException(string.Format("No module named '{0}'.", moduleName));
		}
	}

	public static class Actions
	{
		public static EventArgs PerformAction(string moduleName, string key, object sender, EventArgs e)
		{
			return ModuleInfoCollection.InstanceOf()[moduleName].PrimaryModule.PerformAction(key, sender, e);
		}
	}

	/// <summary>
	/// Subscriptions of a control to the events that other modules raise.
	/// </summary>
	public class ModuleEvents
	{
		public void AddSupportedEvent(string moduleName, string key, ModuleEventHandler handler)
		{
			ModuleInfoCollection.InstanceOf()[moduleName].AddSupportedEvent(key, handler);
		}

		public void RemoveSupportedEvent(string moduleName, string key, ModuleEventHandler handler)
		{
			ModuleInfoCollection.InstanceOf()[moduleName].RemoveSupportedEvent(key, handler);
		}
	}

	/// <summary>
	/// Base of the client's module controls.
	/// </summary>
	public class BaseUserControl : UserControl
	{
		private readonly ModuleEvents m_events = new ModuleEvents();

		/// <summary>
		/// Raised once, after the control's first complete paint.
		/// </summary>
		public event EventHandler FullyPainted;

		protected new ModuleEvents Events
		{
			get { return m_events; }
		}

		public virtual void RegisterHandlers() { }

		/// <summary>
		/// Called when the control is disposed, to remove its bus handlers.
		/// </summary>
		protected virtual void DisposeModule() { }

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			BeginInvoke((MethodInvoker)delegate
			{
				Update();
				if (FullyPainted != null) FullyPainted(this, EventArgs.Empty);
			});
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) DisposeModule();
			base.Dispose(disposing);
		}
	}
}

namespace PELDEBEX.Client.Framework.Attributes
{
	/// <summary>
	/// Names the module a control class is.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class ModuleAttribute : Attribute
	{
		public ModuleAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}
}
