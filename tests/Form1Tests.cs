using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace InstallCertDisk.Tests
{
	/// <summary>
	/// Drives Form1 through its own buttons, in a temporary working directory, where glFolder
	/// "C:\TORBEVO-prijavi" is a folder of that name. Message boxes and dialogs are closed by a
	/// timer and their texts kept in Boxes.
	/// </summary>
	public class Form1Tests : IDisposable
	{
		readonly string oldDirectory = Environment.CurrentDirectory;
		readonly string directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		readonly Form1 form;
		readonly List<string> Boxes = new List<string>();

		public Form1Tests()
		{
			Directory.CreateDirectory(directory);
			Environment.CurrentDirectory = directory;
			form = new Form1();
			form.Show();
		}

		public void Dispose()
		{
			form.Dispose();
			Environment.CurrentDirectory = oldDirectory;
			Directory.Delete(directory, true);
		}

		T Field<T>(string name)
		{
			return (T)typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		void Click(string button)
		{
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				foreach (Form open in Application.OpenForms)
					if (open != form)
					{
						FieldInfo text = open.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
						Boxes.Add(text == null ? open.GetType().Name : (string)text.GetValue(open));
						open.Close();
						return;
					}
			};
			timer.Start();
			Field<Button>(button).PerformClick();
			timer.Stop();
			timer.Dispose();
		}

		[Fact]
		public void Start_OpensTheWindowFromItsResources()
		{
			Assert.True(form.Visible);
			Assert.Equal("ФПИОМ - Инсталација на кодови (Верзија 1.0.1)", form.Text);
			Assert.NotNull(form.Icon);
			Assert.NotNull(Field<Button>("btnAll").Image);
			Assert.Equal("A:\\", Field<TextBox>("txtSource").Text);
		}

		[Fact]
		public void Exit_ClosesTheWindow()
		{
			Click("btnExit");
			Assert.True(form.IsDisposed);
		}
	}
}
