/*
 * Installs key files from a source folder, `A:\` by default, into a fixed folder tree under
 * glFolder. Public .cer files go to glFolder\Kod: a single file is copied at once, while several
 * files open a grid panel, and the chosen one is copied by installCER once btnIzbor is clicked.
 * Private .pfx files are paired with .loz files of the same base name. The first line of each .loz
 * file is the password used to load its .pfx through CAPICOM, and the 13 characters after "CN=" in
 * the subject name give the subfolder glFolder\<id>\Kod that receives both files. createMailFolder
 * runs before either install, and btnAll runs the .cer step and then the .pfx step.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using CAPICOM;
using System.IO;

namespace InstallCertDisk
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnAll;
		private System.Windows.Forms.Button btnPrivate;
		private System.Windows.Forms.Button btnPublic;
		private System.Windows.Forms.Button btnExit;
		private System.Windows.Forms.TextBox txtInfo;
		private System.Windows.Forms.Label label84;
		//instalacija na klucevi
		private string[] lozinki;
		/// <summary>
		/// Holds the .cer files that searchCER found in the source folder.
		/// </summary>
		private FileInfo[] fiSertifikati;
		private string[] sertifikati;
		/// <summary>
		/// Set by btnIzbor_Click from the grid cell the user picked, and read by installCER.
		/// </summary>
		private string imeSertifikat;
		/// <summary>
		/// Root of every destination path used here, including the Kod folder for .cer files and
		/// the per-ID folders for .pfx files.
		/// </summary>
		private string glFolder="C:\\TORBEVO-prijavi";
		/// <summary>
		/// Full paths of .cer files already in the destination, which searchCER renames before a
		/// new choice is copied in.
		/// </summary>
		private string[] stariSert;
		private System.Windows.Forms.TextBox txtSource;
		private System.Windows.Forms.Label lblSource;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.FolderBrowserDialog fbDialog;
		private System.Windows.Forms.OpenFileDialog ofDialog;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.DataGrid dataGrid1;
		private System.Windows.Forms.Button btnIzbor;
		private System.Windows.Forms.GroupBox groupBox1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Form1));
			this.btnAll = new System.Windows.Forms.Button();
			this.btnPrivate = new System.Windows.Forms.Button();
			this.btnPublic = new System.Windows.Forms.Button();
			this.btnExit = new System.Windows.Forms.Button();
			this.txtInfo = new System.Windows.Forms.TextBox();
			this.label84 = new System.Windows.Forms.Label();
			this.txtSource = new System.Windows.Forms.TextBox();
			this.lblSource = new System.Windows.Forms.Label();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.fbDialog = new System.Windows.Forms.FolderBrowserDialog();
			this.ofDialog = new System.Windows.Forms.OpenFileDialog();
			this.panel1 = new System.Windows.Forms.Panel();
			this.btnIzbor = new System.Windows.Forms.Button();
			this.dataGrid1 = new System.Windows.Forms.DataGrid();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnAll
			// 
			this.btnAll.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.btnAll.Image = ((System.Drawing.Image)(resources.GetObject("btnAll.Image")));
			this.btnAll.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnAll.Location = new System.Drawing.Point(0, 80);
			this.btnAll.Name = "btnAll";
			this.btnAll.Size = new System.Drawing.Size(136, 40);
			this.btnAll.TabIndex = 0;
			this.btnAll.Text = "Инсталирај се од дикета";
			this.btnAll.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.btnAll.Click += new System.EventHandler(this.btnAll_Click);
			// 
			// btnPrivate
			// 
			this.btnPrivate.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnPrivate.Location = new System.Drawing.Point(8, 40);
			this.btnPrivate.Name = "btnPrivate";
			this.btnPrivate.Size = new System.Drawing.Size(120, 40);
			this.btnPrivate.TabIndex = 1;
			this.btnPrivate.Text = "Инсталирај приватен клуч";
			this.btnPrivate.Click += new System.EventHandler(this.btnPrivate_Click);
			// 
			// btnPublic
			// 
			this.btnPublic.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnPublic.Location = new System.Drawing.Point(8, 88);
			this.btnPublic.Name = "btnPublic";
			this.btnPublic.Size = new System.Drawing.Size(120, 40);
			this.btnPublic.TabIndex = 2;
			this.btnPublic.Text = "Инсталирај јавен клуч";
			this.btnPublic.Click += new System.EventHandler(this.btnPublic_Click);
			// 
			// btnExit
			// 
			this.btnExit.Location = new System.Drawing.Point(432, 288);
			this.btnExit.Name = "btnExit";
			this.btnExit.Size = new System.Drawing.Size(112, 24);
			this.btnExit.TabIndex = 3;
			this.btnExit.Text = "Излез";
			this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
			// 
			// txtInfo
			// 
			this.txtInfo.Location = new System.Drawing.Point(144, 80);
			this.txtInfo.Multiline = true;
			this.txtInfo.Name = "txtInfo";
			this.txtInfo.Size = new System.Drawing.Size(424, 200);
			this.txtInfo.TabIndex = 4;
			this.txtInfo.Text = "";
			// 
			// label84
			// 
			this.label84.BackColor = System.Drawing.Color.LightBlue;
			this.label84.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.label84.Location = new System.Drawing.Point(0, 0);
			this.label84.Name = "label84";
			this.label84.Size = new System.Drawing.Size(560, 24);
			this.label84.TabIndex = 59;
			this.label84.Text = "Инсталирање на клучеви";
			this.label84.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtSource
			// 
			this.txtSource.Location = new System.Drawing.Point(128, 40);
			this.txtSource.Name = "txtSource";
			this.txtSource.Size = new System.Drawing.Size(344, 20);
			this.txtSource.TabIndex = 60;
			this.txtSource.Text = "A:\\";
			// 
			// lblSource
			// 
			this.lblSource.Location = new System.Drawing.Point(32, 40);
			this.lblSource.Name = "lblSource";
			this.lblSource.Size = new System.Drawing.Size(96, 23);
			this.lblSource.TabIndex = 61;
			this.lblSource.Text = "Инсталација од :";
			// 
			// btnBrowse
			// 
			this.btnBrowse.Location = new System.Drawing.Point(472, 40);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(80, 20);
			this.btnBrowse.TabIndex = 62;
			this.btnBrowse.Text = "Барај...";
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// fbDialog
			// 
			this.fbDialog.ShowNewFolderButton = false;
			// 
			// ofDialog
			// 
			this.ofDialog.DefaultExt = "cer";
			this.ofDialog.DereferenceLinks = false;
			this.ofDialog.Filter = "кодови|*.cer";
			this.ofDialog.Title = "Одберете код за идентификација";
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.btnIzbor);
			this.panel1.Controls.Add(this.dataGrid1);
			this.panel1.Location = new System.Drawing.Point(144, 72);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(432, 208);
			this.panel1.TabIndex = 63;
			this.panel1.Visible = false;
			// 
			// btnIzbor
			// 
			this.btnIzbor.Location = new System.Drawing.Point(192, 176);
			this.btnIzbor.Name = "btnIzbor";
			this.btnIzbor.TabIndex = 1;
			this.btnIzbor.Text = "Одбери";
			this.btnIzbor.Click += new System.EventHandler(this.btnIzbor_Click);
			// 
			// dataGrid1
			// 
			this.dataGrid1.AllowNavigation = false;
			this.dataGrid1.DataMember = "";
			this.dataGrid1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGrid1.Location = new System.Drawing.Point(0, 0);
			this.dataGrid1.Name = "dataGrid1";
			this.dataGrid1.PreferredColumnWidth = 385;
			this.dataGrid1.ReadOnly = true;
			this.dataGrid1.Size = new System.Drawing.Size(424, 160);
			this.dataGrid1.TabIndex = 0;
			this.dataGrid1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.dataGrid1_MouseUp);
			this.dataGrid1.Navigate += new System.Windows.Forms.NavigateEventHandler(this.dataGrid1_Navigate);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.btnPublic);
			this.groupBox1.Controls.Add(this.btnPrivate);
			this.groupBox1.Location = new System.Drawing.Point(0, 136);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(136, 144);
			this.groupBox1.TabIndex = 64;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Поединечна инсталација";
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(576, 317);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(this.lblSource);
			this.Controls.Add(this.txtSource);
			this.Controls.Add(this.label84);
			this.Controls.Add(this.txtInfo);
			this.Controls.Add(this.btnExit);
			this.Controls.Add(this.btnAll);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "Form1";
			this.Text = "ФПИОМ - Инсталација на кодови (Верзија 1.0.1)";
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// Runs the message loop on this form until it closes.
			Application.Run(new Form1());
		}

		private void btnExit_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void btnPublic_Click(object sender, System.EventArgs e)
		{
			txtInfo.Text="";
			createMailFolder();
			// The .cer files go to the shared Kod folder, which createMailFolder has just ensured
			// exists.
			searchCER(txtSource.Text,Path.Combine(glFolder,"Kod"),".cer");	
		}

		private void btnPrivate_Click(object sender, System.EventArgs e)
		{
			txtInfo.Text="";
			createMailFolder();
			// Unlike the .cer step, the destination is the root folder, and instalirajPFX adds the
			// per-ID subfolder itself.
			instalirajPFX(txtSource.Text,glFolder,".pfx",".loz");
		}
		#region Instalacija_Sertifikati

		private void searchCER( string sourceFolder, string destFolder, string ekstenzija)
		{
			int i=0;
			try
			{
				// If the folder is missing or the drive is not ready, GetFiles throws, so a
				// message is shown and nothing is copied.
				DirectoryInfo di = new DirectoryInfo(sourceFolder);
				this.fiSertifikati = di.GetFiles("*"+ekstenzija);
			}
			catch(Exception exc)
			{
			
				MessageBox.Show(this,"Ставете ја дискетата! Инсталацијата не може да се изврши!","SYTANOR",MessageBoxButtons.OK,MessageBoxIcon.Error);
				txtInfo.Text="Немате дискета\r\n"+exc.ToString();
	            return;
			}
			// Only bare file names are kept, so the copy below joins them again with
			// txtSource.Text rather than with sourceFolder; the two are equal for the current
			// callers.
			string [] sertifikat=new string[fiSertifikati.Length];
			foreach (FileInfo fi in fiSertifikati)
			{
				sertifikat[i]=fi.Name;
				i++;
			}
			// With no .cer files there is only a warning, and txtInfo is left unchanged.
			if(sertifikat.Length==0)
				MessageBox.Show(this,"На дискетата нема кодови за идентификација! Инсталирањето е неуспешно!","SYTANOR",MessageBoxButtons.OK,MessageBoxIcon.Warning);
			else
				if(sertifikat.Length>1)
				{
				
					MessageBox.Show(this,"На дискетата постојат повеќе кодови за идентификација! Одберете еден за инсталација","SYTANOR",MessageBoxButtons.OK,MessageBoxIcon.Warning);
					// The panel is not modal, so this method returns right away; disabling the
					// other controls forces the choice through btnIzbor before any other action.
					panel1.Visible=true;
					btnBrowse.Enabled=false;
					txtSource.ReadOnly=true;
					btnAll.Enabled=false;
					btnPrivate.Enabled=false;
					btnPublic.Enabled=false;
					btnExit.Enabled=false;
					DataTable	 dt=new DataTable();
					dt.Columns.Add("Име на фајл");
					DataRow dr;
					for(int j=0;j<sertifikat.Length;j++)
					{
						dr=dt.NewRow();
						dr[0]=sertifikat[j];
						dt.Rows.Add(dr);
					}
					DataView dtvResp=new DataView(dt);
					dataGrid1.DataSource=dtvResp;
					if(!Directory.Exists(destFolder))
						Directory.CreateDirectory(destFolder);
					else
					{
						// Each existing .cer is renamed to name plus ".star" (for example "x.cer"
						// becomes "x.cer.star"). The old .star file is deleted first because
						// File.Move throws when the target exists. This happens when the grid
						// opens, before the user has chosen.
						stariSert = Directory.GetFiles(destFolder,"*"+ekstenzija);
						for(int j=0;j<stariSert.Length;j++)
						{
							File.Delete(stariSert[j]+".star");
							File.Move(stariSert[j],stariSert[j]+".star");
						}
					}
				}
					
				else
				{
					try
					{
					
						// Overwrite is true, so a file with the same name in Kod is replaced.
						File.Copy(Path.Combine(txtSource.Text,sertifikat[0]),Path.Combine(destFolder,sertifikat[0]),true);
						txtInfo.Text+="Успешна инсталација на кодот за идентификација: "+sertifikat[0]+"\r\n";
					}

					catch(Exception e)
					{
						MessageBox.Show(this,"Лоша патека за копирање\t"+e.ToString(),"SYTANOR",MessageBoxButtons.OK,MessageBoxIcon.Error);
						txtInfo.Text+="Неуспешна инсталација на кодот за идентификација: "+sertifikat[0]+"\r\n"; 
					
					}
	
				}
					
		}

		private void instalirajPFX( string sourceFolder, string destFolder, string ekstenzija, string pasEkstenzija)
		{
			
			// One certificate object is reused for every Load call in this method.
			CAPICOM.CertificateClass cert = new CAPICOM.CertificateClass();
		
			try
			{
			    // GetFiles returns full paths, which are used below both for loading and for
			    // deriving the password file name.
			    sertifikati =  Directory.GetFiles(sourceFolder,"*"+ekstenzija);
			}
			catch
			{
				MessageBox.Show(this,"Ставете ја дискетата! Инсталацијата не може да се изврши!","SYTANOR",MessageBoxButtons.OK,MessageBoxIcon.Error);
				txtInfo.Text="Немате дискета\r\n";
				return;
			}
			
			try
			
			{
				// A failure here also stops the whole step, even when .pfx files were found.
				lozinki = Directory.GetFiles(sourceFolder,"*"+pasEkstenzija);
			}
			catch
			{
				MessageBox.Show(this,"Ставете ја дискетата! Инсталацијата не може да се изврши!","SYTANOR",MessageBoxButtons.OK,MessageBoxIcon.Error);
				txtInfo.Text="Немате дискета\r\n";
				return;
			}
			if(sertifikati.Length==0)
			{
				MessageBox.Show(this,"На дискетата нема кодови за идентификација! Инсталирањето е неуспешно!","SYTANOR",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				txtInfo.Text="На дискетата немате приватни клучеви!\r\n"; 				
			}
			else
			if(sertifikati.Length>1)
			{
			
				MessageBox.Show(this,"На дискетата постојат повеќе кодови за идентификација! Сите ке бидат инсталирани","SYTANOR",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				txtInfo.Text+="\r\nНа дискетата има повеќе приватни клучеви, сите ќе бидат инсталирани\r\n";
				int brojInstalirani=0;
				for(int j=0;j<sertifikati.Length;j++)
				{
					brojInstalirani++;
					// The password file is found by swapping the extension, for example
					// "A:\key.pfx" becomes "A:\key.loz". A key with no such file is reported and
					// skipped.
					if(File.Exists(Path.ChangeExtension(sertifikati[j],pasEkstenzija)))
					{
						
						// The file is read as Windows-1251 text, and only its first line is passed
						// to Load as the password.
						StreamReader sr=new StreamReader(Path.ChangeExtension(sertifikati[j],pasEkstenzija),System.Text.Encoding.GetEncoding(1251));
						try
						{
							// A wrong password or a damaged file throws here, so neither file is
							// copied and the key counts as failed.
							cert.Load(sertifikati[j],sr.ReadLine(),CAPICOM.CAPICOM_KEY_STORAGE_FLAG.CAPICOM_KEY_STORAGE_DEFAULT,CAPICOM.CAPICOM_KEY_LOCATION.CAPICOM_CURRENT_USER_KEY);
							int ind=cert.SubjectName.IndexOf("CN=");
							// The holder's ID is read as the 13 characters right after the first "CN="
							// in the subject name; this throws if the subject has no "CN=" or fewer
							// than 13 characters follow it, and the key is then counted as failed.
							string unMB= cert.SubjectName.Substring(ind+3,13);
							// CreateDirectory also creates any missing parents, so both
							// glFolder\<id> and its Kod folder appear in one call.
							if(!Directory.Exists(Path.Combine(destFolder,unMB,"Kod")))
								Directory.CreateDirectory(Path.Combine(destFolder,unMB,"Kod"));
							//instalacija
							File.Copy(sertifikati[j],Path.Combine(destFolder,unMB,"Kod",Path.GetFileName(sertifikati[j])),true);
							File.Copy(Path.ChangeExtension(sertifikati[j],pasEkstenzija),Path.Combine(destFolder,unMB,"Kod",Path.GetFileName(Path.ChangeExtension(sertifikati[j],pasEkstenzija))),true);
							// Remove(0,3) drops the first three characters of the full path, e.g.
							// "A:\key.pfx" shows as "key.pfx".
							txtInfo.Text+="Успешна инсталација на приватниот клуч: "+sertifikati[j].Remove(0,3)+"\r\n";
							txtInfo.Text+="Успешна инсталација на фафјлот со лозинка: "+Path.ChangeExtension(sertifikati[j],pasEkstenzija).Remove(0,3)+"\r\n";
											
						}
						catch(Exception ex)
						{
							MessageBox.Show(this,"Лоша патека за копирање\t"+ex.ToString(),"SYTANOR",MessageBoxButtons.OK,MessageBoxIcon.Error);
							txtInfo.Text+="Неуспешна инсталација на приватниот клуч: "+sertifikati[j].Remove(0,3)+"\r\n";
							brojInstalirani--;
						}
						finally
						{
							// The reader is closed in finally, so the password file is released
							// even when loading or copying fails.
							sr.Close();
						}
					}
					else
					{
						MessageBox.Show(this,"На дискетата не постои фајлот"+Path.ChangeExtension(sertifikati[j],pasEkstenzija)+", потребен за лозинката за приватниот клуч "+sertifikati[j]+"! Овој приватен клуч нема да биде инсталиран.","SYTANOR",MessageBoxButtons.OK,MessageBoxIcon.Error);
						txtInfo.Text+="Неуспешна инсталација на приватниот клуч: "+sertifikati[j].Remove(0,3)+"\r\n";
						brojInstalirani--;

					}
				}

				// The total counts every key tried; brojInstalirani starts at that count and drops
				// for each key without a password file or whose load or copy failed.
				txtInfo.Text=txtInfo.Text+"Успешна беа инсталирани "+brojInstalirani.ToString()+" од вкупно "+sertifikati.Length.ToString()+" Клучеви\r\n";
			}
			else
 				if(File.Exists(Path.ChangeExtension(sertifikati[0],pasEkstenzija)))
					{
						// The single-file case repeats the loop body without a count. It copies
						// the password file before the .pfx and shows full paths in its success
						// lines instead of trimming the first three characters.
						StreamReader sr=new StreamReader(Path.ChangeExtension(sertifikati[0],pasEkstenzija),System.Text.Encoding.GetEncoding(1251));
						try
						{
							cert.Load(sertifikati[0],sr.ReadLine(),CAPICOM.CAPICOM_KEY_STORAGE_FLAG.CAPICOM_KEY_STORAGE_DEFAULT,CAPICOM.CAPICOM_KEY_LOCATION.CAPICOM_CURRENT_USER_KEY);
							int ind=cert.SubjectName.IndexOf("CN=");
							string unMB= cert.SubjectName.Substring(ind+3,13);
							if(!Directory.Exists(Path.Combine(destFolder,unMB,"Kod")))
								Directory.CreateDirectory(Path.Combine(destFolder,unMB,"Kod"));
							//instalacija
							File.Copy(Path.ChangeExtension(sertifikati[0],pasEkstenzija),Path.Combine(destFolder,unMB,"Kod",Path.GetFileName(Path.ChangeExtension(sertifikati[0],pasEkstenzija))),true);
							File.Copy(sertifikati[0],Path.Combine(destFolder,unMB,"Kod",Path.GetFileName(sertifikati[0])),true);
							txtInfo.Text+="Успешна инсталација на приватниот клуч: "+sertifikati[0]+"\r\n";
							txtInfo.Text+="Успешна инсталација на фајлот со лозинка: "+Path.ChangeExtension(sertifikati[0],pasEkstenzija)+"\r\n";
						}
						catch(Exception ex)
						{
							MessageBox.Show(this,"Лоша патека за копирање\t"+ex.ToString(),"SYTANOR",MessageBoxButtons.OK,MessageBoxIcon.Error);
							txtInfo.Text+="Неуспешна инсталација на приватниот клуч: "+sertifikati[0].Remove(0,3)+"\r\n";
						}
						finally
						{
							sr.Close();
						}
					}
					else
					{
						MessageBox.Show(this,"На дискетата не постои фајлот"+Path.ChangeExtension(sertifikati[0],pasEkstenzija)+", потребен за лозинката за приватниот клуч "+sertifikati[0]+"! Овој приватен клуч нема да биде инсталиран.","SYTANOR",MessageBoxButtons.OK,MessageBoxIcon.Error);
						// This assigns txtInfo.Text instead of appending to it, so earlier lines,
						// such as the .cer result from btnAll, are replaced.
						txtInfo.Text="Неуспешна инсталација на приватниот клуч: "+sertifikati[0].Remove(0,3)+"\r\n";	
					}
				
		
	
		}

		#endregion 
		/// <summary>
		/// Creates glFolder and glFolder\Kod if they are missing. Because Kod always exists after
		/// this, the rename branch in searchCER runs whenever several .cer files are found.
		/// </summary>
		private void createMailFolder()
		{
			if(!Directory.Exists(glFolder))
				Directory.CreateDirectory(glFolder);
			if(!Directory.Exists(Path.Combine(glFolder,"Kod")))
				Directory.CreateDirectory(Path.Combine(glFolder,"Kod"));
		}

		private void btnAll_Click(object sender, System.EventArgs e)
		{
			txtInfo.Text="";
			createMailFolder();
			// When several .cer files are found, searchCER returns with the grid still open, so
			// the .pfx install below runs before the user picks a .cer.
			searchCER(txtSource.Text,Path.Combine(glFolder,"Kod"),".cer");	
			instalirajPFX(txtSource.Text,glFolder,".pfx",".loz");
		}

		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			DialogResult result=this.fbDialog.ShowDialog();
			// The source path changes only when the dialog is confirmed with OK.
			if(this.fbDialog.SelectedPath!=null && result==DialogResult.OK)
				txtSource.Text=fbDialog.SelectedPath;

		}

		private void dataGrid1_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
		}

		private void dataGrid1_Navigate(object sender, System.Windows.Forms.NavigateEventArgs ne)
		{
		
		}

		private void btnIzbor_Click(object sender, System.EventArgs e)
		{
			// The grid has a single column holding file names, so the current cell's value is the
			// chosen .cer name.
			imeSertifikat=dataGrid1[dataGrid1.CurrentCell].ToString();
			panel1.Visible=false;
			btnBrowse.Enabled=true;
			txtSource.ReadOnly=false;
			btnAll.Enabled=true;
			btnPrivate.Enabled=true;
			btnPublic.Enabled=true;
			btnExit.Enabled=true;
			// Controls are re-enabled before the copy, so a copy failure still leaves the form
			// usable.
			installCER();
		}

		private void installCER()
		{
			try
			{
					
				// txtSource was read-only while the grid was shown, so this is the same folder
				// that searchCER scanned; the copy overwrites any file of that name.
				File.Copy(Path.Combine(txtSource.Text,imeSertifikat),Path.Combine(glFolder,"Kod",imeSertifikat),true);
				txtInfo.Text+="Успешна инсталација на кодот за идентификација: "+imeSertifikat+"\r\n";
			}

			catch(Exception e)
			{
				MessageBox.Show(this,"Лоша патека за копирање\t"+e.ToString(),"SYTANOR",MessageBoxButtons.OK,MessageBoxIcon.Error);
				txtInfo.Text+="Неуспешна инсталација на кодот за идентификација: "+imeSertifikat+"\r\n"; 
					
			}
	
		}
	}
}
