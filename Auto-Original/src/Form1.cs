using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;

namespace Umbenennen_2
{
	/// <summary>
	/// Single-window tool that swaps a set of modded game data files for their original backups,
	/// then closes itself straight after loading without waiting for user input.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// Holds either "english" or "deutsch" after Form1_Load has normalised it, and picks the
		/// message text for every dialog shown.
		/// </summary>
		private string language;
		
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Each data file has three names: the active name the game reads, a "-mod" name where the
		/// displaced active file is parked, and an "-original" backup that is moved into the active
		/// name.
		/// </summary>
		string gtaModFile = Application.StartupPath+"\\models\\gta3-mod.img";
		string gtaNormalFile = Application.StartupPath+"\\models\\gta3.img";
		string gtaNormalBackupFile = Application.StartupPath+"\\models\\gta3-original.img";
		string vehiclesModFile = Application.StartupPath+"\\data\\vehicles-mod.ide";
		string vehiclesNormalFile = Application.StartupPath+"\\data\\vehicles.ide";
		string vehiclesNormalBackupFile = Application.StartupPath+"\\data\\vehicles-original.ide";
		string handlingModFile = Application.StartupPath+"\\data\\handling-mod.cfg";
		string handlingNormalFile = Application.StartupPath+"\\data\\handling.cfg";
		string handlingNormalBackupFile = Application.StartupPath+"\\data\\handling-original.cfg";
		string carcolsModFile = Application.StartupPath+"\\data\\carcols-mod.dat";
		string carcolsNormalFile = Application.StartupPath+"\\data\\carcols.dat";
		string carcolsNormalBackupFile = Application.StartupPath+"\\data\\carcols-original.dat";
		string carmodsModFile = Application.StartupPath+"\\data\\carmods-mod.dat";
		string carmodsNormalFile = Application.StartupPath+"\\data\\carmods.dat";
		string carmodsNormalBackupFile = Application.StartupPath+"\\data\\carmods-original.dat";

		
		
		public Form1()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		/// <summary>
		/// The client area is zero pixels high because the form only exists to run Form1_Load,
		/// which closes it at the end.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			this.SuspendLayout();
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.Gainsboro;
			this.ClientSize = new System.Drawing.Size(262, 0);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "Form1";
			this.Text = "Auto-Original Spiel-Wähler";
			this.Load += new System.EventHandler(this.Form1_Load);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// WinForms needs a single-threaded apartment for its message loop and dialogs.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new Form1());
		}


	// Für "Auto-Orginal":

		private void Form1_Load(object sender, System.EventArgs e)
		{
		// Überprüfen ob in der Registry die GXT-Sprachdatei definiert ist:
			RegistryKey secondarySettings = Registry.CurrentUser.OpenSubKey("Software\\GTA SA Spiel-Wähler", true);
			// OpenSubKey returns null when the key is absent, so the key is created to give the
			// later GetValue and SetValue calls a valid handle.
			if(secondarySettings==null){
				secondarySettings = Registry.CurrentUser.CreateSubKey("Software\\GTA SA Spiel-Wähler");
			}
			// GetValue returns null for a missing value, and each of these nulls is handled below.
			string language_file_name = (string)secondarySettings.GetValue("GXT-Sprachdatei");
			string firstSelect = (string)secondarySettings.GetValue("FirstSelect");
			
			language = (string)secondarySettings.GetValue("Sprache");
			
			// A missing or unrecognised language is reset to "english" and written back, so later
			// runs start from a valid value.
			if(language == null){
				language = "english";
				secondarySettings.SetValue("Sprache", "english");
			}else if(language != "english" && language != "deutsch"){
				MessageBox.Show("Invalid language.\r\nThe registry data has been changed!", 
									"Invalid Language", 
									MessageBoxButtons.OK, 
									MessageBoxIcon.Hand);
				language = "english";
				secondarySettings.SetValue("Sprache", "english");
			}
			
			// Both values must already be set, with FirstSelect equal to "1"; otherwise the swap
			// is refused and the user is sent to run the other selector first.
			if(language_file_name != null && 
				firstSelect != null && 
				firstSelect == "1" && 
				(language == "english" || language == "deutsch")
				){
				// The text file's base name comes from the registry, so its three names are built
				// here rather than as fields.
				string languageModFile = Application.StartupPath+"\\text\\"+language_file_name+"-mod.gxt";
				string languageNormalFile = Application.StartupPath+"\\text\\"+language_file_name+".gxt";
				string languageNormalBackupFile = Application.StartupPath+"\\text\\"+language_file_name+"-original.gxt";
				
				// If every mod file and every active file already exist, nothing is moved and the
				// form simply closes.
				if(!(File.Exists(gtaModFile) && 
					File.Exists(vehiclesModFile) && 
					File.Exists(handlingModFile) && 
					File.Exists(languageModFile) && 
					File.Exists(carcolsModFile) && 
					File.Exists(carmodsModFile) && 
					File.Exists(gtaNormalFile) && 
					File.Exists(vehiclesNormalFile) && 
					File.Exists(handlingNormalFile) && 
					File.Exists(languageNormalFile) && 
					File.Exists(carcolsNormalFile) && 
					File.Exists(carmodsNormalFile))){
				
				
					// Each file gets its own bit: the six "-original" backups use 1 to 32 and the
					// six active files use 64 to 2048, so the sum identifies exactly which files
					// are present.
					int foundFiles = 0;
					if(File.Exists(gtaNormalBackupFile))
						foundFiles += 1;
					if(File.Exists(vehiclesNormalBackupFile))
						foundFiles += 2;
					if(File.Exists(handlingNormalBackupFile))
						foundFiles += 4;
					if(File.Exists(languageNormalBackupFile))
						foundFiles += 8;
					if(File.Exists(carcolsNormalBackupFile))
						foundFiles += 16;
					if(File.Exists(carmodsNormalBackupFile))
						foundFiles += 32;
					
					if(File.Exists(gtaNormalFile))
						foundFiles += 64;
					if(File.Exists(vehiclesNormalFile))
						foundFiles += 128;
					if(File.Exists(handlingNormalFile))
						foundFiles += 256;
					if(File.Exists(languageNormalFile))
						foundFiles += 512;
					if(File.Exists(carcolsNormalFile))
						foundFiles += 1024;
					if(File.Exists(carmodsNormalFile))
						foundFiles += 2048;
					
					// 4095 equals 2^12 minus 1, meaning all twelve bits are set and every backup
					// and active file is present.
					if(foundFiles==4095){
						try{
							// The active file must be renamed away first, because File.Move throws
							// when its destination already exists; only then can the backup take
							// the active name.
							File.Move(gtaNormalFile, gtaModFile);
							File.Move(gtaNormalBackupFile, gtaNormalFile);
						
							File.Move(vehiclesNormalFile, vehiclesModFile);
							File.Move(vehiclesNormalBackupFile, vehiclesNormalFile);
						
							File.Move(handlingNormalFile, handlingModFile);
							File.Move(handlingNormalBackupFile, handlingNormalFile);
						
							File.Move(languageNormalFile, languageModFile);
							File.Move(languageNormalBackupFile, languageNormalFile);
						
							File.Move(carcolsNormalFile, carcolsModFile);
							File.Move(carcolsNormalBackupFile, carcolsNormalFile);
						
							File.Move(carmodsNormalFile, carmodsModFile);
							File.Move(carmodsNormalBackupFile, carmodsNormalFile);
						}catch{
							if(language == "deutsch"){
								MessageBox.Show("Fehler! Bitte überprüfen Sie die Dateien!", 
												"Fehler", 
												MessageBoxButtons.OK, 
												MessageBoxIcon.Hand);
							}else{
								MessageBox.Show("Error! Please check the files", 
												"Error", 
												MessageBoxButtons.OK, 
												MessageBoxIcon.Hand);
							}
						}
					}else{
						// The mask is decoded from the highest bit down, subtracting each bit that
						// is present. Example: everything except handling.cfg gives 3839; it
						// passes 2048 (leaving 1791), 1024 (767) and 512 (255), then 255 is below
						// 256, so "handling.cfg" is listed, and the remaining 255 passes every
						// lower check.
						string missingFiles="";
						
						if(foundFiles >= 2048){
							foundFiles -= 2048;
						}else{
							missingFiles += "\r\ncarmods.dat";
						}
						if(foundFiles >= 1024){
							foundFiles -= 1024;
						}else{
							missingFiles += "\r\ncarcols.dat";
						}
						if(foundFiles >= 512){
							foundFiles -= 512;
						}else{
							// The text file's name comes from the registry value, so the message
							// shows the real name rather than a fixed one.
							missingFiles += "\r\n"+language_file_name+".gxt";
						}
						if(foundFiles >= 256){
							foundFiles -= 256;
						}else{
							missingFiles += "\r\nhandling.cfg";
						}
						if(foundFiles >= 128){
							foundFiles -= 128;
						}else{
							missingFiles += "\r\nvehicles.ide";
						}
						if(foundFiles >= 64){
							foundFiles -= 64;
						}else{
							missingFiles += "\r\ngta3.img";
						}
						
						if(foundFiles >= 32){
							foundFiles -= 32;
						}else{
							missingFiles += "\r\ncarmods-original.dat";
						}
						if(foundFiles >= 16){
							foundFiles -= 16;
						}else{
							missingFiles += "\r\ncarcols-original.dat";
						}
						if(foundFiles >= 8){
							foundFiles -= 8;
						}else{
							missingFiles += "\r\n"+language_file_name+"-original.gxt";
						}
						if(foundFiles >= 4){
							foundFiles -= 4;
						}else{
							missingFiles += "\r\nhandling-original.cfg";
						}
						if(foundFiles >= 2){
							foundFiles -= 2;
						}else{
							missingFiles += "\r\nvehicles-original.ide";
						}
						if(foundFiles >= 1){
							foundFiles -= 1;
						}else{
							missingFiles += "\r\ngta3-original.img";
						}
						
						// The missing-file list is language-neutral, so only the surrounding text
						// changes with the language.
						if(language == "deutsch"){
							MessageBox.Show("Originales Spiel konnte nicht ausgewählt werden. Folgende Dateien fehlen:\r\n"
											+missingFiles+
											"\r\n\nBitte überprüfen Sie die Dateinamen.", 
											"Dateien nicht gefunden", 
											MessageBoxButtons.OK, 
											MessageBoxIcon.Exclamation);
						}else{
							MessageBox.Show("Original Game wasn't able to be selected. The following files are missing:\r\n"
											+missingFiles+
											"\r\n\nPlease check the filenames.", 
											"Files not found", 
											MessageBoxButtons.OK, 
											MessageBoxIcon.Exclamation);
						}
					}
				}
			}else{
				// Reached when the text-file name or the FirstSelect flag has not been stored yet.
				if(language == "deutsch"){
					MessageBox.Show("Sprachdatei noch nicht definiert.\r\nÖffnen Sie bitte zuerst den Spiel-Wähler.\r\n\nOperation wird abgebrochen.", 
									"Sprachdatei noch nicht definiert", 
									MessageBoxButtons.OK, 
									MessageBoxIcon.Hand);
				}else{
					MessageBox.Show("Language-file isn't yet defined.\r\nPlease open the Game-Selector first.\r\n\nOperation will be canceled.", 
									"Language-file not defined", 
									MessageBoxButtons.OK, 
									MessageBoxIcon.Hand);
				}
			}
			// Closing the form in its Load handler ends Application.Run, so the program exits
			// after a single pass.
			secondarySettings.Close();
			Close();
		}
	}
}
