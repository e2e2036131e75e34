using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Boots the game as host/ does, in a fresh engine and a fresh save folder, and drives it as a player would.
/// </summary>
public static class GameFixture {
	
	public static void Boot(Action<VD_GameLoader> configure = null, string saveFolder = null) {
		// On failure, the message holds the engine's log.
		Assert.True(Start(configure, saveFolder), string.Join("\n", EngineHost.Log));
	}
	
	// A new run of the game on that save folder (a new one if null), with the prefabs as configure leaves them; whether
	// the boot loaded the starting level with no exception.
	public static bool Start(Action<VD_GameLoader> configure, string saveFolder) {
		// A new run starts without the configuration manager that the last one made (a static singleton).
		typeof(VD_ConfigurationManager).GetField("mInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		EngineHost.Reset();
		// A fresh folder per run keeps saved profiles from leaking between tests.
		EngineHost.PersistentDataPath = saveFolder ?? NewSaveFolder();
		// Tests rely on this size. LevelJobTests expects an orthographic size of 180 at 720 high.
		Screen.SetResolution(1280, 720, false);
		// The boot's log lines are discarded.
		return GameBoot.Boot(line => { }, configure);
	}
	
	public static string NewSaveFolder() {
		string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		return folder;
	}
	
	public static T Find<T>() where T : UnityEngine.Object {
		// This is null when no object of that type exists.
		return UnityEngine.Object.FindObjectOfType(typeof(T)) as T;
	}
	
	// Presses and releases a key over two frames.
	public static void Press(KeyCode key) {
		Input.SetKey(key, true);
		EngineHost.RunFrame();
		Input.SetKey(key, false);
		EngineHost.RunFrame();
	}
	
	public static void Frames(int n) {
		EngineHost.RunFrames(n);
	}
	
	// No behaviour threw since the last boot.
	public static void NoExceptions() {
		Assert.True(EngineHost.Exceptions.Count == 0, string.Join("\n", EngineHost.Exceptions));
	}
}
