/*
 * Reads settings from a registry key under the current user, normalises the language, and, when a
 * GXT base name is stored and FirstSelect is "1", puts a modded game in place by renaming six game
 * files. Each active file is renamed to its "-original" backup, and its "-mod" counterpart then
 * takes the active name. Before any rename, a bitmask records which of the twelve mod and active
 * files exist. Only a full mask starts the moves; any other mask is decoded into a list of missing
 * names. The form has zero client height and closes at the end of Load, so each start performs one
 * pass.
 */
namespace Umbenennen_2   {

/// <summary>
/// GTA SA Game-Selector - Auto-Moder
/// </summary>
public class Form1 : System.Windows.Forms.Form
{
#region Declaration of Elements
	/// <summary>
	/// InitializeComponent never assigns this container, so Dispose skips it while it stays null.
	/// </summary>
	private System.ComponentModel.Container components = null;
	
	/// <summary>
	/// Each file type has three paths under the start folder: the "-mod" source, the active name,
	/// and the "-original" backup. Form1_Load moves the active file to the backup name, then moves
	/// the mod file to the active name.
	/// </summary>
	private string gtaModFile = System.Windows.Forms.Application.StartupPath + @"\models\gta3-mod.img";
	private string gtaNormalFile = System.Windows.Forms.Application.StartupPath + @"\models\gta3.img";
	private string gtaNormalBackupFile = System.Windows.Forms.Application.StartupPath  + @"\models\gta3-original.img";
	
	private string vehiclesModFile = System.Windows.Forms.Application.StartupPath + @"\data\vehicles-mod.ide";
	private string vehiclesNormalFile = System.Windows.Forms.Application.StartupPath + @"\data\vehicles.ide";
	private string vehiclesNormalBackupFile = System.Windows.Forms.Application.StartupPath + @"\data\vehicles-original.ide";
	
	private string handlingModFile = System.Windows.Forms.Application.StartupPath + @"\data\handling-mod.cfg";
	private string handlingNormalFile = System.Windows.Forms.Application.StartupPath + @"\data\handling.cfg";
	private string handlingNormalBackupFile = System.Windows.Forms.Application.StartupPath + @"\data\handling-original.cfg";
	
	private string carcolsModFile = System.Windows.Forms.Application.StartupPath + @"\data\carcols-mod.dat";
	private string carcolsNormalFile = System.Windows.Forms.Application.StartupPath + @"\data\carcols.dat";
	private string carcolsNormalBackupFile = System.Windows.Forms.Application.StartupPath + @"\data\carcols-original.dat";
	
	private string carmodsModFile = System.Windows.Forms.Application.StartupPath + @"\data\carmods-mod.dat";
	private string carmodsNormalFile = System.Windows.Forms.Application.StartupPath + @"\data\carmods.dat";
	private string carmodsNormalBackupFile = System.Windows.Forms.Application.StartupPath + @"\data\carmods-original.dat";
	
	/// <summary>
	/// Form1_Load sets this to "english" or "deutsch" before anything reads it; it picks the
	/// language of every message box.
	/// </summary>
	private string language;
#endregion

	public Form1()
	{

		InitializeComponent();
	}
#region Form dispose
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
#endregion

#region Windows Form Designer generated code
	/// <summary>
	/// A client height of 0 leaves only the title bar, and all of the program's work runs in the
	/// Load handler wired here.
	/// </summary>
	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
		this.SuspendLayout();
		this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
		this.BackColor = System.Drawing.Color.Gainsboro;
		this.ClientSize = new System.Drawing.Size(241, 0);
		this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
		this.Name = "Form1";
		this.Text = "Auto-Mod Spiel-Wähler";
		this.Load += new System.EventHandler(this.Form1_Load);
		this.ResumeLayout(false);

	}
#endregion


#region Start-Methode
	/// <summary>
	/// The main entry point for the application.
	/// </summary>
	[System.STAThread]
	static void Main() 
	{
		// Run returns once Form1_Load calls Close, so the process exits after a single load.
		System.Windows.Forms.Application.Run(new Form1());
	}
#endregion 

#region Form Load Loop
	private void Form1_Load(object sender, System.EventArgs e)
	{
		//Init Registry Keys für Spiel-Wähler
		Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\GTA SA Spiel-Wähler", true);
		// OpenSubKey returns null when the key is absent. CreateSubKey creates it writable, so the
		// SetValue calls below succeed either way.
		if (key == null)
			key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\GTA SA Spiel-Wähler");
		//Werte auslesen
		string gxtFile = (string)key.GetValue("GXT-Sprachdatei");
		// GetValue returns null for an absent value, and a null here sends control to the "not
		// defined" message branch.
		string GameSelected = (string)key.GetValue("FirstSelect");
		this.language = (string)key.GetValue("Sprache");
		if (this.language == null)
		{
			this.language = "english";
			key.SetValue("Sprache", "english");
		}
		else
		{
			// Any other stored value is reported once and overwritten with "english", so the next
			// start shows no error.
			if (this.language != "english" && this.language != "deutsch")
			{
				System.Windows.Forms.MessageBox.Show("Invalid language.\r\nThe registry data has been changed!",
					"Invalid Language", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
				this.language = "english";
				key.SetValue("Sprache", "english");
			}
		}
		//Schauen ob die GXT-Datei nicht leer ist
		if (gxtFile != null && GameSelected != null && GameSelected == "1" && (this.language == "english" || this.language == "deutsch"))
		{
			//Variablen deklariert, gebraucht für das restliche Programm
			string gxtFileModPath = System.Windows.Forms.Application.StartupPath + @"\text\" + gxtFile + "-mod.gxt";
			// The three GXT paths follow the same scheme as the fields, for example a stored name
			// "abc" gives text\abc.gxt, text\abc-mod.gxt and text\abc-original.gxt.
			string gxtFileNormalPath = System.Windows.Forms.Application.StartupPath + @"\text\" + gxtFile + ".gxt";
			string gxtFileNormalBackupPath = System.Windows.Forms.Application.StartupPath + @"\text\" + gxtFile + "-original.gxt";
			//Schauen ob die Original-Sicherungen und Dateien bereits vorhanden sind, wenn ja, wird abgebrochen.
			if (!(System.IO.File.Exists(this.gtaNormalBackupFile) && System.IO.File.Exists(this.vehiclesNormalBackupFile) 
				&& System.IO.File.Exists(this.handlingNormalBackupFile) && System.IO.File.Exists(gxtFileNormalBackupPath)
				&& System.IO.File.Exists(this.carcolsNormalBackupFile) && System.IO.File.Exists(this.carmodsNormalBackupFile)
				&& System.IO.File.Exists(this.gtaNormalFile) && System.IO.File.Exists(this.vehiclesNormalFile) 
				&& System.IO.File.Exists(this.handlingNormalFile) && System.IO.File.Exists(gxtFileNormalPath)
				&& System.IO.File.Exists(this.carcolsNormalFile) && System.IO.File.Exists(this.carmodsNormalFile)))
			{
				#region Schaun welche Dateien vorhanden sind
				// Each file adds its own power of two: bits 1 to 32 for the six mod files and 64
				// to 2048 for the six active files. A full sum of 4095 (2^12 - 1) means all twelve
				// exist.
				int FileMoveCommand = 0;
				//Schauen ob man die Mod-Datei finden kann
				if (System.IO.File.Exists(this.gtaModFile))
				{
					FileMoveCommand += 1;
				}
				if (System.IO.File.Exists(this.vehiclesModFile))
				{
					FileMoveCommand += 2;
				}
				if (System.IO.File.Exists(this.handlingModFile))
				{
					FileMoveCommand += 4;
				}
				if (System.IO.File.Exists(gxtFileModPath))
				{
					FileMoveCommand += 8;
				}
				if (System.IO.File.Exists(this.carcolsModFile))
				{
					FileMoveCommand += 16;
				}
				if (System.IO.File.Exists(this.carmodsModFile))
				{
					FileMoveCommand += 32;
				}
				//Schauen ob man die originalen Dateien findet
				if (System.IO.File.Exists(this.gtaNormalFile))
				{
					FileMoveCommand += 64;
				}
				if (System.IO.File.Exists(this.vehiclesNormalFile))
				{
					FileMoveCommand += 128;
				}
				if (System.IO.File.Exists(this.handlingNormalFile))
				{
					FileMoveCommand += 256;
				}
				if (System.IO.File.Exists(gxtFileNormalPath))
				{
					FileMoveCommand += 512;
				}
				if (System.IO.File.Exists(this.carcolsNormalFile))
				{
					FileMoveCommand += 1024;
				}
				if (System.IO.File.Exists(this.carmodsNormalFile))
				{
					FileMoveCommand += 2048;
				}
				#endregion
				//Wenn alle Dateien vorhanden, wird die Dateien benannt -> Game-Selection
                if (FileMoveCommand == 4095)
				{
					try
					{
						// Within each pair the active file must be moved first so its name is
						// free, because File.Move throws when the destination already exists. If
						// any move throws, the catch shows a message and later pairs are not
						// attempted.
						System.IO.File.Move(this.gtaNormalFile, this.gtaNormalBackupFile);
						System.IO.File.Move(this.gtaModFile, this.gtaNormalFile);
						
						System.IO.File.Move(this.vehiclesNormalFile, this.vehiclesNormalBackupFile);
						System.IO.File.Move(this.vehiclesModFile, this.vehiclesNormalFile);
						
						System.IO.File.Move(this.handlingNormalFile, this.handlingNormalBackupFile);
						System.IO.File.Move(this.handlingModFile, this.handlingNormalFile);
						
						System.IO.File.Move(gxtFileNormalPath, gxtFileNormalBackupPath);
						System.IO.File.Move(gxtFileModPath, gxtFileNormalPath);
						
						System.IO.File.Move(this.carcolsNormalFile, this.carcolsNormalBackupFile);
						System.IO.File.Move(this.carcolsModFile, this.carcolsNormalFile);
						
						System.IO.File.Move(this.carmodsNormalFile, this.carmodsNormalBackupFile);
						System.IO.File.Move(this.carmodsModFile, this.carmodsNormalFile);
					}
					catch
					{
						//Error-Message: "Fehler! Bitte überprüfen Sie die Dateien!"
						if (this.language == "deutsch")
							System.Windows.Forms.MessageBox.Show("Fehler! Bitte überprüfen Sie die Dateien!", "Fehler",
								System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
						else
							System.Windows.Forms.MessageBox.Show("Error! Please check the files", "Error",
								System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
					}
				}
				else
				{
					//Schauen welche Mod-Dateien genau fehlen und ausgeben.
					string missingFiles = "";
					// The flags are decoded from the highest down. Each flag exceeds the sum of
					// all lower ones, so ">=" tests its bit and subtracting clears it. For a mask
					// of 4031 (gta3.img absent), 2048 through 128 are subtracted, leaving 63. The
					// test 63 >= 64 fails, so gta3.img is listed. Then 32 through 1 bring it to 0.
					if (FileMoveCommand >= 2048)
					{
						FileMoveCommand -= 2048;
					}
					else
						missingFiles += "\r\ncarmods.dat";
					if (FileMoveCommand >= 1024)
					{
						FileMoveCommand -= 1024;
					}
					else
						missingFiles += "\r\ncarcols.dat";
					if (FileMoveCommand >= 512)
					{
						FileMoveCommand -= 512;
					}
					else
						missingFiles += "\r\n" + gxtFile + ".gxt";
					if (FileMoveCommand >= 256)
					{
						FileMoveCommand -= 256;
					}
					else
						missingFiles += "\r\nhandling.cfg";
					if (FileMoveCommand >= 128)
					{
						FileMoveCommand -= 128;
					}
					else
						missingFiles += "\r\nvehicles.ide";
					if (FileMoveCommand >= 64)
					{
						FileMoveCommand -= 64;
					}
					else
						missingFiles += "\r\ngta3.img";
					// From here down the flags belong to the "-mod" files, so these names are what
					// the user must provide beside the active files.
					if (FileMoveCommand >= 32)
					{
						FileMoveCommand -= 32;
					}
					else
						missingFiles += "\r\ncarmods-mod.dat";
					if (FileMoveCommand >= 16)
					{
						FileMoveCommand -= 16;
					}
					else
						missingFiles += "\r\ncarcols-mod.dat";
					if (FileMoveCommand >= 8)
					{
						FileMoveCommand -= 8;
					}
					else
						missingFiles += "\r\n" + gxtFile + "-mod.gxt";
					if (FileMoveCommand >= 4)
					{
						FileMoveCommand -= 4;
					}
					else
						missingFiles += "\r\nhandling-mod.cfg";
					if (FileMoveCommand >= 2)
					{
						FileMoveCommand -= 2;
					}
					else
						missingFiles += "\r\nvehicles-mod.ide";
					if (FileMoveCommand >= 1)
					{
						FileMoveCommand -= 1;
					}
					else
						missingFiles += "\r\ngta3-mod.img";
					
					// missingFiles starts each name with a line break, so the box lists one file
					// per line under the heading.
					if (this.language == "deutsch")
						System.Windows.Forms.MessageBox.Show("Gemoddetes Spiel konnte nicht ausgewählt werden. Folgende Dateien fehlen:\r\n" + missingFiles
							+"\r\n\nBitte überprüfen Sie die Dateinamen.", "Dateien nicht gefunden",
							System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
					else
						System.Windows.Forms.MessageBox.Show("Modified Game wasn't able to be selected. The following files are missing:\r\n" + missingFiles
							+"\r\n\nPlease check the filenames.", "Files not found",
							System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
				}
			}
		}
		else
		{
			//Sprachdatei undefiniert-Error
			if (this.language == "deutsch")
				System.Windows.Forms.MessageBox.Show("Sprachdatei noch nicht definiert.\r\nÖffnen Sie bitte zuerst den Spiel-Wähler.\r\n\nOperation wird abgebrochen.",
					"Sprachdatei noch nicht definiert", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			else
				System.Windows.Forms.MessageBox.Show("Language-file isn't yet defined.\r\nPlease open the Game-Selector first.\r\n\nOperation will be canceled.",
					"Language-file not defined", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
		}
		// The key is released before Close, which ends Application.Run and the program on every
		// path through this handler.
		key.Close();
		this.Close();
		//Beenden -> also Programmende!
	}
#endregion
}
}
