/*
 * Each test gets a fresh random temporary directory as the current directory and a shown Form1,
 * and Dispose undoes both. Tests reach Form1's private controls by reflection through Field, build
 * the input folder "A:" with Source, and press buttons with Click, which closes every message box
 * or dialog that opens. Files are then checked under the working directory. Parallel runs are
 * turned off because Environment.CurrentDirectory is shared by the whole process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace InstallCertDisk.Tests
{
	/// <summary>
	/// Drives Form1 through its own buttons, in a temporary working directory, where glFolder
	/// "C:\TORBEVO-prijavi" is a folder of that name. Message boxes and dialogs are closed by a
	/// timer and their texts kept in boxes.
	/// </summary>
	public class Form1Tests : IDisposable
	{
		/// <summary>
		/// Saved so that Dispose can restore the process-wide working directory.
		/// </summary>
		readonly string oldDirectory = Environment.CurrentDirectory;
		readonly string directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		readonly Form1 form;
		readonly List<string> boxes = new List<string>();
		/// <summary>
		/// The same backslash path the tests expect Form1 to use, with "Kod" added; public
		/// certificates are expected to land here.
		/// </summary>
		readonly string kod = Path.Combine("C:\\TORBEVO-prijavi", "Kod");

		public Form1Tests()
		{
			Directory.CreateDirectory(directory);
			// Form1 is built only after this line, so its relative paths resolve inside the
			// temporary directory.
			Environment.CurrentDirectory = directory;
			form = new Form1();
			// Showing the form makes Visible true and puts it in Application.OpenForms, which
			// Click's timer skips.
			form.Show();
		}

		public void Dispose()
		{
			form.Dispose();
			// The directory is restored before it is deleted, so the folder being removed is no
			// longer the current one.
			Environment.CurrentDirectory = oldDirectory;
			Directory.Delete(directory, true);
		}

		T Field<T>(string name)
		{
			// A misspelled name makes GetField return null, and the test then fails with a
			// NullReferenceException.
			return (T)typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		string Info
		{
			get { return Field<TextBox>("txtInfo").Text; }
		}

		/// <summary>
		/// Fills the source folder "A:" with the named files, from data/ where one stands there,
		/// else holding their own name, and points the source box at it.
		/// </summary>
		void Source(params string[] names)
		{
			Directory.CreateDirectory("A:");
			foreach (string name in names)
			{
				string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name);
				if (File.Exists(data))
					File.Copy(data, Path.Combine("A:", name));
				else
					File.WriteAllText(Path.Combine("A:", name), name);
			}
			// Set without a trailing backslash; the expected Info texts show Form1 joining the
			// source and the name with "/", as in "A:/a.pfx".
			Field<TextBox>("txtSource").Text = "A:";
		}

		void AssertLocked(bool locked)
		{
			Assert.Equal(locked, Field<Panel>("panel1").Visible);
			Assert.Equal(locked, Field<TextBox>("txtSource").ReadOnly);
			// When locked, all five buttons are disabled; when unlocked, all are enabled.
			foreach (string button in new string[] { "btnAll", "btnPrivate", "btnPublic", "btnExit", "btnBrowse" })
				Assert.Equal(!locked, Field<Button>(button).Enabled);
		}

		void AssertHolds(string id, params string[] names)
		{
			string folder = Path.Combine("C:\\TORBEVO-prijavi", id, "Kod");
			// The sorted file list must match names element by element, so any extra or missing
			// file fails; callers pass names already in order.
			Assert.Equal(names, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(name => name));
			foreach (string name in names)
				Assert.Equal(File.ReadAllBytes(Path.Combine("A:", name)), File.ReadAllBytes(Path.Combine(folder, name)));
		}

		void Click(string button)
		{
			// A Windows Forms timer ticks on the UI thread, so it keeps firing while PerformClick
			// is blocked inside a modal box's message loop.
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				foreach (Form open in Application.OpenForms)
					if (open != form)
					{
						FieldInfo text = open.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
						// Forms with no msgbox_text field, such as a folder dialog, are recorded
						// by their type name.
						boxes.Add(text == null ? open.GetType().Name : (string)text.GetValue(open));
						open.Close();
						// Only one form is closed per tick, so a chain of boxes is closed one
						// every 50 ms, in order.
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

		[Fact]
		public void Browse_ClosedUnconfirmed_KeepsTheSource()
		{
			Click("btnBrowse");
			// The folder dialog is the only box, and closing it leaves the source unchanged.
			Assert.Single(boxes);
			Assert.Equal("A:\\", Field<TextBox>("txtSource").Text);
		}

		[Fact]
		public void PublicKey_CopiesTheOnlyCertificateIntoKod()
		{
			Source("petar.cer");
			Click("btnPublic");
			Assert.Empty(boxes);
			// The content equals the name because Source writes a file's own name when data/ has
			// no copy of it.
			Assert.Equal("petar.cer", File.ReadAllText(Path.Combine(kod, "petar.cer")));
			Assert.Equal("Успешна инсталација на кодот за идентификација: petar.cer\r\n", Info);
		}

		[Fact]
		public void PublicKey_WithSeveral_LocksTheFormRenamesTheInstalledAndCopiesTheChoice()
		{
			Directory.CreateDirectory(kod);
			File.WriteAllText(Path.Combine(kod, "old.cer"), "old");
			File.WriteAllText(Path.Combine(kod, "old.cer.star"), "older");
			Source("a.cer", "b.cer");
			Click("btnPublic");
			Assert.Contains("повеќе кодови", Assert.Single(boxes));
			AssertLocked(true);
			Assert.False(File.Exists(Path.Combine(kod, "old.cer")));
			// old.cer was renamed over the existing old.cer.star, so that file now holds "old"
			// instead of "older".
			Assert.Equal("old", File.ReadAllText(Path.Combine(kod, "old.cer.star")));

			DataGrid grid = Field<DataGrid>("dataGrid1");
			// Selects row 1, column 0; the grid's cell gives the name the form should install.
			grid.CurrentCell = new DataGridCell(1, 0);
			string chosen = grid[1, 0].ToString();
			Click("btnIzbor");
			AssertLocked(false);
			Assert.Equal(new string[] { chosen }, Directory.GetFiles(kod, "*.cer").Select(Path.GetFileName));
			Assert.Equal(chosen, File.ReadAllText(Path.Combine(kod, chosen)));
			Assert.Contains("Успешна инсталација на кодот за идентификација: " + chosen, Info);
		}

		[Fact]
		public void PublicKey_WarnsWithoutCertificates_AndErrsWithoutTheDiskette()
		{
			Source();
			Click("btnPublic");
			Assert.Contains("нема кодови", Assert.Single(boxes));
			// GetFiles would throw if Kod were missing, so this also checks that the folder gets
			// created even when there is nothing to copy.
			Assert.Empty(Directory.GetFiles(kod));

			// B: is never created, so Form1 finds no diskette there.
			Field<TextBox>("txtSource").Text = "B:";
			Click("btnPublic");
			// boxes accumulates across clicks, so index 1 is the second click's box.
			Assert.Contains("Ставете ја дискетата", boxes[1]);
			Assert.StartsWith("Немате дискета", Info);
		}

		[Fact]
		public void PrivateKey_InstallsTheOnlyKeyBesideItsOwnPasswordFile()
		{
			Source("a.pfx", "a.loz", "b.loz");
			Click("btnPrivate");
			Assert.Empty(boxes);
			// b.loz has no matching key, so nothing from it is installed.
			AssertHolds("1234567890123", "a.loz", "a.pfx");
			Assert.Equal("Успешна инсталација на приватниот клуч: A:/a.pfx\r\nУспешна инсталација на фајлот со лозинка: A:/a.loz\r\n", Info);
		}

		[Fact]
		public void PrivateKey_InstallsEachKeyBesideItsOwnPasswordFile()
		{
			Source("a.pfx", "a.loz", "b.pfx", "b.loz");
			Click("btnPrivate");
			Assert.Contains("Сите ке бидат инсталирани", Assert.Single(boxes));
			AssertHolds("1234567890123", "a.loz", "a.pfx");
			AssertHolds("9876543210987", "b.loz", "b.pfx");
			Assert.Contains("Успешна инсталација на фафјлот со лозинка: b.loz\r\n", Info);
			Assert.EndsWith("Успешна беа инсталирани 2 од вкупно 2 Клучеви\r\n", Info);
		}

		[Fact]
		public void PrivateKey_WithoutItsPasswordFile_IsNamedWholeAndLeftOut()
		{
			Source("a.pfx", "a.loz", "b.pfx");
			Click("btnPrivate");
			// The first box is the several-keys warning; the second names the missing password
			// file by its full source path.
			Assert.Contains("A:/b.loz", boxes[1]);
			// No target folder is made for a key that fails.
			Assert.False(Directory.Exists(Path.Combine("C:\\TORBEVO-prijavi", "9876543210987")));
			AssertHolds("1234567890123", "a.loz", "a.pfx");
			Assert.Contains("Неуспешна инсталација на приватниот клуч: b.pfx\r\n", Info);
			Assert.EndsWith("Успешна беа инсталирани 1 од вкупно 2 Клучеви\r\n", Info);
		}

		[Fact]
		public void PrivateKey_WhoseCopyFails_IsLeftOutOfTheTotal()
		{
			// Mono copies onto a folder by copying into it, so the folder holds one of the same name.
			Directory.CreateDirectory(Path.Combine("C:\\TORBEVO-prijavi", "9876543210987", "Kod", "b.pfx", "b.pfx"));
			Source("a.pfx", "a.loz", "b.pfx", "b.loz");
			Click("btnPrivate");
			Assert.Contains("Лоша патека за копирање", boxes[1]);
			Assert.Contains("Неуспешна инсталација на приватниот клуч: b.pfx\r\n", Info);
			Assert.EndsWith("Успешна беа инсталирани 1 од вкупно 2 Клучеви\r\n", Info);
		}

		[Fact]
		public void PrivateKey_WithAWrongPassword_IsLeftOutAndTheRestInstalled()
		{
			Source("a.pfx", "b.pfx", "b.loz");
			// a.loz becomes a copy of b's password file, so opening a.pfx with it throws in Load.
			File.Copy(Path.Combine("A:", "b.loz"), Path.Combine("A:", "a.loz"));
			Click("btnPrivate");
			Assert.Contains("Лоша патека за копирање", boxes[1]);
			Assert.False(Directory.Exists(Path.Combine("C:\\TORBEVO-prijavi", "1234567890123")));
			AssertHolds("9876543210987", "b.loz", "b.pfx");
			Assert.Contains("Неуспешна инсталација на приватниот клуч: a.pfx\r\n", Info);
			Assert.EndsWith("Успешна беа инсталирани 1 од вкупно 2 Клучеви\r\n", Info);
		}

		[Fact]
		public void PrivateKey_WarnsWithoutKeys_AndErrsWithoutTheDiskette()
		{
			Source("a.loz");
			Click("btnPrivate");
			Assert.Contains("нема кодови", Assert.Single(boxes));
			// Equal rather than Contains, so Info holds only this line.
			Assert.Equal("На дискетата немате приватни клучеви!\r\n", Info);

			Field<TextBox>("txtSource").Text = "B:";
			Click("btnPrivate");
			Assert.Contains("Ставете ја дискетата", boxes[1]);
			// Info again holds a single line, so each click replaces the text rather than
			// appending to it.
			Assert.Equal("Немате дискета\r\n", Info);
		}

		[Fact]
		public void InstallAll_InstallsTheCertificateAndTheKey()
		{
			Source("petar.cer", "a.pfx", "a.loz");
			Click("btnAll");
			// One click installs both without raising any box.
			Assert.Empty(boxes);
			Assert.True(File.Exists(Path.Combine(kod, "petar.cer")));
			AssertHolds("1234567890123", "a.loz", "a.pfx");
		}
	}
}
