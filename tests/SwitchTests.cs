// Starts the built Auto-Mod.exe and Auto-Original.exe as the README does (mono, MONO_IOMAP=all),
// copied into a temporary game folder with a temporary HOME, under the display in DISPLAY (Xvfb).
// A message box is found by its title with xdotool and closed with a key press.
using System.Diagnostics;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Each test builds a game folder of marked files, may write language settings into a private HOME
/// with a stub script, and runs one of the two switchers under mono. Run answers each expected
/// message box by pressing Return, then requires the program to exit with code 0. Afterwards the
/// folder is checked, either against a snapshot taken before the run or pair by pair by file
/// contents. xUnit creates a new instance for each test, so every test gets its own empty folders,
/// and Dispose removes them.
/// </summary>
public class SwitchTests : IDisposable
{
	/// <summary>
	/// Four levels above the test output folder, e.g. from tests/bin/Debug/&lt;target&gt;/ up to
	/// the folder holding the program projects and stubs.
	/// </summary>
	static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
	/// <summary>
	/// Name of the folder above the output folder, e.g. "Debug", so a Debug test run starts the
	/// Debug builds of the programs.
	/// </summary>
	static readonly string Configuration = Path.GetFileName(Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..")));
	/// <summary>
	/// Current names only; the incoming and outgoing copies are derived from them with Named.
	/// </summary>
	static readonly string[] Files = { "models/gta3.img", "data/vehicles.ide", "data/handling.cfg", "text/american.gxt", "data/carcols.dat", "data/carmods.dat" };

	readonly string game = Directory.CreateTempSubdirectory().FullName;
	/// <summary>
	/// Passed as HOME to every started process, so Mono's registry with the language settings is
	/// created here.
	/// </summary>
	readonly string home = Directory.CreateTempSubdirectory().FullName;
	Process program;

	// The files that each program brings in, and the name it keeps the current ones under.
	static string Incoming(string exe) => exe == "Auto-Mod" ? "-mod" : "-original";
	static string Outgoing(string exe) => exe == "Auto-Mod" ? "-original" : "-mod";
	/// <summary>
	/// Inserts the suffix before the last dot: ("data/handling.cfg", "-mod") gives
	/// "data/handling-mod.cfg", and an empty suffix leaves the name unchanged.
	/// </summary>
	static string Named(string file, string suffix) => file.Insert(file.LastIndexOf('.'), suffix);

	void Lay(params string[] suffixes)
	{
		foreach (string file in Files)
			foreach (string suffix in suffixes)
			{
				// The game folder starts empty, and the files sit in models, data and text.
				Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(game, file)));
				// Each file holds its own relative name, so after a switch its content shows which
				// file ended up under which name.
				File.WriteAllText(Path.Combine(game, Named(file, suffix)), Named(file, suffix));
			}
	}

	/// <summary>
	/// One sorted path=content line per file; equal snapshots mean nothing was renamed, added,
	/// removed or rewritten.
	/// </summary>
	string Snapshot() => string.Join("\n", new[] { "models", "data", "text" }
		.SelectMany(d => Directory.GetFiles(Path.Combine(game, d))).Order()
		.Select(f => Path.GetRelativePath(game, f) + "=" + File.ReadAllText(f)));

	/// <summary>
	/// Reads the language kept in Mono's file-based registry under HOME; if the pattern doesn't
	/// match, the group value is an empty string.
	/// </summary>
	string Sprache() => Regex.Match(File.ReadAllText(Path.Combine(home, ".mono/registry/CurrentUser/software/gta sa spiel-wähler/values.xml")),
		"name=\"Sprache\"\\s+type=\"string\">([^<]*)<").Groups[1].Value;

	static string Call(string file, string arguments, string home)
	{
		var info = new ProcessStartInfo(file, arguments) { RedirectStandardOutput = true, RedirectStandardError = true };
		info.Environment["HOME"] = home;
		using var process = Process.Start(info);
		// Output is read to the end before waiting; trimming makes an xdotool search without a
		// match return "".
		string output = process.StandardOutput.ReadToEnd();
		process.WaitForExit();
		return output.Trim();
	}

	// Settings from the Game-Selector stand-in (none when language is null), then the program;
	// each title must show up in turn and is closed, and then the program must end by itself.
	void Run(string exe, string language, params string[] titles)
	{
		// With null the registry stays empty, as if the Game-Selector had never run.
		if (language != null)
			Call("bash", $"\"{Root}/stubs/game-selector.sh\" american {language}", home);
		string bin = Path.Combine(Root, exe, "bin", Configuration, "net48");
		foreach (string file in Directory.GetFiles(bin))
			File.Copy(file, Path.Combine(game, Path.GetFileName(file)));
		var info = new ProcessStartInfo("mono", $"\"{Path.Combine(game, exe + ".exe")}\"") { WorkingDirectory = game };
		info.Environment["HOME"] = home;
		// Makes mono map Windows-style paths, backslashes and letter case included.
		info.Environment["MONO_IOMAP"] = "all";
		program = Process.Start(info);
		foreach (string title in titles)
		{
			string window = "";
			// Polls every 200 ms for up to 30 s and stops early once the program has exited, since
			// no box can appear after that.
			for (var clock = Stopwatch.StartNew(); window == "" && clock.Elapsed.TotalSeconds < 30 && !program.HasExited; Thread.Sleep(200))
				window = Call("xdotool", $"search --onlyvisible --name \"^{title}$\"", home);
			Assert.True(window != "", $"no window \"{title}\"");
			// Several matches give one id per line; only the first gets the key press.
			Call("xdotool", $"key --window {window.Split('\n')[0]} Return", home);
		}
		// An unexpected extra box would keep the program open, so it fails here.
		Assert.True(program.WaitForExit(30000), "the program did not end by itself");
		Assert.Equal(0, program.ExitCode);
	}

	[Theory]
	[InlineData("Auto-Mod")]
	[InlineData("Auto-Original")]
	public void SwitchRenamesEveryPairAndEndsSilently(string exe)
	{
		Lay("", Incoming(exe));
		Run(exe, "english");
		foreach (string file in Files)
		{
			// The current name holds the incoming content, the outgoing name the former current
			// content, and the incoming name is gone.
			Assert.Equal(Named(file, Incoming(exe)), File.ReadAllText(Path.Combine(game, file)));
			Assert.Equal(file, File.ReadAllText(Path.Combine(game, Named(file, Outgoing(exe)))));
			Assert.False(File.Exists(Path.Combine(game, Named(file, Incoming(exe)))));
		}
	}

	[Theory]
	[InlineData("Auto-Mod", "english", "Files not found")]
	[InlineData("Auto-Mod", "deutsch", "Dateien nicht gefunden")]
	[InlineData("Auto-Original", "english", "Files not found")]
	[InlineData("Auto-Original", "deutsch", "Dateien nicht gefunden")]
	public void MissingFileStopsTheSwitch(string exe, string language, string title)
	{
		Lay("", Incoming(exe));
		// Without one incoming file, the later snapshot shows that no pair was renamed.
		File.Delete(Path.Combine(game, Named("text/american.gxt", Incoming(exe))));
		string before = Snapshot();
		Run(exe, language, title);
		Assert.Equal(before, Snapshot());
	}

	[Theory]
	[InlineData("Auto-Mod")]
	[InlineData("Auto-Original")]
	public void AlreadySwitchedGameIsLeftAlone(string exe)
	{
		// Only outgoing copies exist, as after this program has already run; no box is expected.
		Lay("", Outgoing(exe));
		string before = Snapshot();
		Run(exe, "english");
		Assert.Equal(before, Snapshot());
	}

	[Theory]
	[InlineData("Auto-Mod")]
	[InlineData("Auto-Original")]
	public void WithoutGameSelectorSettingsNothingIsDone(string exe)
	{
		Lay("", Incoming(exe));
		string before = Snapshot();
		Run(exe, null, "Language-file not defined");
		Assert.Equal(before, Snapshot());
		// No stub wrote the registry, so the program itself must have set Sprache to english.
		Assert.Equal("english", Sprache());
	}

	[Theory]
	[InlineData("Auto-Mod")]
	[InlineData("Auto-Original")]
	public void InvalidLanguageIsReportedAndResetToEnglish(string exe)
	{
		// No files are laid, so the file check fails right after the language message.
		Run(exe, "klingon", "Invalid Language", "Files not found");
		Assert.Equal("english", Sprache());
	}

	[Theory]
	[InlineData("Auto-Mod")]
	[InlineData("Auto-Original")]
	public void FailedRenameIsReported(string exe)
	{
		Lay("", Incoming(exe));
		// The outgoing name of carmods.dat is already taken, so that rename can't complete.
		File.WriteAllText(Path.Combine(game, Named("data/carmods.dat", Outgoing(exe))), "in the way");
		Run(exe, "english", "Error");
	}

	public void Dispose()
	{
		// Still running when an assertion failed during Run; killing it lets the folders be
		// deleted.
		if (program != null && !program.HasExited)
			program.Kill();
		Directory.Delete(game, true);
		Directory.Delete(home, true);
	}
}
