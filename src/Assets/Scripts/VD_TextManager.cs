using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// SELTARIX text manager, with all the text packs, voices and fonts of each language.
/// </summary>
public class VD_TextManager : VD_Manager {
	
	/// <summary>
	/// Default language.
	/// </summary>
	public Language defaultLanguage;
	
	/// <summary>
	/// Language, texts and voices that the game is currently using.
	/// </summary>
	Language selectedLanguage; 
	
	/// <summary>
	/// Game world manager, used to assign voices as audiosources.
	/// </summary>
	VD_GameWorldManager gameWorldManager;
	
	/// <summary>
	/// The text packs, accesible by text pack ID
	/// </summary>
	Dictionary<string, VD_TextPack> textPacks;
	
	/// <summary>
	/// True if the player has unlocked the internet language
	/// </summary>
	bool hasUnlockedInternetLanguage;
	
	/// <summary>
	/// Font prefab at the moment
	/// </summary>
	VD_FontResources currentFontResources;
	
	/// <summary>
	/// Fonts resources prefab related to the current language
	/// </summary>
	UnityEngine.Object fontResourcesPrefab;
	
	/// <summary>
	/// Font size factors for each language. This is here to make the GUI scale dialogs with languages
	/// </summary>
	public float fontSizeFactorEnglish = 1f;
	
	/// <summary>
	/// The font size factor spanish.
	/// </summary>
	public float fontSizeFactorSpanish = 1f;
	
	/// <summary>
	/// The font size factor french.
	/// </summary>
	public float fontSizeFactorFrench = 1f;
	
	/// <summary>
	/// The font size factor italian.
	/// </summary>
	public float fontSizeFactorItalian = 1f;
	
	/// <summary>
	/// The font size factor german.
	/// </summary>
	public float fontSizeFactorGerman = 1f;
	
	/// <summary>
	/// The font size factor catalan.
	/// </summary>
	public float fontSizeFactorCatalan = 1f;
	
	/// <summary>
	/// The font size factor russian.
	/// </summary>
	public float fontSizeFactorRussian = 3f;
	
	/// <summary>
	/// The font size factor internet.
	/// </summary>
	public float fontSizeFactorInternet = 1f;
	
	public float fontSizeFactorPolish = 1f;
	
    public float fontSizeFactorKorean = 1f;
	
    public float fontSizeFactorJapanese = 1f;
	
    public float fontSizeFactorChinese = 1f;
	
	public override void Initialize() {
		
		base.Initialize();
		
		gameWorldManager = GameObject.FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager;
		textPacks = new Dictionary<string, VD_TextPack>();
		// The lock is set before selecting, so a default of Internet is rejected unless the game
		// world is in debugging mode.
		SetHasUnlockedInternetLanguage(false);
		// Fonts are loaded explicitly here because selectedLanguage starts at the enum's zero
		// value. If defaultLanguage equals that value, SetSelectedLanguage would see no change and
		// skip the font load.
		LoadLanguageResources(defaultLanguage);
		SetSelectedLanguage(defaultLanguage);
		
	
	}
	
	public float GetLanguageSizeFactor(Language language) {
		
		switch(language) {
		
		case Language.Catalan: return fontSizeFactorCatalan;
		case Language.English: return fontSizeFactorEnglish;
		case Language.French: return fontSizeFactorFrench;
		case Language.German: return fontSizeFactorGerman;
		case Language.Internet: return fontSizeFactorInternet;
		case Language.Italian: return fontSizeFactorItalian;
		case Language.Russian: return fontSizeFactorRussian;
		case Language.Spanish: return fontSizeFactorSpanish;
		case Language.Polish: return fontSizeFactorPolish;
		case Language.Korean: return fontSizeFactorKorean;
		case Language.Japanese: return fontSizeFactorJapanese;
		case Language.Chinese: return fontSizeFactorChinese;
		// Any other value, including Error, uses the English factor.
		default: return fontSizeFactorEnglish;
		}
		
	}
	
	public float GetSelectedLanguageSizeFactor() {
		
		return GetLanguageSizeFactor(selectedLanguage);
		
	}
	
	string GetFontResourcesPrefabName(Language language) {
		
		switch(language) {
		
		case Language.Catalan: return "FontResourcesStandard";
		case Language.English: return "FontResourcesStandard";
		case Language.French: return "FontResourcesStandard";
		case Language.German: return "FontResourcesStandard";
		case Language.Internet: return "FontResourcesStandard";
		case Language.Italian: return "FontResourcesStandard";
		case Language.Russian: return "FontResourcesRussian";
		case Language.Spanish: return "FontResourcesStandard";
		case Language.Polish: return "FontResourcesPolish";
		case Language.Korean: return "FontResourcesKorean";
		case Language.Japanese: return "FontResourcesJapanese";
		case Language.Chinese: return "FontResourcesChinese";
		default: return "FontResourcesStandard";
		}
		
	}
	
	void LoadLanguageResources(Language language) {
		
		// Skipped on the first call, when no font resources exist yet. Otherwise the previous
		// language's fonts are released before the new prefab loads.
		if (currentFontResources != null) {
			
			Component.DestroyImmediate(currentFontResources);
			Resources.UnloadAsset(fontResourcesPrefab);
		}
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		
		fontResourcesPrefab = Resources.Load(GetFontResourcesPrefabName(language));
		// A language with no prefab of its own falls back to the standard font resources.
		if (fontResourcesPrefab == null) fontResourcesPrefab = Resources.Load("FontResourcesStandard");
		
		UnityEngine.Object o = UnityEngine.Object.Instantiate(fontResourcesPrefab, Vector3.zero, Quaternion.identity);
		GameObject g = o as GameObject;		
		currentFontResources = g.GetComponent<VD_FontResources>();
		Component.DestroyImmediate(o);
		
		Component.DontDestroyOnLoad(currentFontResources);
	}
	
	public void SetSelectedLanguage(Language language) {
		
		// A locked Internet language is ignored unless debugging; the current language and voices
		// stay as they are.
		if (language == Language.Internet && hasUnlockedInternetLanguage == false && gameWorldManager.debugging == false) return;
		
		// The event is recorded only when Internet is really unlocked, not when it is chosen
		// through debugging.
		if (language == Language.Internet && hasUnlockedInternetLanguage == true) {
			gameWorldManager.SetGameEventHappened(GameEvent.TriedInternetLanguage);
		}
		
		if (selectedLanguage != language) {
			
			LoadLanguageResources(language);
			
		}
		
		// Voices are unloaded under the old language before selectedLanguage changes, because
		// UnloadVoices is keyed by language. Voices reload even when the same language is selected
		// again.
		foreach (KeyValuePair<string, VD_TextPack> kvp in textPacks) {
			kvp.Value.UnloadVoices(selectedLanguage);
			
		}
		
		selectedLanguage = language;
		
		foreach (KeyValuePair<string, VD_TextPack> kvp in textPacks) {
			kvp.Value.LoadVoices(selectedLanguage);
		}
	}
	
	public Language GetSelectedLanguage() {
		
		return selectedLanguage;
		
	}
	
	public Font GetSelectedLanguageFont() {
		return currentFontResources.NormalFont;
	}
	
	public Material GetSelectedLanguageFontMaterial() {
		return currentFontResources.NormalMaterial;
	}
	
	public Texture GetSelectedLanguageFontTexture() {
		return currentFontResources.NormalTexture;
	}
	
	public void SetHasUnlockedInternetLanguage(bool isUnlocked) {
		
		hasUnlockedInternetLanguage = isUnlocked;
		
	}
	
	public bool HasUnlockedInternetLanguage() {
		return hasUnlockedInternetLanguage;
	}

	public void LoadTextPack(string textPackID) {
		
		TextAsset textAsset = Resources.Load("textdata") as TextAsset;
		
		if (textAsset == null) {
			
			print("TextManager - Could not find resource textdata.xml");
			return;
			
		}
		
		XmlTextReader reader = new XmlTextReader(new StringReader(textAsset.text)); 
		reader.XmlResolver = null;
		
		bool found = false;
		bool textIDfound = false;
		bool maxSizeFound = false;
		bool textFound = false;
		bool textPackEnded = false;
		bool textEnded = false;
		
		string id = string.Empty;
		
		int maxSize = 0;
		
		Language thisLanguage = Language.Error;
		string thisText = string.Empty;
			
		while(reader.Read()) {
			
			if (reader.NodeType == XmlNodeType.Element && reader.Name.ToString().CompareTo("TextPack") == 0) {
				
				while(reader.Read()) {
					
					if (reader.NodeType == XmlNodeType.Element && reader.Name.ToString().CompareTo("TextPackID") == 0) {
						
						while(reader.Read()) {
							
							if (reader.NodeType == XmlNodeType.Text && reader.Value.ToString().CompareTo(textPackID) == 0) {
								
								found = true;
								textPackEnded = false;
								
								if (!textPacks.ContainsKey(textPackID)) {
									
									textPacks[textPackID] = new VD_TextPack();
									textPacks[textPackID].Initialize(textPackID, this, gameWorldManager);
									
								}
								
								while(reader.Read() && !textPackEnded) {
									
									// The parse reads forward only, so inside each Text the TextID
									// must come before maxSize, and maxSize before the language
									// elements. Entries out of that order are not attached to the
									// right text.
									if (reader.NodeType == XmlNodeType.Element && reader.Name.ToString().CompareTo("Text") == 0) {
									
										
										textIDfound = false;
										
										while(reader.Read() && !textIDfound) {
											
											if (reader.NodeType == XmlNodeType.Element && reader.Name.ToString().CompareTo("TextID") == 0) {
											
												
												while(reader.Read() && !textIDfound) {
													
													if (reader.NodeType == XmlNodeType.Text) {
														
														id = reader.Value.ToString();
														textIDfound = true;
														
													}
													
												}
												
											}
											
										}
										
										maxSizeFound = false;
										
										while(reader.Read() && !maxSizeFound) {
										
											if (reader.NodeType == XmlNodeType.Element && reader.Name.ToString().CompareTo("maxSize") == 0) {
											
												
												
												while(reader.Read() && !maxSizeFound) {
													
													if (reader.NodeType == XmlNodeType.Text) {
														
														// int.Parse throws on a maxSize that is not an
														// integer, so a bad value aborts the whole pack
														// load.
														maxSize = int.Parse(reader.Value.ToString());
														maxSizeFound = true;
														
														textPacks[textPackID].SetTextMaxSize(id, maxSize);
													
													}
													
												}
												
											}
											
										}
										
										
										textEnded = false;
										
										while(reader.Read() && !textEnded) {
										
											if (reader.NodeType == XmlNodeType.Element) {
												
												// Language elements are matched by exact tag name
												// (German is tagged "Deutsch"). Any other element
												// maps to Error and is skipped.
												thisLanguage = GetLanguageFromString(reader.Name.ToString());
												
												if (thisLanguage != Language.Error) {
													
													textFound = false;
													
													while(reader.Read() && !textFound) {
														
														if (reader.NodeType == XmlNodeType.Text) {
															
															textFound = true;
															
															thisText = reader.Value.ToString();
												
															textPacks[textPackID].SetText(id, thisLanguage, AddReturnCharacters(thisText));
															
															
														}
														
													}
													
												}
											}
											
											if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToString().CompareTo("Text") == 0) {
												
												
												textEnded = true;
												
											
											}
											
											
										}
										
										
									}
									
									// The pack ends at the next TextPackID element, which is where
									// the following pack begins. The reader itself goes on to the
									// end of the file, so every later pack with the same ID is
									// merged into this one.
									textPackEnded = reader.NodeType == XmlNodeType.Element && reader.Name.ToString().CompareTo("TextPackID") == 0;
									
								}
								
							}
							
						}
							
							
						
					}
				
				}
				
			}		
			
		}
		
		if (!found) {
			
			return;
			
		}
		
		// Voices are loaded only for the selected language; other languages get theirs on the next
		// SetSelectedLanguage.
		LoadVoices(textPackID, GetSelectedLanguage());
		
	}
	
	void LoadVoices(string textPackID, Language language) {
		
		textPacks[textPackID].LoadVoices(language);
		
	}

	string AddReturnCharacters(string initialString) {
		
		// Every '/' in the XML becomes a line break, so a text cannot show a literal slash. For
		// example "Hello/World" turns into two lines.
		initialString = initialString.Replace('/', '\n');
		return initialString;
		
	}
	
	protected Language GetLanguageFromString(string language) {
		
		if (language.CompareTo("Spanish") == 0) return Language.Spanish;
		if (language.CompareTo("English") == 0) return Language.English;
		if (language.CompareTo("Catalan") == 0) return Language.Catalan;
		if (language.CompareTo("Deutsch") == 0) return Language.German;
		if (language.CompareTo("French") == 0) return Language.French;
		if (language.CompareTo("Internet") == 0) return Language.Internet;
		if (language.CompareTo("Italian") == 0) return Language.Italian;
		if (language.CompareTo("Russian") == 0) return Language.Russian;
		if (language.CompareTo("Polish") == 0) return Language.Polish;
		if (language.CompareTo("Korean") == 0) return Language.Korean;
		if (language.CompareTo("Chinese") == 0) return Language.Chinese;
		if (language.CompareTo("Japanese") == 0) return Language.Japanese;
		
		return Language.Error;
		
	}
	
	/// <summary>
	/// SELTARIX text manager Update().
	/// </summary>
	public void Update() {
		
		if (canStartUpdating == false) return;
	}
	
	/// <summary>
	/// Unloads the text pack (needs to be usued to fre memory when inside a level)
	/// </summary>
	/// <param name='textPackID'>
	/// Text pack I.
	/// </param>
	public void UnLoadTextPack(string textPackID) {
			
		VD_TextPack textPack;
		// The pack's voices are unloaded for the current language before the pack is dropped. An
		// unknown ID leaves the dictionary unchanged.
		if (textPacks.TryGetValue(textPackID, out textPack)) textPack.UnloadVoices(selectedLanguage);
		textPacks.Remove(textPackID);
		
	
	}
	
	/// <summary>
	/// Gets a text reference from a text pack
	/// </summary>
	/// <returns>
	/// The text.
	/// </returns>
	/// <param name='textPackID'>
	/// Text pack I.
	/// </param>
	/// <param name='textID'>
	/// Text I.
	/// </param>
	public VD_Text GetText(string textPackID, string textID) {
		
		// An unloaded pack is logged and returns null, so callers must handle null.
		if (textPacks.ContainsKey(textPackID)) {
			return textPacks[textPackID].GetText(textID);
		}
		else {
			Debug.Log("TextManager - Text pack " + textPackID + " not loaded ");
			return null;
		}
		
	}
	
	/// <summary>
	/// Gets the number of text in pack.
	/// </summary>
	/// <returns>
	/// The number of text in pack.
	/// </returns>
	/// <param name='textPackID'>
	/// Text pack I.
	/// </param>
	public int GetNumberOfTextInPack(string textPackID) {
		// An unloaded pack counts as empty.
		if (textPacks.ContainsKey(textPackID)) {
			return textPacks[textPackID].GetNumberOfTextsInPack();
		}
		else {
			return 0;
		}
		
	}
	
	/// <summary>
	/// Geta a text from a text pack, given its index
	/// </summary>
	/// <returns>
	/// The text.
	/// </returns>
	/// <param name='textPackID'>
	/// Text pack I ds.
	/// </param>
	/// <param name='textIndex'>
	/// Text index.
	/// </param>
	public VD_Text GetText(string textPackID, int textIndex) {
		if (textPacks.ContainsKey(textPackID)) {
			return textPacks[textPackID].GetText(textIndex);
		}
		else {
			return null;
		}
	}
			
	protected string GetDocumentPath(string filename) {
		
		string documentPath=string.Empty;
		
		documentPath = Application.persistentDataPath + "/" + filename;
		
	  	return documentPath;
		
	}
	
}
/// <summary>
/// SELTARIX text pack - contains a number of VD_Text (en/es/cat/fr/ger/ital texts ...)
/// </summary>
public class VD_TextPack {
	
		public string textPackID;
		
		Dictionary <string, VD_Text> text; 
	
		VD_TextManager textManager;
		
		VD_GameWorldManager gameWorldManager;
	
	
	public void Initialize(string id, VD_TextManager tm, VD_GameWorldManager am) {
		textPackID = id;
		
		text = new Dictionary<string, VD_Text>();
		
		textManager = tm;
		gameWorldManager = am; 
		
	}
	
	public void SetTextMaxSize(string textId, int maxSize) {
		
		// Both SetTextMaxSize and SetText create the entry when it is missing, so either may run
		// first for a text ID.
		if (!text.ContainsKey(textId)) {
			text[textId] = new VD_Text();
			text[textId].Initialize(textId, textManager, gameWorldManager);
		}
		
		text[textId].maxSize = maxSize;
		
	}
	
	/// <summary>
	/// Gets the number of texts in pack.
	/// </summary>
	/// <returns>
	/// The number of texts in pack.
	/// </returns>
	public int GetNumberOfTextsInPack() {
		return text.Count;
	}
	
	/// <summary>
	/// Gets the max size of a text.
	/// </summary>
	/// <returns>
	/// The text max size.
	/// </returns>
	/// <param name='textId'>
	/// Text identifier.
	/// </param>
	public int GetTextMaxSize(string textId) {
		
		return text[textId].maxSize;
		
	}
	
	/// <summary>
	/// Sets the text for a given language
	/// </summary>
	/// <param name='textId'>
	/// Text identifier.
	/// </param>
	/// <param name='language'>
	/// Language.
	/// </param>
	/// <param name='t'>
	/// The text
	/// </param>
	public void SetText(string textId, Language language, string t) {
		
		if (!text.ContainsKey(textId)) {
			text[textId] = new VD_Text();
			text[textId].Initialize(textId, textManager, gameWorldManager);
		}
		
		text[textId].SetTranslation(language, t);
		
	}
	
	void LoadVoice(string textId, Language language) {
		
		UnityEngine.Object vp = null;
		UnityEngine.Object vop = null;
		
		vp = Resources.Load(GetVoicePrefabName(textPackID, textId, language));
		
		// A missing prefab leaves that text without a voice for the language; nothing is logged.
		if (vp != null) {
			
			vop = gameWorldManager.CreateGameObject(vp, Vector3.zero, Quaternion.identity);
					
			if (vop != null) {
			
				GameObject vog = vop as GameObject;
				AudioSource audioSource = vog.GetComponent<UnityEngine.AudioSource>();
				
				text[textId].SetVoice(language, audioSource);
								
				// Voice objects survive scene loads until UnloadVoices is called for their
				// language.
				Component.DontDestroyOnLoad(vog);
			}
		}
		 
	}
	
	public void UnloadVoices(Language language) {
		
		foreach (KeyValuePair<string, VD_Text> kvp in text)
	    {
			kvp.Value.UnloadVoice(language);
				
		}
		
	}
	
	public void LoadVoices(Language language) {
		
		foreach (KeyValuePair<string, VD_Text> kvp in text)
	    {
			
			LoadVoice(kvp.Key, language);
			
		}
		
	}
	
	string GetVoicePrefabName(string textPackID, string textId, Language language) {
		
		// Internet has no voice prefabs; this name does not follow the Voices/ layout used by the
		// other languages.
		if (language == Language.Internet) {
			return "ERROR";
		}
		else {
			// The path does not depend on language, so every language loads the same prefab name.
			// Pack "Intro" with text "01" gives "Voices/Intro/Intro-01-PREFAB".
			return "Voices/" + textPackID + "/" + textPackID + "-" + textId + "-PREFAB";
		}
		
	}
	
	/// <summary>
	/// Gets a text from a text pack given a text ID
	/// </summary>
	/// <returns>
	/// The text.
	/// </returns>
	/// <param name='textId'>
	/// Text identifier.
	/// </param>
	public VD_Text GetText(string textId) {
		
		if (text.ContainsKey(textId)) {
			return text[textId];
		}
		else {
			Debug.Log("TextManager - Text " + textId + " not found at text pack " + textPackID);
			return null;
		}
		
	}
	
	/// <summary>
	/// Gets a text from a text pack given its index in the collection
	/// </summary>
	/// <returns>
	/// The text.
	/// </returns>
	/// <param name='textIndex'>
	/// Text index.
	/// </param>
	public VD_Text GetText(int textIndex) {
		
		// The index follows the dictionary's enumeration order. Indices outside 0 to Count-1
		// return null.
		int i=0;
		
		foreach (KeyValuePair<string, VD_Text> kvp in text)
	    {
			if (i == textIndex) {
				return kvp.Value;
			}
			++i;
		}
		return null;
		
	}
	
}
/// <summary>
/// Some prefabs include animations of UV rotations and translations, scaling, flashes, and so.
/// </summary>
public class AnimatedUV : VD_GraphicsComponent {
	
	/// <summary>
	/// Animation of UVs.
	/// </summary>
	protected Material animatedMaterial;
    public Vector2 uvAnimationRate = new Vector2( 1.0f, 0.0f ); //Rate of the animation on each axis
    string textureName = "_MainTex"; //The name under which the shader refers to the animated texture
	
	public int materialIndex = 0;
	
	public bool sharedMaterial = false;
	
	public bool moveAtCameraSpeed = false;
	
	/// <summary>
	/// Apply animation UV
	/// </summary>
	public bool ANIMATINGUV = false;
	
	/// <summary>
	/// Apply some negative or positive irregularity, regardless of the uvAnimationRate
	/// </summary>
	public bool irregulardisplacementx = false;
	
	/// <summary>
	/// Apply some negative or positive irregularity, regardless of the uvAnimationRate
	/// </summary>
	public bool irregulardisplacementy = false;
	
	/// <summary>
	/// What's the irregularity on the X axis?
	/// </summary>
	public float irregularityX = 0f;
	
	/// <summary>
	/// What's the irregularity on the Y axis?
	/// </summary>
	public float irregularityY = 0f;
	
	/// <summary>
	/// Animate rotation on the X axis
	/// </summary>
	public bool ROTATINGX = false;
	
	/// <summary>
	/// How fast in rotating on the X axis?
	/// </summary>
	public float speedRotX=1f;
	
	/// <summary>
	/// Min. angle on the X axis rotation animation.
	/// </summary>
	public float minAngle = 135f;
	
	/// <summary>
	/// Max. angle of the X axis rotation animation.
	/// </summary>
	public float maxAngle = 45f;
	
	/// <summary>
	/// Is the object rotating clockwise? (for Z axixs rotation)
	/// </summary>
	public bool up = true;
	
	/// <summary>
	/// The speed of the rotation in the Z axis
	/// </summary>
	public float speed = 1f;
	
	/// <summary>
	/// Is the object increasing its angle in the X axis rotation animation?
	/// </summary>
	private bool increasingAngleX = false;
	
	/// <summary>
	/// Apply the Z axis rotation animation
	/// </summary>
	public bool ROTATINGZ = false;
	
	/// <summary>
	/// Z axis rotation speed as a vector
	/// </summary>
	protected Vector3 rotZ;
	
	/// <summary>
	/// Apply scaling [some objects on caelis menu scale up and down]
	/// </summary>
	public bool SCALING = false;
	
	/// <summary>
	/// Initial scale
	/// </summary>
	public Vector3 initialScale;
	
	/// <summary>
	/// Target scale (when scaling up, when scaling down the m,agnitude will be = initialScale.x - targetScale)
	/// </summary>
	public float targetScale=0.5f;
	
	/// <summary>
	/// The scaling magnitude.
	/// </summary>
	public float scalingMagnitude = 0.999f;
	
	/// <summary>
	/// Is the object scaling up?
	/// </summary>
	public bool scalingUp = false;
	
	/// <summary>
	/// Is the object breathing?
	/// </summary>
	public bool breathing = true;
	
	/// <summary>
	/// Proof color.
	/// </summary>
	Color proofColor;
	
	/// <summary>
	/// Is the material getting their alpha eliminated?
	/// </summary>
	public bool ELIMINATEALPHA = false;
	
	/// <summary>
	/// Time to get totally transparent.
	/// </summary>
	public float timeToFade = 5f;
	
	/// <summary>
	/// Timeto fade tot.
	/// </summary>
	float timeToFadeTot;
	
	/// <summary>
	/// Is the material getting their alpha up from 0 to 1
	/// </summary>
	public bool GIVEALPHA = false;
	
	/// <summary>
	/// Time to reach the maximum alpha value
	/// </summary>
	public float timeToReach = 5f;
	float timeToReachTot;
	
	/// <summary>
	/// Set the material always to a given default alpha
	/// </summary>
	public bool SET_DEFAULT_ALPHA = false;
	
	/// <summary>
	/// The default alpha.
	/// </summary>
	public float defaultAlpha =0.5f;
	
	/// <summary>
	/// Apply alpha flashing
	/// </summary>
	public bool ALPHAFLASHING = false;
	
	/// <summary>
	/// The intensity of the alpha flashing.
	/// </summary>
	public float intensity = 0.05f;
	
	/// <summary>
	/// Time between flashes.
	/// </summary>
	public float timeBetweenFlashes = 1f;
	
	/// <summary>
	/// The initial time between flashes
	/// </summary>
	float timeBetweenFlashesInit;
	
	/// <summary>
	/// Does the flash has a propper time to go up and down? or is continuous
	/// </summary>
	public bool upAndDown = false;
	
	/// <summary>
	/// Is the flash going up?
	/// </summary>
	bool upFlash = false;
	
	/// <summary>
	/// Apply changes in the material color
	/// </summary>
	public bool COLORCHANGING = false;
	
	/// <summary>
	/// The max color value that can be achieved.
	/// </summary>
	public Color maxC;
	
	/// <summary>
	/// The minimum color value that can be achieved.
	/// </summary>
	public Color minC;
	
	/// <summary>
	/// The max alpha supression = minimum alpha
	/// </summary>
	public float maxAlphaSupression = 0.5f;
	
	/// <summary>
	/// Does the color changes have a propper time to go up and down? or is it continuous?
	/// </summary>
	public bool upAndDownColors = false;
	
	/// <summary>
	/// The changing intensity.
	/// </summary>
	public float changingIntensity = 0f;
	
	/// <summary>
	/// Change the color from R channel?
	/// </summary>
	public bool changeR = true;
	
	/// <summary>
	/// Change the color from G channel?
	/// </summary>
	public bool changeG = true;
	/// <summary>
	/// Change the color from B channel?
	/// </summary>
	public bool changeB = true;
	
	/// <summary>
	/// Apply a static color to that meterial
	/// </summary>
	public bool SETCOLOR = false;
	
	/// <summary>
	/// The color to set.
	/// </summary>
	public Color colorToSet;
	
	/// <summary>
	/// Do you want to override the set color on next frame (then set to false)- avoids annoying rendering artifacts
	/// </summary>
	public bool setColorOnlyFirstFrame = false;
	
	/// <summary>
	/// The UV offset.
	/// </summary>
	Vector2 uvOffset = Vector2.zero;
	
	/// <summary>
	/// The init UV offset.
	/// </summary>
	Vector2 initUVOffset = Vector2.zero;
	
	/// <summary>
	/// The initial rotation.
	/// </summary>
	Quaternion initialRotation;
	
	/// <summary>
	/// The game camera. [used for objects that move at the speed of the camera]
	/// </summary>
	VD_GameCamera gameCamera;
	
	public float initialAlpha = 0.5f;
	
	public bool resetRotation = true;
	
	public float minFrameRateToUpdate = 0.1f;
	
	/// <summary>
	/// Is the object intialized?
	/// </summary>
	bool isInitialized = false;
	
	public bool SET_INITIAL_ALPHA = false;
	
	public override void Initialize() {
		
		gameCamera = GameObject.FindObjectOfType(typeof(VD_GameCamera)) as VD_GameCamera;
		
		base.Initialize();
		
		// transform.Rotate takes degrees, so the Z spin is speed degrees per second, with the sign
		// set by up.
		if (up) {
			rotZ = new Vector3 (0, 0, 1f);
		}
		else {
			rotZ = new Vector3 (0, 0, -1f);
		}
		
		initialScale = new Vector3(transform.localScale.x, transform.localScale.y, transform.localScale.z);
		
		// targetScale is given as a fraction of the starting size and becomes absolute here. With
		// an initial x of 2 and 0.5, it becomes 1, and scaling then bounces between 1 and 2*2-1 =
		// 3.
		if (SCALING) targetScale = initialScale.x * targetScale;
		
		timeToFadeTot = timeToFade;
		timeToReachTot = timeToReach;
		
		timeBetweenFlashesInit = timeBetweenFlashes;
		
		isInitialized = true;
		
		if (sharedMaterial == true) {
			// sharedMaterials edits the material asset used by every renderer that shares it;
			// materials gives this renderer its own copy.
			animatedMaterial = renderer.sharedMaterials[materialIndex];
		}
		else {
			animatedMaterial = renderer.materials[materialIndex];
		}
		
		if (ROTATINGX) {
			increasingAngleX = true;
			// The X rotation always starts at minAngle and increases first.
			transform.rotation = Quaternion.Euler (new Vector3 (minAngle, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z));
			
		}
		if (SET_DEFAULT_ALPHA) {
			
			proofColor = animatedMaterial.GetColor("_Color");
			animatedMaterial.SetColor("_Color", new Color(proofColor.r, proofColor.g, proofColor.b, defaultAlpha));
			
		}
		
		if (SET_INITIAL_ALPHA) {
			
			proofColor = animatedMaterial.GetColor("_Color");
			animatedMaterial.SetColor("_Color", new Color(proofColor.r, proofColor.g, proofColor.b, initialAlpha));
		}
		
		if (ANIMATINGUV) {
			
			// The starting offset is captured only when ANIMATINGUV is set at Initialize; the
			// pinning above relies on it.
			initUVOffset = animatedMaterial.GetTextureOffset("_MainTex");
			
		}
		
		// Taken after the ROTATINGX snap, so Reset returns to minAngle rather than to the authored
		// rotation.
		initialRotation = transform.rotation;
		
	}
	
	public override void Reset() {
		
		base.Reset();
		
		if (resetRotation) transform.rotation = initialRotation;
			
		if (gameCamera == null) gameCamera = GameObject.FindObjectOfType(typeof(VD_GameCamera)) as VD_GameCamera;
		
		// Snaps to the camera's x at once, so the follow does not wait for the frame gate in
		// LateUpdate.
		if (moveAtCameraSpeed) transform.position = new Vector3(gameCamera.transform.position.x, transform.position.y, transform.position.z);
		
	}


	/// <summary>
	/// Since animations are done in the Update method, moveAtCameraSpeed has to be done at LateUpdate method BUT do not allowed mored than 
	/// two frames at level load! already at the start of level load.
	/// </summary>
	public void LateUpdate() {
		
		if (IsPaused() || !isInitialized) return;
		
		// This runs in LateUpdate so the object follows the camera's x after the camera has moved
		// in Update. The first three frames are skipped while the level loads.
		if (Time.frameCount > 3 && moveAtCameraSpeed) transform.position = new Vector3(gameCamera.transform.position.x, transform.position.y, transform.position.z);	
		
	}
	
	public void SetAlpha(float val) {
		
		// Before Initialize there is no material, and the call does nothing.
		if (animatedMaterial != null) {
			proofColor = animatedMaterial.GetColor("_Color");
			
			proofColor.a = val;
			animatedMaterial.SetColor("_Color", proofColor);
		}
	}
	
	public void Update() {
		
		if (IsPaused() || !isInitialized) return;
		
		Color c = Color.white;
		
		if (ELIMINATEALPHA || GIVEALPHA || ALPHAFLASHING || COLORCHANGING || SETCOLOR) {
			
			c = animatedMaterial.GetColor("_Color");
			 
			animatedMaterial.SetColor("_Color", c);
		}
		
		if (ANIMATINGUV) {
			
				if (irregulardisplacementy == false && irregulardisplacementx == false) {
			
					uvOffset -= (uvAnimationRate * Time.deltaTime);
				}
				else {
					if (irregulardisplacementx == true) {
						if (Time.realtimeSinceStartup % 2 == 0) {
							
							uvOffset -= (uvAnimationRate * Time.deltaTime);
						}
						else {
							uvOffset.x -= irregularityX * Time.deltaTime;
							uvOffset.y -=  uvAnimationRate.y * Time.deltaTime;
						}
					}
					else {
						if (Time.realtimeSinceStartup % 2 == 0) {
							
							uvOffset -= (uvAnimationRate * Time.deltaTime);
						}
						else {
							uvOffset.x -= uvAnimationRate.x * Time.deltaTime;
							uvOffset.y -=  irregularityY * Time.deltaTime;
						}
					}
				}
				
			if (renderer.enabled) {
				
					// An axis with a zero rate is held at its starting offset, overriding any
					// irregularity added on that axis.
					if(uvAnimationRate.x==0)
	            	{
	                	uvOffset = new Vector2( initUVOffset.x, uvOffset.y );
	            	}
	            	if(uvAnimationRate.y==0)
	            	{
	                	uvOffset = new Vector2( uvOffset.x, initUVOffset.y );
	            	}
	            	
					animatedMaterial.SetTextureOffset(textureName, uvOffset);
					
			}
			
			// The offset is wrapped back toward (-1, 1) so it does not grow without bound. A
			// wrapped texture looks the same after a whole unit, so -1.2 becomes -0.2. The wrap
			// runs after the offset is applied, so for one frame the applied value can lie just
			// past ±1.
			if (uvOffset.x <= -1) {
				uvOffset.x = uvOffset.x + 1;
				
				if (uvOffset.x < -50) uvOffset.x = uvOffset.x + 50;
				
			}
			
			if (uvOffset.y <= -1) {
				uvOffset.y = uvOffset.y + 1;
				
				if (uvOffset.y < -50) uvOffset.y = uvOffset.y + 50;
				
			}
			if (uvOffset.x >= 1) {
				uvOffset.x = uvOffset.x - 1;
				
				if (uvOffset.x > 50) uvOffset.x = uvOffset.x - 50;
				
			}
			
			if (uvOffset.y >= 1) {
				uvOffset.y = uvOffset.y - 1;
				
				if (uvOffset.y > 50) uvOffset.y = uvOffset.y - 50;
				
				
			}
			
		}

		if (ROTATINGX) {
			
			if (increasingAngleX == true) {
				transform.rotation = Quaternion.Euler (new Vector3 (transform.rotation.eulerAngles.x + speedRotX * Time.deltaTime, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z));
				
				if (transform.rotation.eulerAngles.x > maxAngle || transform.rotation.eulerAngles.x < minAngle) {
					transform.rotation = Quaternion.Euler (new Vector3 (maxAngle, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z));
					increasingAngleX = false;
				}
			}
			
			else {
				
				transform.rotation = Quaternion.Euler (new Vector3 (transform.rotation.eulerAngles.x - speedRotX * Time.deltaTime, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z));
				
				if (transform.rotation.eulerAngles.x < minAngle || transform.rotation.eulerAngles.x > maxAngle) {
					transform.rotation = Quaternion.Euler (new Vector3 (minAngle, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z));
					increasingAngleX = true;
				}
				
			}
			
		}
		
		if (ROTATINGZ) {
			transform.Rotate(rotZ * Time.deltaTime * speed);
		}
		
		if (SCALING) {
			
			if (scalingUp == true) {
			
				// Growth is proportional to the current scale. At a magnitude of 0.999 that is
				// about 20% per second.
				transform.localScale = transform.localScale + transform.localScale * Time.deltaTime * scalingMagnitude / 5;
				
				
			
				if (transform.localScale.x >= (initialScale.x * 2 - targetScale)) {
					scalingUp = false;
				
					transform.localScale = new Vector3(initialScale.x * 2 - targetScale, initialScale.x * 2 - targetScale, initialScale.x * 2 - targetScale);
				}
			
			}
			
			else if (scalingUp == false) {
			
			
				transform.localScale = transform.localScale - transform.localScale * Time.deltaTime * scalingMagnitude / 5;
			
				if (transform.localScale.x <= targetScale) {
					scalingUp = true;
				
					transform.localScale = new Vector3(targetScale, targetScale, targetScale);
				}
			
			}
		
		}
		
		if (ELIMINATEALPHA && timeToFade > 0) {
			
			c = animatedMaterial.GetColor("_Color");
			
			timeToFade -= Time.deltaTime;
			
			// Alpha is the remaining time over the total. With 5 s in total and 2 s left it is
			// 0.4.
			c.a = timeToFade / timeToFadeTot;
			
			animatedMaterial.SetColor("_Color", c);
			
		}
		
		// Once a finished fade's flag is cleared, the timer refills so the next fade starts from
		// fully opaque.
		if (!ELIMINATEALPHA && timeToFade < 0) { 
			
			timeToFade = timeToFadeTot;
			
		}
		
		if (GIVEALPHA) {
			
			if (timeToReach > 0) {
			
				c = animatedMaterial.GetColor("_Color");
				
				timeToReach -= Time.deltaTime;
				
				// Alpha is elapsed time over the total. With 5 s in total and 1 s left it is 0.8.
				// When time runs out the flag clears itself.
				c.a = ((timeToReachTot - timeToReach) / timeToReachTot);
				
				animatedMaterial.SetColor("_Color", c);
			}
			else {
				GIVEALPHA = false;
				timeToReach = timeToReachTot;
			}
			
		}
		
		if (!GIVEALPHA && timeToReach < 0) {
		
			timeToReach = timeToReachTot;
		
		}
		
		// This runs after the fade steps, so with both enabled the fade's alpha is replaced every
		// frame.
		if(SET_DEFAULT_ALPHA) {
			
			c = animatedMaterial.GetColor("_Color");
			animatedMaterial.SetColor("_Color", new Color(c.r, c.g, c.b, defaultAlpha));
			
		}
		
		if (ALPHAFLASHING) {
			
			c = animatedMaterial.GetColor("_Color");
			
			timeBetweenFlashes -= Time.deltaTime;
			
			// Alpha changes only once per timeBetweenFlashes and stays between maxAlphaSupression
			// and 1. With upAndDown, a 0.05 step and a floor of 0.5, a full rise takes 10 steps.
			if (timeBetweenFlashes <= 0) { 
			
				if (!upAndDown) {
					
					c.a += UnityEngine.Random.Range(-intensity, intensity);
					
					if (c.a < maxAlphaSupression) c.a = maxAlphaSupression;
					if (c.a > 1) c.a = 1;
					
					 
				}
				else {
					
					if (upFlash == true) {
						
						c.a += intensity;
						
						if (c.a > 1) {
							c.a = 1;
							upFlash = false;
						}
						
					}
					else {
						
						c.a -= intensity;
						if (c.a < maxAlphaSupression) {
							c.a = maxAlphaSupression;
							upFlash = true;
						}
						
					}
					
				}
				
				animatedMaterial.SetColor("_Color", c);
				
				timeBetweenFlashes = timeBetweenFlashesInit;
				
			}
			
		}
		
		// c holds the color last read or changed earlier this frame, so random color drift builds
		// on any alpha set above. With upAndDownColors, only the unchanged c is written back.
		if (COLORCHANGING) {
			
			if (!upAndDownColors) {
					
				if (changeR)  {
					c.r += UnityEngine.Random.Range(-changingIntensity, changingIntensity);
					
					if (c.r > maxC.r) c.r = maxC.r;
					if (c.r < minC.r) c.r = minC.r;
					
				}
				
				if (changeG) { 
				
					c.g += UnityEngine.Random.Range(-changingIntensity, changingIntensity);
					
					if (c.g > maxC.g) c.g = maxC.g;
					if (c.g < minC.g) c.g = minC.g;
				
				}
				if (changeB) {
				
					c.b += UnityEngine.Random.Range(-changingIntensity, changingIntensity);
					
					if (c.b > maxC.b) c.b = maxC.b;
					if (c.b < minC.b) c.b = minC.b;
				
				}
			}
			
			animatedMaterial.SetColor("_Color", c);
			
		}
		
		// This runs last, so it overrides every other color or alpha change made this frame.
		if (SETCOLOR) {
			
				animatedMaterial.SetColor("_Color", colorToSet);
			
			if (setColorOnlyFirstFrame == true) SETCOLOR = false;
			
		}
		
	}
	
}
