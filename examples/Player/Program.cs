using System;
using UnityEngine;

// Does the engine's part for the game: puts Main on a GameObject, sets the device from the options,
// then steps frames as the commands on standard input say, until they end or the game quits.
public static class Player
{
	public static Main Launch(params string[] args)
	{
		Host.Reset();
		MSDK.deviceLanguage = "EN";
		MSDK.deviceCountry = "US";
		MSDK.deviceIsTV = false;
		AdColony.videoAvailable = true;
		GoogleServicesPlugin.playerLoggedIn = false;
		bool admin = false, demo = false;
		for (int i = 0; i < args.Length; i++)
		{
			switch (args[i])
			{
				case "--screen":
					string[] size = args[++i].Split('x');
					Host.SetScreen(int.Parse(size[0]), int.Parse(size[1]));
					break;
				case "--offline": Host.Internet = false; break;
				case "--controller": Host.Controller = true; break;
				case "--language": MSDK.deviceLanguage = args[++i].ToUpperInvariant(); break;
				case "--country": MSDK.deviceCountry = args[++i].ToUpperInvariant(); break;
				case "--tv": MSDK.deviceIsTV = true; break;
				case "--amazon": SystemInfo.deviceModel = "Amazon AFTB"; break;
				case "--admin": admin = true; break;
				case "--demo": demo = true; break;
				case "--no-video": AdColony.videoAvailable = false; break;
				default: throw new ArgumentException("unknown option " + args[i]);
			}
		}
		Main main = new GameObject("Main").AddComponent<Main>();
		main.AdminMode = admin;
		main.DemoMode = demo;
		return main;
	}

	// frames N | tap X Y | key NAME
	public static void Run(string line)
	{
		string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
		{
			return;
		}
		switch (words[0])
		{
			case "frames": Host.Step(int.Parse(words[1])); break;
			case "tap": Host.Tap(float.Parse(words[1]), float.Parse(words[2])); break;
			case "key": Host.Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true)); break;
			default: Console.WriteLine("unknown command: " + line); break;
		}
	}

	public static int Main(string[] args)
	{
		Launch(args);
		string line;
		while (Host.Running && (line = Console.ReadLine()) != null)
		{
			Run(line);
		}
		return 0;
	}
}
