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
		SetHasUnlockedInternetLanguage(false);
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
		
		if (currentFontResources != null) {
			
			Component.DestroyImmediate(currentFontResources);
			Resources.UnloadAsset(fontResourcesPrefab);
		}
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		
		fontResourcesPrefab = Resources.Load(GetFontResourcesPrefabName(language));
		if (fontResourcesPrefab == null) fontResourcesPrefab = Resources.Load("FontResourcesStandard");
		
		UnityEngine.Object o = UnityEngine.Object.Instantiate(fontResourcesPrefab, Vector3.zero, Quaternion.identity);
		GameObject g = o as GameObject;		
		currentFontResources = g.GetComponent<VD_FontResources>();
		Component.DestroyImmediate(o);
		
		Component.DontDestroyOnLoad(currentFontResources);
	}
	
	public void SetSelectedLanguage(Language language) {
		
		if (language == Language.Internet && hasUnlockedInternetLanguage == false && gameWorldManager.debugging == false) return;
		
		if (language == Language.Internet && hasUnlockedInternetLanguage == true) {
			gameWorldManager.SetGameEventHappened(GameEvent.TriedInternetLanguage);
		}
		
		if (selectedLanguage != language) {
			
			LoadLanguageResources(language);
			
		}
		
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
		
		LoadVoices(textPackID, GetSelectedLanguage());
		
	}
	
	void LoadVoices(string textPackID, Language language) {
		
		textPacks[textPackID].LoadVoices(language);
		
	}

	string AddReturnCharacters(string initialString) {
		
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
		
		if (vp != null) {
			
			vop = gameWorldManager.CreateGameObject(vp, Vector3.zero, Quaternion.identity);
					
			if (vop != null) {
			
				GameObject vog = vop as GameObject;
				AudioSource audioSource = vog.GetComponent<UnityEngine.AudioSource>();
				
				text[textId].SetVoice(language, audioSource);
								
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
		
		if (language == Language.Internet) {
			return "ERROR";
		}
		else {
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
