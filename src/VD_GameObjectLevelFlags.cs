/*
 * Moves a game object and all of its descendants onto a layer chosen from the level modes in which
 * the object is disabled.
 */
using UnityEngine;

public class VD_GameObjectLevelFlags : MonoBehaviour {
	/// <summary>
	/// Only Default, Challenge and AfterTutorial entries affect the layer. Other values are
	/// ignored.
	/// </summary>
	public LevelFlags[] disabledLevelFlags;
	
	public GameEvent[] disabledUnlessEventHappened;
	
	public GameEvent[] disabledIfEventHappened;
	
	/// <summary>
	/// Example mappings: no Default or Challenge flag gives Default; only Challenge gives
	/// NormalMode; only Default gives ChallengeMode. Default plus Challenge gives
	/// AfterTutorialMode, and all three keep the current layer.
	/// </summary>
	void SetGameModeLayer() {
		bool normalMode= true;
		bool challengeMode= true;
		bool afterTutorialMode= true;
		
		if (disabledLevelFlags!= null) {
			for(int iFlag= 0; iFlag< disabledLevelFlags.Length; iFlag++) {
				if (disabledLevelFlags[iFlag]== LevelFlags.Default) {
					normalMode= false;
				} else if (disabledLevelFlags[iFlag]== LevelFlags.Challenge) {
					challengeMode= false;
				} else if (disabledLevelFlags[iFlag]== LevelFlags.AfterTutorial) {
					afterTutorialMode= false;
				}
			}
		}
		
		// Starts from the current layer so that when no branch matches, the layer is unchanged.
		LayerMask layerMask= gameObject.layer;
		
		if (normalMode && challengeMode) {
			layerMask= LayerMask.NameToLayer("Default");
		} else if (normalMode) {
			layerMask= LayerMask.NameToLayer("NormalMode");
		} else if (challengeMode) {
			layerMask= LayerMask.NameToLayer("ChallengeMode");
		} else if (afterTutorialMode) {
			layerMask= LayerMask.NameToLayer("AfterTutorialMode");
		}
		
		// Only the root layer is compared. If the root already matches, children on other layers
		// are left as they are.
		if (gameObject.layer!= layerMask) {
			SetGameObjectLayer(gameObject, layerMask);
		}
	}
	
	/// <summary>
	/// Sets the layer on the object, then recurses into each child, reaching every descendant.
	/// </summary>
	public static void SetGameObjectLayer(GameObject go, LayerMask layerMask) {
		go.layer= layerMask;
		
		for(int iChild= 0; iChild< go.transform.GetChildCount(); iChild++) {
			SetGameObjectLayer(go.transform.GetChild(iChild).gameObject, layerMask);
		}
	}
}
