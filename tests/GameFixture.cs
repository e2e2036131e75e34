using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Boots the game as host/ does, in a fresh engine and a fresh save folder, and drives it as a player would.
/// </summary>
public static class GameFixture {
	
	public static void Boot() {
		EngineHost.Reset();
		EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(EngineHost.PersistentDataPath);
		Screen.SetResolution(1280, 720, false);
		Assert.True(GameBoot.Boot(line => { }), string.Join("\n", EngineHost.Log));
	}
	
	public static T Find<T>() where T : UnityEngine.Object {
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
