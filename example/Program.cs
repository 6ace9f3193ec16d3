using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start: does the engine host's part. Builds the Menu scene and runs frames until
/// Application.Quit; each line on standard input is input for the next frame.
/// </summary>
public static class Program
{
	public static int Main(string[] a_args)
	{
		if (a_args.Length < 2)
		{
			Console.WriteLine("usage: Example <data folder> <layout server root address>");
			return 2;
		}

		ConcurrentQueue<string> input = new ConcurrentQueue<string>();
		Thread reader = new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				input.Enqueue(line);
			}
		});
		reader.IsBackground = true;
		reader.Start();

		Scenes.Start(a_args[0], a_args[1]);

		Stopwatch clock = Stopwatch.StartNew();
		while (!Engine.QuitRequested)
		{
			Thread.Sleep(20);
			Engine.RunFrame((float)clock.Elapsed.TotalSeconds);
			clock.Restart();

			string line;
			if (input.TryDequeue(out line))
			{
				Scenes.HandleInput(line);
			}
		}
		return 0;
	}
}
