using UnityEngine;

[RequireComponent(typeof(VD_PhysicsTrigger))]
public class VD_CutScene : VD_Logic 
{
	private bool startCutScene;
	
	protected VD_InputManager inputManager;
	protected VD_MenuManager menuManager;
	
	//Each child has to deal with this variable that says if the cutscene has been skipped or not
	protected bool skip;

	public override void Initialize() {
		base.Initialize();
		this.inputManager = GameObject.FindObjectOfType(typeof(VD_InputManager)) as VD_InputManager;
		this.menuManager = GameObject.FindObjectOfType(typeof(VD_MenuManager)) as VD_MenuManager;
		skip = false;
	}
	
	protected bool CutSceneStarted() {
		 return this.startCutScene;
	}
	
	protected virtual void StartCutScene() {
		// Control is disabled only on the first start; UpdateLogic may call this every frame.
		if(!startCutScene) {
			this.inputManager.DisableControl();
		}
		this.startCutScene = true;
	}
	
	protected virtual void EndCutScene() {
		// startCutScene stays true here; only Reset clears it.
		this.inputManager.EnableControl();
	}
	
	public override void Reset() {
		base.Reset();
		startCutScene = false;
		
		// With Born disabled at reset, the cutscene starts at once.
		if(!gameWorldManager.IsBornEnabled()) {
			StartCutScene();
		}
	}

	public override void UpdateLogic() {
		base.UpdateLogic();
		// Any game state other than Playing starts the cutscene.
		if(menuManager.GetGameState() != GameState.Playing) {
			StartCutScene();
		}
	}
	
	protected bool IsBorn(VD_Physics p) {
		// Compares game objects by instance ID, so any VD_Physics on Born's physics object
		// matches.
		return p.gameObject.GetInstanceID() == gameWorldManager.GetBorn().GetBornPhysics().gameObject.GetInstanceID();
	}
	
	protected void PhysicsTriggerEnter(VD_Physics col) {
		if(IsBorn(col)) {
			this.StartCutScene();
		}
	}
	
	//Needed for every cutscene for giving it the option to be skipped
	public virtual void Skip() {
		this.skip = true;
	}
}
