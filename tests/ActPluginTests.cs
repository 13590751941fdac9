/*
 * Checks a plug-in (ActPlugin) against the stub ACT! host: which Tools and view toolbar buttons it
 * adds and removes as the host raises logon, logoff, view open and close events, and that clicking
 * its Tools button launches a program. Each test first calls Start, which creates a fresh temp
 * folder, can put a runnable shell script named MergeAdmin.exe in it, writes that folder to the
 * current user's registry as Install Path, and only then loads the plug-in. Tools and Toolbar read
 * back the command bars that the stub host built and that the plug-in changed.
 */
using System.Collections;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Act.UI;
using Act.UI.Core;
using Xunit;

namespace Keystroke.MergeAdmin.Tests
{
	//one class, as the tests share the registry value Install Path
	public class ActPluginTests
	{
		/// <summary>
		/// xUnit makes a new class instance for each test, so every test gets its own random folder
		/// even though all of them overwrite the same registry value.
		/// </summary>
		string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

		ActApplication Start(bool withMergeAdmin)
		{
			Directory.CreateDirectory(folder);
			if (withMergeAdmin)
			{
				// When run, the script creates a file named after its own path plus ".started",
				// which the click test waits for; chmod then makes it executable, so these tests
				// need sh and chmod.
				File.WriteAllText(folder + "/MergeAdmin.exe", "#!/bin/sh\ntouch $0.started\n");
				Process.Start("chmod", "+x " + folder + "/MergeAdmin.exe").WaitForExit();
			}
			Registry.CurrentUser.CreateSubKey(@"Software\Keystroke\MergeAdmin").SetValue("Install Path", folder);
			ActApplication app = new ActApplication();
			new ActPlugin().OnLoad(app);
			return app;
		}

		static ArrayList Tools(ActApplication app)
		{
			// Follows the nesting that the ActApplication constructor sets up: the Tools bar sits
			// inside the "Connected Menus" bar.
			return app.Explorer.CommandBarCollection["Connected Menus"].ControlCollection["act-ui://com.act/application/menu/tools"].SubItems;
		}

		static ArrayList Toolbar(ActApplication app, string name)
		{
			// The host only creates a view's bar when Open or Close is first called for that name,
			// so for a view that was never opened the indexer returns null and this throws.
			return app.Explorer.CommandBarCollection[name].ControlCollection;
		}

		[Fact]
		public void WithoutMergeAdminExeNoButtonIsAdded()
		{
			ActApplication app = Start(false);
			app.Logon();
			app.Open("Contact List");
			Assert.Empty(Tools(app));
			Assert.Empty(Toolbar(app, "Contact List"));
		}

		[Fact]
		public void LogonAddsOneToolsButtonWithIconAndLogoffRemovesIt()
		{
			ActApplication app = Start(true);
			app.Logon();
			// A second logon tests that the button is not added twice.
			app.Logon();
			Assert.NotNull(((CommandBarButton)Assert.Single(Tools(app))).Icon);
			app.Logoff();
			Assert.Empty(Tools(app));
		}

		[Fact]
		public void ContactCompanyAndGroupViewsHaveTheButtonWhileOpen()
		{
			ActApplication app = Start(true);
			app.Logon();
			foreach (string view in new string[] { "Contact List", "Company Detail", "Group List", "Opportunity List" })
				app.Open(view);
			Assert.Single(Toolbar(app, "Contact List"));
			Assert.Single(Toolbar(app, "Company Detail"));
			Assert.Single(Toolbar(app, "Group List"));
			// Opportunity views are expected to get no button, unlike contact, company and group
			// views.
			Assert.Empty(Toolbar(app, "Opportunity List"));
			app.Close("Company Detail");
			Assert.Empty(Toolbar(app, "Company Detail"));
		}

		[Fact]
		public void ClickStartsMergeAdminOfInstallPath()
		{
			string trace = folder + "/MergeAdmin.exe.started";
			ActApplication app = Start(true);
			app.Logon();
			app.Click("MergeAdmin");
			// Process start does not wait for the script to run, so this polls at most 50 times at
			// 100 ms, about 5 seconds, before asserting.
			for (int i = 0; i < 50 && !File.Exists(trace); i++)
				System.Threading.Thread.Sleep(100);
			Assert.True(File.Exists(trace));
		}
	}
}
