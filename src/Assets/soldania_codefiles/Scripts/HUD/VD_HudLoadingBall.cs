using UnityEngine;

/// <summary>
/// Spinner that turns about the z axis only while visible, and is hidden again by every Reset.
/// </summary>
public class VD_HudLoadingBall : VD_HudElementTextured {
	
	public float rotationSpeed;
	
	private float currentRotation;
	
	
	public VD_HudLoadingBall() : base () {}
	
	
	// Initialization
	public override void Reset() {
		
		// The base reset runs first, so the forced hide below is the state the ball ends up in.
		base.Reset();
		// force hide
		ForceHide();
		
		currentRotation = 0;
		transform.RotateAround (new Vector3(0,0,1), currentRotation);
		
	}
	
	public void SetColor(Color color){
		// Reading renderer.material gives this renderer its own material instance, so other
		// objects that share the material keep their color.
		this.renderer.material.SetColor("_Color", color);
	}	
	
	// Rotation
	protected override void SetRotation () {
		
		base.SetRotation();
		
		if(this.renderer.enabled){ 
			
			// The angle only advances while the renderer is shown, so a hidden ball keeps its last
			// angle. A negative rotationSpeed turns the other way.
			currentRotation += Time.deltaTime * rotationSpeed;
			
			// Keeps currentRotation between 0 and 2π with at most one correction per frame, so one
			// frame's step must stay under 2π. Example: 6.0 + 0.5 = 6.5 becomes about 0.217.
			if(currentRotation >= Mathf.PI * 2){
				currentRotation -= Mathf.PI * 2;
			}
			else if(currentRotation <= 0){
				currentRotation += Mathf.PI * 2;	
			}
			
			transform.RotateAround (new Vector3(0,0,1), currentRotation);
		}
	}
	
	// Positioning
	protected override void SetPosition () {
		Vector3 hudElementPosition = transform.position;
		
		hudElementPosition = hudManager.GetHudCamera().transform.position;
		
		// A corner alignment puts the mesh edge positionOffsetX/positionOffsetY in from that
		// border of the game plus borders area. Example: borders width 20, mesh width 2, offset 1
		// gives x = camera x + 1 - 10 + 1 = camera x - 8, so the left edge is 1 unit from the
		// border. Center keeps the camera x and y.
		switch(alignment) {
        case HudAlignment.TopLeft:
			// here positionOffsetY is the distance from the top border of the screen
			hudElementPosition.x += meshDimensions.x * 0.5f - 0.5f * VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().x + positionOffsetX;
			hudElementPosition.y += - meshDimensions.y * 0.5f + 0.5f * VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().y - positionOffsetY;
			break;
		case HudAlignment.TopRight:
			// here positionOffsetY is the distance from the top border of the screen
			hudElementPosition.x += - meshDimensions.x * 0.5f + 0.5f * VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().x - positionOffsetX;
			hudElementPosition.y += - meshDimensions.y * 0.5f + 0.5f * VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().y - positionOffsetY;
			break;
		case HudAlignment.BottomLeft:
			// here positionOffsetY is the distance from the bottom border of the screen
			hudElementPosition.x += meshDimensions.x * 0.5f - 0.5f * VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().x + positionOffsetX;
			hudElementPosition.y += meshDimensions.y * 0.5f - 0.5f * VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().y + positionOffsetY;
			break;
		case HudAlignment.BottomRight:
			// here positionOffsetY is the distance from the bottom border of the screen
			hudElementPosition.x += - meshDimensions.x * 0.5f + 0.5f * VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().x - positionOffsetX;
			hudElementPosition.y += meshDimensions.y * 0.5f - 0.5f * VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().y + positionOffsetY;
			break;
		case HudAlignment.Center:
			// do nothing
			break;
		}
		
		// z is replaced rather than offset from the camera. The relative and attach-to-screen
		// offsets are added after alignment and z.
		hudElementPosition.z = hudManager.hudZposition + zOrder;
		hudElementPosition += relativeElementPosition;
		hudElementPosition = this.AddAttachToScreenOffset(hudElementPosition);
		this.transform.position = hudElementPosition;	
	}
}
