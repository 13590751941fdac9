/*
 * Adds a host-application menu button that launches an external MergeAdmin.exe, whose folder is
 * read from the registry. The constructor resolves that folder and records whether the executable
 * exists. OnLoad only subscribes to host events. After logon, the button is built and put into the
 * Tools menu, but only if the executable was found. Views whose display name mentions Contact,
 * Company or Group get the same button on their command bar while loaded, and logoff takes it out
 * of the Tools menu.
 */
using System;
using System.Collections;
using System.Resources;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using Act.UI;
using Act.UI.Core;

namespace Keystroke.MergeAdmin
{
	public class ActPlugin : IPlugin
	{
		
		ActApplication ACTAPP;
		CommandBarButton MenuButton;
		string sAppPath;
		/// <summary>
		/// Set once in the constructor; when false, SetIcons never runs and MenuButton stays null,
		/// which the view handlers test for.
		/// </summary>
		bool bValidApp;


		public ActPlugin()
		{
			
			sAppPath = GetInstallPath();

			// The folder is joined with a literal backslash, so an empty install path checks for
			// "\MergeAdmin.exe" at the root of the current drive.
			if (System.IO.File.Exists( sAppPath + @"\MergeAdmin.exe" ))
			{
				bValidApp = true;

			}
			else
			{
				bValidApp = false;
			}
		}

		public void OnLoad(ActApplication actAPP)
		{
			ACTAPP = actAPP;
			// OnLoad only wires handlers; every menu and command-bar change happens later, inside
			// these events.
			ACTAPP.AfterLogon += new EventHandler(ACTAPP_AfterLogon);
			ACTAPP.BeforeLogoff += new EventHandler(ACTAPP_BeforeLogoff);
			ACTAPP.ViewLoaded += new ViewEventHandler(ACTAPP_ViewLoaded);
			ACTAPP.ViewUnloaded += new ViewEventHandler(ACTAPP_ViewUnloaded);
		}

		public void OnUnLoad()
		{
			//leave this. When the plug-in is unloaded (e.g. during logoff), this
			//method is used to tell the plugin to close all resources like forms
			//and iterators.
		}


		private void ACTAPP_AfterLogon(object sender, EventArgs e)
		{
			if (bValidApp)
			{
				SetIcons();
			}

		}

		private void SetIcons()
		{

			ResourceManager ACTPluginResources = null;

			try
			{
				// If this fails, ACTPluginResources stays null, so the icon lookup below throws as
				// well and shows a second warning.
				ACTPluginResources = new ResourceManager("MergeAdmin.Resources", this.GetType().Assembly);
			}
			catch (Exception excep)
			{
				MessageBox.Show("Error: " + excep.Message, "MergeAdmin Resource Error",MessageBoxButtons.OK,MessageBoxIcon.Warning);
			}

			MenuButton = new CommandBarButton(
				"MergeAdmin"
				, "Selectively update contact fields from text or csv files."
				, null
				, "asds-ui://Keystroke.MergeAdmin/Tools/MergeAdmin"
				, string.Empty
				);

			MenuButton.Click += new CommandBarControl.ItemClicked(MenuButton_Click);

			//try to set the Icons as defined in the assembly
			try
			{
				MenuButton.Icon = (Icon)ACTPluginResources.GetObject("MergeAdmin_Icon");
			}
			catch (Exception excep)
			{
				MessageBox.Show("Tool icon Error: " + excep.Message, "MergeAdmin Resource Error",MessageBoxButtons.OK,MessageBoxIcon.Warning);
			}

			// Get the Tools menu off the connected menus
			CommandBarCollection cbcCon = ACTAPP.Explorer.CommandBarCollection;
			
			// Get the connected menu control bar, then the application control for tools.
			CommandBar cbContMenus = cbcCon["Connected Menus"];
			// The Tools menu is found by its fixed URI under the "Connected Menus" bar;
			// ACTAPP_BeforeLogoff uses the same path to remove the button.
			CommandBar cbApp = cbContMenus.ControlCollection["act-ui://com.act/application/menu/tools"];

			//Remove the command should there already be one existing. 
			if (cbApp.ContainsSubItem(MenuButton.Command))
			{
				// Any existing entry with the same Command is removed first, so a repeated logon
				// leaves one button; only the first match is removed.
				IEnumerator enumSubItems = cbApp.SubItems.GetEnumerator();
				enumSubItems.Reset();

				while (enumSubItems.MoveNext())
				{
					CommandBarButton subItem;
					subItem = (CommandBarButton)enumSubItems.Current;

					if (subItem.Command == MenuButton.Command)
					{
						cbApp.RemoveSubItem(subItem);
						break;
					}
				}
			}
			//Add the command to the collection of ACT! Tools.
			cbApp.AddSubItem(MenuButton, 6);

		}


		public static string ProductName
		{
			get
			{
				return "MergeAdmin";
			}
		}

		private void MenuButton_Click(Object sender, EventArgs e)
		{
			System.Diagnostics.Process.Start( System.IO.Path.Combine( sAppPath, "MergeAdmin.exe" ) );
		}



		//get the exe path for the executable
		private static string GetInstallPath()
		{
			// The machine-wide key is opened read-only; if it is absent, an empty per-user key
			// chain is created instead.
			RegistryKey oKey = Registry.LocalMachine.OpenSubKey(@"Software\Keystroke\MergeAdmin" );

			//Setup registry if need be
			if( oKey == null )
			{
				oKey =  Registry.CurrentUser.OpenSubKey( "Software", true );
				oKey = oKey.CreateSubKey( "Keystroke" );
				oKey = oKey.CreateSubKey( "MergeAdmin" );
			}
			try
			{
				// A freshly created key has no "Install Path" value, so GetValue yields null,
				// ToString throws, and the catch returns an empty string.
				return oKey.GetValue( "Install Path" ).ToString();
			}
			catch
			{
				return string.Empty;
			}				
		}




		private void ACTAPP_BeforeLogoff(object sender, EventArgs e)
		{
			ACTAPP.Explorer.CommandBarCollection[ "Connected Menus" ].ControlCollection[ "act-ui://com.act/application/menu/tools" ].RemoveSubItem(MenuButton);
		}

		private void ACTAPP_ViewLoaded(object sender, ViewEventArgs e)
		{

			// Plain substring test, so a display name such as "Contacts List" or "Group Detail"
			// matches.
			if (e.View.InterfaceDisplayName().IndexOf("Contact") > -1 ||
				e.View.InterfaceDisplayName().IndexOf("Company") > -1 ||
				e.View.InterfaceDisplayName().IndexOf("Group") > -1)
			{
				// The view's first command bar supplies only a name, used to find the
				// explorer-level bar that actually receives the button.
				CommandBar cbNewView = e.View.GetCommandBarCollection()[0];
				CommandBar cbExplorerBar = ACTAPP.Explorer.CommandBarCollection[cbNewView.Name];
				if (MenuButton != null)
				cbExplorerBar.ControlCollection.Add(MenuButton);

				//Forces the repaint of the command bar. 
				cbExplorerBar.IsVisible = false;
				cbExplorerBar.IsVisible = true;

			}
		}

		private void ACTAPP_ViewUnloaded(object sender, ViewEventArgs e)
		{
			if (e.View.InterfaceDisplayName().IndexOf("Contact") > -1 ||
				e.View.InterfaceDisplayName().IndexOf("Company") > -1 ||
				e.View.InterfaceDisplayName().IndexOf("Group") > -1)
			{
				CommandBar cbNewView = e.View.GetCommandBarCollection()[0];
				CommandBar cbExplorerBar = ACTAPP.Explorer.CommandBarCollection[cbNewView.Name];
				// Mirrors ACTAPP_ViewLoaded with the same name filter and bar lookup, but without
				// the visibility toggle.
				if (MenuButton != null)
					cbExplorerBar.ControlCollection.Remove(MenuButton);
			}
		}
	}
}
