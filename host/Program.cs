using System;
using System.IO;
using UnityEngine;

// Starts the game as the Unity player would: the screen, the save folder, the bootstrap object, then frames.
public static class Program {
	
	public static int Main(string[] args) {
		Screen.SetResolution(1280, 720, false);
		EngineHost.PersistentDataPath = args.Length > 0 ? args[0] : Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
		Directory.CreateDirectory(EngineHost.PersistentDataPath);
		
		bool booted = GameBoot.Boot(Console.WriteLine);
		Console.WriteLine(booted ? "boot: ok" : "boot: failed");
		return booted ? 0 : 1;
	}
}
