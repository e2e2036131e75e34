using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Plays the Unity player's part: builds the bootstrap object with VD_GameLoader and the prefabs that it
/// instantiates (what the bootstrap scene and the project's prefabs hold in Unity), then runs frames.
/// Inspector values stay at their code defaults; the art is blank.
/// </summary>
public static class GameBoot {
	
	// What VD_GameLoader does at each step of its Update.
	public static readonly string[] steps = {
		"text manager created", "audio manager created", "input manager created", "in-app purchase manager created",
		"social network manager created", "ads and HUD managers created", "menu manager created", "nothing",
		"brush manager created", "physics manager created", "profile manager created", "game world manager created",
		"sprite animation pump created", "profiler created", "text manager initialized", "audio manager initialized",
		"input manager initialized", "paintings camera initialized", "social network manager initialized",
		"screen manager initialized", "ads and HUD managers initialized", "menu manager initialized",
		"brush manager initialized", "physics manager initialized", "game world manager initialized",
		"profile manager initialized", "profiler initialized", "managers updating, resolution set",
		"loading screen shown, starting level requested"
	};
	
	// Creates a GameObject with these components under a parent (or at the root).
	public static GameObject Make(string name, Transform parent, params Type[] components) {
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		foreach (Type t in components) {
			if (go.GetComponent(t) == null) go.AddComponent(t);
		}
		return go;
	}
	
	// An object drawn with a mesh and a blank material.
	public static GameObject MakeRendered(string name, Transform parent, params Type[] components) {
		GameObject go = Make(name, parent, components);
		if (go.GetComponent<MeshFilter>() == null) go.AddComponent<MeshFilter>();
		if (go.GetComponent<MeshRenderer>() == null) go.AddComponent<MeshRenderer>();
		go.renderer.sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
		return go;
	}
	
	// A HUD element: the Hud layer, with its mesh.
	public static GameObject MakeHud(string name, Transform parent, params Type[] components) {
		GameObject go = MakeRendered(name, parent, components);
		go.layer = LayerMask.NameToLayer("Hud");
		return go;
	}
	
	// The art that the components' Inspector fields hold (meshes, materials) is blank: a quad, a plain material.
	static void BlankArt(GameObject go) {
		foreach (MonoBehaviour component in go.GetComponents<MonoBehaviour>()) {
			foreach (FieldInfo field in component.GetType().GetFields()) {
				if (field.FieldType == typeof(Mesh) && field.GetValue(component) == null) field.SetValue(component, Quad(60f, 60f, field.Name));
				if (field.FieldType == typeof(Material) && field.GetValue(component) == null) field.SetValue(component, new Material(Shader.Find("Unlit/Transparent")));
			}
		}
		foreach (Transform child in go.transform) BlankArt(child.gameObject);
	}
	
	// A quad mesh of that size around its centre.
	public static Mesh Quad(float width, float height, string name = "Quad") {
		Mesh mesh = new Mesh();
		mesh.name = name;
		float x = width * 0.5f, y = height * 0.5f;
		mesh.vertices = new Vector3[] { new Vector3(-x, -y, 0f), new Vector3(-x, y, 0f), new Vector3(x, y, 0f), new Vector3(x, -y, 0f) };
		mesh.uv = new Vector2[] { new Vector2(0f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(1f, 0f) };
		mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
		return mesh;
	}
	
	// A particle prefab: a sprite with the particle logic.
	static GameObject Particle(string name) {
		return Prefab(MakeRendered(name, null, typeof(PackedSprite), typeof(VD_GraphicsSprite), typeof(VD_LogicParticle)));
	}
	
	static VD_Brush MakeBrush(string name, Transform parent, TerrainColor color) {
		VD_Brush brush = Make(name, parent, typeof(VD_Brush)).GetComponent<VD_Brush>();
		brush.paintColor = color;
		return brush;
	}
	
	static GameObject Prefab(GameObject go) {
		return EngineHost.MakePrefab(go);
	}
	
	/// <summary>
	/// The bootstrap scene: one object with VD_GameLoader, its prefab fields filled.
	/// </summary>
	public static VD_GameLoader Build() {
		VD_GameLoader loader = Make("GameLoader", null, typeof(VD_GameLoader)).GetComponent<VD_GameLoader>();
		
		GameObject gameCamera = Make("GameCamera", null, typeof(Camera), typeof(VD_GameCamera));
		gameCamera.tag = "MainCamera";
		gameCamera.GetComponent<Camera>().orthographic = true;
		Make("Paintings", gameCamera.transform);
		Make("PaintingsCamera", gameCamera.transform, typeof(Camera), typeof(VD_PaintingsCamera)).GetComponent<Camera>().orthographic = true;
		loader.gameCameraPrefab = Prefab(gameCamera);
		
		GameObject paintingsCamera = Make("PaintingsCameraRTT", null, typeof(Camera), typeof(VD_PaintingsCamera));
		paintingsCamera.GetComponent<Camera>().orthographic = true;
		loader.paintingsCameraPrefab = Prefab(paintingsCamera);
		
		loader.screenManagerPrefab = Prefab(Make("ScreenManager", null, typeof(VD_ScreenManager)));
		loader.textManagerPrefab = Prefab(Make("TextManager", null, typeof(VD_TextManager)));
		loader.audioManagerPrefab = Prefab(Make("AudioManager", null, typeof(VD_AudioManager)));
		loader.inputManagerPrefab = Prefab(Make("InputManager", null, typeof(VD_InputManager)));
		loader.inAppPurchaseManagerPrefab = Prefab(Make("InAppPurchaseManager", null, typeof(VD_InAppPurchaseManager)));
		loader.socialNetworkManagerPrefab = Prefab(Make("SocialNetworkManager", null, typeof(VD_SocialNetworkManager)));
		loader.addsManagerPrefab = Prefab(Make("AddsManager", null, typeof(VD_AddsManager)));
		loader.hudManagerPrefab = Prefab(BuildHud());
		loader.menuManagerPrefab = Prefab(Make("MenuManager", null, typeof(VD_MenuManager)));
		
		GameObject brushManager = Make("BrushManager", null, typeof(VD_BrushManager), typeof(VD_TerrainPainter), typeof(VD_GraphicsSprite));
		MakeRendered("MousePointer", brushManager.transform);
		BlankArt(MakeRendered("Cursor", brushManager.transform, typeof(VD_GraphicsSprite), typeof(VD_LogicCursor)));
		VD_BrushManager brushes = brushManager.GetComponent<VD_BrushManager>();
		brushes.paintPrefab = Prefab(MakeRendered("Paint", null, typeof(VD_Paint)));
		brushes.brushPhysicsTexture = new Texture2D(brushes.brushWidth, brushes.brushHeight);
		brushes.blueBrush = MakeBrush("BlueBrush", brushManager.transform, TerrainColor.Blue);
		brushes.redBrush = MakeBrush("RedBrush", brushManager.transform, TerrainColor.Red);
		brushes.greenBrush = MakeBrush("GreenBrush", brushManager.transform, TerrainColor.Green);
		brushes.brownBrush = MakeBrush("BrownBrush", brushManager.transform, TerrainColor.Brown);
		brushes.yellowBrush = MakeBrush("YellowBrush", brushManager.transform, TerrainColor.Yellow);
		brushes.eraserBrush = MakeBrush("EraserBrush", brushManager.transform, TerrainColor.Black);
		loader.brushManagerPrefab = Prefab(brushManager);
		
		loader.physicsManagerPrefab = Prefab(Make("PhysicsManager", null, typeof(VD_PhysicsManager)));
		loader.profileManagerPrefab = Prefab(Make("ProfileManager", null, typeof(VD_ProfileManager)));
		
		GameObject gameWorldManager = Make("GameWorldManager", null, typeof(VD_GameWorldManager));
		Make("GameColors", gameWorldManager.transform, typeof(VD_GameColors));
		foreach (FieldInfo field in typeof(VD_GameWorldManager).GetFields()) {
			if (field.Name.EndsWith("ParticlePrefab")) field.SetValue(gameWorldManager.GetComponent<VD_GameWorldManager>(), Particle(field.Name));
		}
		loader.gameWorldManagerPrefab = Prefab(gameWorldManager);
		
		loader.spriteAnimationPumpPrefab = Prefab(Make("SpriteAnimationPump", null, typeof(SpriteAnimationPump)));
		loader.profilerPrefab = Prefab(Make("Profiler", null, typeof(VD_Profiler)));
		
		// Resources prefabs that the boot loads.
		GameObject fonts = Make("FontResourcesStandard", null, typeof(VD_FontResources));
		VD_FontResources fontResources = fonts.GetComponent<VD_FontResources>();
		fontResources.NormalFont = new Font();
		fontResources.NormalMaterial = new Material(Shader.Find("Unlit/Transparent"));
		fontResources.NormalTexture = new Texture2D(1, 1);
		fontResources.NormalFont.material = fontResources.NormalMaterial;
		EngineHost.RegisterResource("FontResourcesStandard", fonts);
		// Resources prefabs that each level load takes: the first world's brushes and paint particles.
		VD_LevelBrushes levelBrushes = Make("BrushesWorld01", null, typeof(VD_LevelBrushes)).GetComponent<VD_LevelBrushes>();
		foreach (FieldInfo field in typeof(VD_LevelBrushes).GetFields()) field.SetValue(levelBrushes, new Texture2D(256, 256));
		EngineHost.RegisterResource("BrushesWorld01", levelBrushes.gameObject);
		EngineHost.RegisterResource("PaintParticleWorld01", Particle("PaintParticleWorld01"));
		EngineHost.RegisterResource("StickedFloorParticleWorld01", Particle("StickedFloorParticleWorld01"));
		
		return loader;
	}
	
	// The persistent HUD, kept under the HUD manager as the game keeps it.
	static GameObject BuildHud() {
		GameObject hud = Make("HudManager", null, typeof(VD_HudManager));
		Transform root = hud.transform;
		
		MakeHud("HudLoading", root, typeof(VD_HudLoading));
		MakeHud("HudLoadingBall", root, typeof(VD_HudLoadingBall));
		MakeHud("HudLoadingStars", root, typeof(VD_HudLoadingStars));
		
		VD_HudFocusPointLightSpark lightSpark = MakeHud("HudFocusPointLightSpark", root, typeof(VD_HudFocusPointLightSpark)).GetComponent<VD_HudFocusPointLightSpark>();
		lightSpark.hudLight = MakeHud("HudLight", root, typeof(VD_HudLightSparkElement)).GetComponent<VD_HudLightSparkElement>();
		lightSpark.spark = MakeHud("HudSpark", root, typeof(VD_HudLightSparkElement)).GetComponent<VD_HudLightSparkElement>();
		
		GameObject darkness = MakeHud("HudFocusPointDarkness", root, typeof(VD_HudFocusPointDarkness));
		for (int i = 1; i <= 4; i++) MakeHud("BlackQuad" + i, darkness.transform);
		
		GameObject achievement = MakeHud("HudAchievement", root, typeof(VD_HudAchievementUnlocked));
		Make("AssociatedText", achievement.transform, typeof(MeshRenderer), typeof(TextMesh));
		
		GameObject betaDebug = MakeHud("HudBetaDebug", root, typeof(VD_HudBetaDebug));
		Make("AssociatedText", betaDebug.transform, typeof(MeshRenderer), typeof(TextMesh));
		
		MakeHud("HudTerrainPainter", root, typeof(VD_HudTerrainPainter));
		MakeHud("HudPalette", root, typeof(VD_HudPalette));
		foreach (string color in new string[] { "HudBlue", "HudRed", "HudGreen", "HudYellow", "HudBlack", "HudBrown" }) {
			MakeHud(color, root, typeof(VD_HudColor));
		}
		MakeHud("HudPaletteFastAccess", root, typeof(VD_HudPaletteFastAccess));
		MakeHud("HudPaletteResetLevel", root, typeof(VD_HudPaletteResetLevel));
		MakeHud("HudNoPaintingsLeft", root, typeof(VD_HudElementTextured));
		MakeHud("HudColorBar", root, typeof(VD_HudColorBarCounter));
		MakeHud("HudColorEmpty", root, typeof(VD_HudColorBar));
		foreach (string border in new string[] { "BlackBorderUp", "BlackBorderDown", "BlackBorderLeft", "BlackBorderRight" }) {
			MakeHud(border, root, typeof(VD_HudBlackBorder));
		}
		MakeHud("BlackBorderLeftDistorsion", root, typeof(VD_HudBlackBorderDistorsion));
		MakeHud("BlackBorderRightDistorsion", root, typeof(VD_HudBlackBorderDistorsion));
		BlankArt(hud);
		return hud;
	}
	
	// The exception and the line of the game's code that threw it.
	public static string Describe(Exception e) {
		string[] trace = (e.StackTrace ?? "").Split('\n');
		return e.GetType().Name + ": " + e.Message + " " + (trace.Length > 0 ? trace[0].Trim() : "") + (Environment.GetEnvironmentVariable("BOOT_TRACE") != null ? e.StackTrace : "");
	}
	
	/// <summary>
	/// Step VD_GameLoader has reached (its private loadStep).
	/// </summary>
	public static int LoadStep(VD_GameLoader loader) {
		return (int) typeof(VD_GameLoader).GetField("loadStep", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(loader);
	}
	
	/// <summary>
	/// Boots as the Unity player does: runs frames until the starting level has loaded, or maxFrames pass.
	/// configure may change the prefabs first, as a build with other Inspector values would.
	/// Returns whether the level loaded with no exception; print hears what each step did.
	/// </summary>
	public static bool Boot(Action<string> print, Action<VD_GameLoader> configure = null, int maxFrames = 200) {
		VD_GameLoader loader = Build();
		if (configure != null) configure(loader);
		int lastStep = -1;
		for (int frame = 0; frame < maxFrames && !EngineHost.QuitRequested; frame++) {
			int errors = EngineHost.Exceptions.Count;
			int step = LoadStep(loader);
			EngineHost.RunFrame();
			for (int i = errors; i < EngineHost.Exceptions.Count; i++) print("exception: " + Describe(EngineHost.Exceptions[i]));
			// The loader stands in the bootstrap scene: the level load at the end of step 28 takes it away.
			if (loader != null) step = LoadStep(loader) - 1;
			if (step > lastStep && step < steps.Length) {
				print("step " + step + ": " + steps[step]);
				lastStep = step;
			}
			VD_GameWorldManager gameWorldManager = UnityEngine.Object.FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager;
			if (gameWorldManager != null && Application.loadedLevelName == gameWorldManager.startingLevel) {
				print("level loaded: " + Application.loadedLevelName);
				return EngineHost.Exceptions.Count == 0;
			}
		}
		return false;
	}
}
