/*
 * Stores one text's translation and voice clip for each language, and returns the ones matching
 * the text manager's selected language. Initialize must run before any other call, because it
 * creates both dictionaries. UnloadVoice removes a language's clip and has the game world manager
 * destroy its GameObject.
 */
using System.Collections.Generic;
using UnityEngine;
public class VD_Text{
	public Dictionary<Language,string> translation;
	public Dictionary<Language,AudioSource> voice;
	VD_TextManager textManager;
	VD_GameWorldManager gameWorldManager;
	public string id;
	public int maxSize;
	
	
	public VD_Text(){
		
		
	}
	public void Initialize(string id,VD_TextManager tm,VD_GameWorldManager am){
		this.id=id;
		textManager=tm;
		this.gameWorldManager=am;
		translation=new Dictionary<Language, string>();
		voice=new Dictionary<Language, AudioSource>();
	}
	public void SetTranslation(Language language, string text){
		// Overwrites any earlier translation for the same language.
		translation[language]=text;
	}
	public void SetVoice(Language language, AudioSource voiceAudioSource){
		voice[language]=voiceAudioSource;
	}
	public string GetText(){
		if(translation.ContainsKey(textManager.GetSelectedLanguage())){
			return translation[textManager.GetSelectedLanguage()];
		}
		// Returns this fallback string when the selected language has no translation.
		return "Text error";
	}
	public void UnloadVoice(Language language){
		// An entry that holds null stays in the dictionary and nothing is destroyed.
		if(voice.ContainsKey(language) && voice[language]!=null){
			GameObject voiceGo=voice[language].gameObject;
			// The entry is removed before its GameObject is destroyed, so GetVoice cannot return
			// the destroyed clip.
			voice.Remove(language);
			this.gameWorldManager.DestroyGameObject(voiceGo,true);
		}
	}
	public AudioSource GetVoice(){
		if(voice.ContainsKey(textManager.GetSelectedLanguage())){
			return voice[textManager.GetSelectedLanguage()];
		}
		// Returns null when the selected language has no voice.
		return null;
	}
}
