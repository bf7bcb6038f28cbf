// Entry of the start: `dotnet run --project example [-- --frames N] [--editor] [--fast]` opens the game as a player would.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		int frames = 300;
		bool editor = false, fast = false;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--frames" && i + 1 < args.Length) frames = int.Parse(args[++i]);
			else if (args[i] == "--editor") editor = true;
			else if (args[i] == "--fast") fast = true;
		}
		// The save lives in a folder of its own, kept between runs.
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")))
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "DrakeAndSully.Example"));
		var log = new ExceptionCounter(Console.Out);
		Console.SetOut(log);

		Scenes.Boot(editor);
		var clock = Stopwatch.StartNew();
		int frame = 0;
		// Paced at 30 frames a second: the game waits in game time for the bucket's answer, which arrives in real time.
		for (; frame < frames && !EngineHost.QuitRequested; frame++)
		{
			try { EngineHost.RunFrame(); }
			catch (Exception e) { Console.Out.WriteLine("Exception: " + e); }
			int wait = (int)((frame + 1) * 1000L / 30 - clock.ElapsedMilliseconds);
			if (!fast && wait > 0) Thread.Sleep(wait);
		}
		EngineHost.SendApplicationQuit();
		BaseManager manager = BaseManager.instance;
		Console.Out.WriteLine("[example] " + frame + " frames, scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name
			+ (manager ? ", screen " + manager.ui.screenManager.actualScreen : "") + ", " + log.count + " exceptions, save in " + Application.persistentDataPath);
		Console.Out.Flush();
		return 0;
	}

	// Passes the game's log through and counts the exceptions it reports (Debug.LogException, and any that escape a frame).
	sealed class ExceptionCounter : TextWriter
	{
		readonly TextWriter _out;
		public int count;
		public ExceptionCounter(TextWriter output) { _out = output; }
		public override Encoding Encoding { get { return _out.Encoding; } }
		public override void Write(char value) { _out.Write(value); }
		public override void Write(string value) { Count(value); _out.Write(value); }
		public override void WriteLine(string value) { Count(value); _out.WriteLine(value); }
		public override void Flush() { _out.Flush(); }
		void Count(string value) { if (value != null && value.StartsWith("Exception: ")) count++; }
	}
}
