// Stands in for ACT!: its Act.UI plug-in API as ActPlugin.cs calls it, and a host that loads plug-ins
// and raises their events from typed commands.
using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using Act.UI.Core;

namespace Act.UI
{
	public interface IPlugin
	{
		void OnLoad(ActApplication actAPP);
		void OnUnLoad();
	}

	public delegate void ViewEventHandler(object sender, ViewEventArgs e);

	public class ViewEventArgs : EventArgs
	{
		public ActView View = new ActView();
	}

	public class ActView
	{
		public string Name;
		public CommandBarCollection CommandBars = new CommandBarCollection();
		public string InterfaceDisplayName() { return Name; }
		public CommandBarCollection GetCommandBarCollection() { return CommandBars; }
	}

	public class Explorer
	{
		public CommandBarCollection CommandBarCollection = new CommandBarCollection();
	}

	public class ActApplication
	{
		public event EventHandler AfterLogon = delegate { }, BeforeLogoff = delegate { };
		public event ViewEventHandler ViewLoaded = delegate { }, ViewUnloaded = delegate { };
		public Explorer Explorer = new Explorer();
		CommandBar tools = new CommandBar("act-ui://com.act/application/menu/tools");

		public ActApplication()
		{
			CommandBar menus = new CommandBar("Connected Menus");
			menus.ControlCollection.Add(tools);
			Explorer.CommandBarCollection.Add(menus);
		}

		public void Logon() { AfterLogon(this, EventArgs.Empty); }

		public void Logoff() { BeforeLogoff(this, EventArgs.Empty); }

		public void Open(string name) { ViewLoaded(this, ViewOn(name)); }

		public void Close(string name) { ViewUnloaded(this, ViewOn(name)); }

		public void Click(string caption)
		{
			foreach (CommandBarButton item in tools.SubItems)
				if (item.Caption == caption) item.PerformClick();
		}

		ViewEventArgs ViewOn(string name)
		{
			CommandBar bar = Explorer.CommandBarCollection[name];
			if (bar == null)
				Explorer.CommandBarCollection.Add(bar = new CommandBar(name));
			ViewEventArgs e = new ViewEventArgs();
			e.View.Name = name;
			e.View.CommandBars.Add(bar);
			return e;
		}

		public override string ToString()
		{
			string text = "Tools menu:" + Captions(tools.SubItems);
			foreach (CommandBar bar in Explorer.CommandBarCollection)
				if (bar.Name != "Connected Menus")
					text += "\n" + bar.Name + " toolbar:" + Captions(bar.ControlCollection);
			return text;
		}

		static string Captions(ArrayList controls)
		{
			string text = "";
			foreach (CommandBarButton button in controls)
				text += "\n\t" + button.Caption + (button.Icon == null ? "" : " (icon)");
			return text;
		}

		public static void Main(string[] args)
		{
			ActApplication app = new ActApplication();
			ArrayList plugins = new ArrayList();
			foreach (string path in args)
				foreach (Type type in Assembly.LoadFrom(path).GetTypes())
					if (typeof(IPlugin).IsAssignableFrom(type))
						plugins.Add(Activator.CreateInstance(type));
			foreach (IPlugin plugin in plugins)
				plugin.OnLoad(app);
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				string name = line.Substring(line.IndexOf(' ') + 1);
				switch (line.Split(' ')[0])
				{
					case "logon": app.Logon(); break;
					case "logoff": app.Logoff(); break;
					case "open": app.Open(name); break;
					case "close": app.Close(name); break;
					case "click": app.Click(name); break;
				}
				Console.WriteLine(app);
			}
			foreach (IPlugin plugin in plugins)
				plugin.OnUnLoad();
		}
	}
}

namespace Act.UI.Core
{
	public class CommandBarControl
	{
		public delegate void ItemClicked(object sender, EventArgs e);
	}

	public class CommandBarButton : CommandBarControl
	{
		public string Caption, Command;
		public Icon Icon;
		public event ItemClicked Click = delegate { };

		public CommandBarButton(string caption, string toolTip, Icon icon, string command, string shortcut)
		{
			Caption = caption;
			Icon = icon;
			Command = command;
		}

		public void PerformClick() { Click(this, EventArgs.Empty); }
	}

	public class CommandBar
	{
		public string Name;
		public bool IsVisible;
		public CommandBarCollection ControlCollection = new CommandBarCollection();
		public ArrayList SubItems = new ArrayList();

		public CommandBar(string name) { Name = name; }

		public bool ContainsSubItem(string command)
		{
			foreach (CommandBarButton item in SubItems)
				if (item.Command == command) return true;
			return false;
		}

		public void AddSubItem(CommandBarButton button, int index)
		{
			SubItems.Insert(Math.Min(index, SubItems.Count), button);
		}

		public void RemoveSubItem(CommandBarButton button) { SubItems.Remove(button); }
	}

	public class CommandBarCollection : ArrayList
	{
		public new CommandBar this[int index] { get { return (CommandBar)base[index]; } }

		public CommandBar this[string name]
		{
			get
			{
				foreach (object item in this)
					if (item is CommandBar && ((CommandBar)item).Name == name) return (CommandBar)item;
				return null;
			}
		}
	}
}
