/*
 * Shows a floating text label beside a character with the name of its current sprite animation and
 * how many frames it has displayed, and also logs the animation name and current frame. Awake
 * builds the label object and caches the sprite and physics components, and Update then refreshes
 * and repositions the label.
 */
using UnityEngine;

[RequireComponent(typeof(VD_GraphicsSprite))]
public class VD_AnimationAndStateDebugger : MonoBehaviour {

	public Font myFont;
	public Material myFontMaterial;
	
	GameObject myTextObject;
	TextMesh textMeshComponent;
	MeshRenderer meshRendererComponent;	
	VD_PhysicsCharacter phys;
	VD_GraphicsSprite sprite;
	

	private void Initialize () 
	{			
		myTextObject = new GameObject("myText");
		myTextObject.AddComponent("TextMesh");
		myTextObject.AddComponent("MeshRenderer");

		textMeshComponent = myTextObject.GetComponent(typeof(TextMesh)) as TextMesh;
		meshRendererComponent = myTextObject.GetComponent(typeof(MeshRenderer)) as MeshRenderer;
		// The physics component comes from the same GameObject, and its transform is what Update
		// uses to place the label 200 units left of and 60 units above the character.
		phys = GetComponent(typeof(VD_PhysicsCharacter)) as VD_PhysicsCharacter;
		meshRendererComponent.transform.localScale *= 0.7f;

		sprite = GetComponent<VD_GraphicsSprite>();
	}
	
	private void Awake () {
		Initialize();
	}
	
	private void Update () {

		// Waits until after frame 200 and runs only while the sprite has a current animation, so
		// the name and frame reads below never touch a null animation.
		if (Time.frameCount > 200 && sprite.GetSprite().GetCurAnim() != null) {
			myFontMaterial.color = Color.red;
			textMeshComponent.font = myFont; 
			meshRendererComponent.materials = new Material[1];
			textMeshComponent.text = "/// in animation: " + sprite.GetSprite().GetCurAnim().name + "/// frames displayed: " + sprite.GetSprite().GetCurAnim().GetFramesDisplayed();
			Debug.Log(sprite.GetSprite().GetCurAnim().name);
			Debug.Log(sprite.GetSprite().GetCurAnim().GetCurrentFrame());
			meshRendererComponent.material = myFontMaterial;
			
			//move the object next to the character.
			myTextObject.transform.position = new Vector3(
				phys.transform.position.x-200,
				phys.transform.position.y+60, 
				phys.transform.position.z);
		}
	}

}
