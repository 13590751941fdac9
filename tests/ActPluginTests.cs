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
		string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

		//ACT! with the plug-in loaded, Install Path naming the test's own folder
		ActApplication Start()
		{
			Directory.CreateDirectory(folder);
			Registry.CurrentUser.CreateSubKey(@"Software\Keystroke\MergeAdmin").SetValue("Install Path", folder);
			ActApplication app = new ActApplication();
			new ActPlugin().OnLoad(app);
			return app;
		}

		static CommandBar Tools(ActApplication app)
		{
			return app.Explorer.CommandBarCollection["Connected Menus"].ControlCollection["act-ui://com.act/application/menu/tools"];
		}

		[Fact]
		public void WithoutMergeAdminExeNoButtonIsAdded()
		{
			ActApplication app = Start();
			app.Logon();
			app.Open("Contact List");
			Assert.Empty(Tools(app).SubItems);
			Assert.Empty(app.Explorer.CommandBarCollection["Contact List"].ControlCollection);
		}
	}
}
