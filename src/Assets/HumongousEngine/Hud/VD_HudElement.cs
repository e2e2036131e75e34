/*
 * Positions a HUD element in front of the HUD camera, measured from one corner or the centre and
 * scaled by the HUD manager's size, and keeps a click quad in HUD space for hit tests. Initialize
 * finds the HUD manager, input manager and cursor, stores the starting transform and runs
 * CalculateTransforms. That method turns the stored position into a relative offset and calls
 * RecalculateHudQuad, which sets scale, rotation, position and click quad in that order. Per read,
 * DoClick sets isActivated, UpdateActivations turns the change since the previous read into
 * press-down and press-up flags, and PrepareForNextRead moves the current state into the previous
 * one. LateUpdate places the element against the camera again.
 */
using UnityEngine;

public class VD_HudElement : MonoBehaviour {
	//===========Hud element general info===============
	protected VD_Quad quad;
	protected VD_HudManager hudManager;
	protected VD_InputManager inputManager;
	/// <summary>
	/// Filled by DoClick(x, y) from the quad test; the drag subclass reads it to learn where inside
	/// the element a press landed.
	/// </summary>
	protected Vector2 relativeClickPosition;

	public VD_Screen screenToAttach;
	
	// lets to move a hud elemt independingly of initial aligment
	protected Vector3 relativeElementPosition;
	/// <summary>
	/// Written by CalculateTransforms and read by SetScale, which multiplies it by the HUD size.
	/// </summary>
	protected Vector3 relativeScale;
	
	/// <summary>
	/// isActivated is set by DoClick during the current read and cleared by PrepareForNextRead;
	/// wasActivated holds the previous read's value, and the press flags come from comparing the
	/// two.
	/// </summary>
	protected bool isActivated = false;
	private bool isPressUp = false;
	private bool isPressDown = false;
	protected bool wasActivated = false;

	/// <summary>
	/// Only when true does Lock take effect; while locked, DoClick accepts only lockedTouchId
	/// unless canProcessMultipleTouches is set.
	/// </summary>
	public bool locksFingerWhenTouched = true;
	protected bool locked = false;
	protected int lockedTouchId;
	[System.NonSerialized]
	public int lastTouchId;
	/// <summary>
	/// Starts false, so no click registers until Enable runs; Reset calls Enable only for elements
	/// already added to the HUD manager.
	/// </summary>
	private bool my_enabled;

	//===========Hud element display info================
	protected bool hidden = false;

	public float positionOffsetX;
	public float positionOffsetY;

	public float clickQuadOffsetLeft;
	public float clickQuadOffsetRight;
	public float clickQuadOffsetTop;
	public float clickQuadOffsetBottom;

	public float zOrder = 0.0f;

    public bool isTouchable = true;
	public HudAlignment alignment;

    public bool isAddedToHudManager = false;
    [System.NonSerialized]
    public bool isInitialized = false;

	//===========Hud element action info==================
	public int priority = 0;

	private bool canControl;
	public bool canProcessMultipleTouches = false;
	private bool untouchableTemp = false;

	//===========================================
	protected Vector3 initialScale;
	protected Vector3 initialPosition;

	public Color debugLinesColor = Color.green;

	public float zRotation = 0;

    public VD_HudElement mUpHudElement;
    public VD_HudElement mDownHudElement;
    public VD_HudElement mDownAuxHudElement;
    public VD_HudElement mLeftHudElement;
    public VD_HudElement mRightHudElement;
    public VD_HudElement mRightAuxHudElement;
    public VD_HudElement mLeftIntroElement;
    public VD_HudElement mRightIntroElement;

    public bool AllowPressEnter = true;
    public bool setMouseClickedState = false;
    protected VD_LogicCursor mouseCursor = null;

    public int[] allowedFingerIds = new int[]
    {
        0
    };

    public bool forceBasicGameSize = true;

	/// <summary>
	/// Without locksFingerWhenTouched this does nothing. Once locked, CheckIfItWouldClick returns
	/// false for every touch id, including the locked one.
	/// </summary>
	public void Lock(int id) {
		if (locksFingerWhenTouched) {
			locked = true;
			lockedTouchId = id;
		}
	}
	public Color GetDebugLinesColor(){
		return debugLinesColor;
	}

	public void Release() {
		locked = false;
	}

    public virtual void SetHudMode(HudMode mode)
    {
        
    }
	public void SetUntouchableTemporarily(bool untouchable) {
		untouchableTemp = untouchable;
	}
	
	public bool IsUntouchableTemporarily() {
		return untouchableTemp;
	}

	//===========================================
	
	public virtual void Initialize(){
        // Captured before CalculateTransforms, because its SetScale overwrites localScale;
        // RecalculateTransforms later feeds these values back in.
        initialScale = transform.localScale;
        initialPosition = transform.position;

		gameObject.layer = LayerMask.NameToLayer("Hud");
        mouseCursor = FindObjectOfType(typeof(VD_LogicCursor)) as VD_LogicCursor;
        Transform txtTransform = transform.FindChild("AssociatedText");
        if (txtTransform != null)
        {
            txtTransform.gameObject.layer = LayerMask.NameToLayer("Hud");
        }

        // Must be assigned before CalculateTransforms, which reads the manager's sizes and camera.
        hudManager = FindObjectOfType(typeof(VD_HudManager)) as VD_HudManager;
	    inputManager = FindObjectOfType(typeof(VD_InputManager)) as VD_InputManager;

		CalculateTransforms(transform.localScale, transform.position);
        isInitialized = true;
		canControl = inputManager.CanControl();
		untouchableTemp = false;
	}

	//===========================================
	public Vector3 GetInitialPosition() {
		return initialPosition;
	}
	//===========================================
	public Vector3 GetInitialScale() {
		return initialScale;
	}
	//===========================================

	public void RecalculateInitialTransform() {
        initialScale = transform.localScale;
		initialPosition = transform.position;

		CalculateTransforms(transform.localScale, transform.position);
	}

	/// <summary>
	/// Treats p as a fraction of the HUD size measured from the alignment corner. Axes counted from
	/// the top or right edge are negated so that positive values point inward. Example: TopRight
	/// with p = (0.1, 0.2) and size (16, 9) gives (-1.6, -1.8), which moves the element left and
	/// down from that corner.
	/// </summary>
	public void CalculateTransforms(Vector3 scale, Vector3 p) {

		relativeScale = scale;

		// set back the aligment to original position
		relativeElementPosition = new Vector3(p.x, p.y, 0.0f);
		switch (alignment) {
				case HudAlignment.TopLeft:
			        relativeElementPosition.y = -relativeElementPosition.y;
				break;
				case HudAlignment.TopRight:
			        relativeElementPosition.y = -relativeElementPosition.y;
					relativeElementPosition.x = -relativeElementPosition.x;
				break;
				case HudAlignment.BottomLeft:
					break;
				case HudAlignment.BottomRight:
					relativeElementPosition.x = -relativeElementPosition.x;
				break;
				case HudAlignment.Center:
                    break;
				default:
				break;
		}

        // SetScale makes the same choice, so position and size scale against the same HUD size.
        if (forceBasicGameSize)
        {
            relativeElementPosition.x *= hudManager.basicHudSize.x;
            relativeElementPosition.y *= hudManager.basicHudSize.y;
        }
        else
        {
            relativeElementPosition.x *= hudManager.hudSize.x;
            relativeElementPosition.y *= hudManager.hudSize.y;
        }

		RecalculateHudQuad();
	}
	
	public virtual void OnAddedToHudManager() {
		
	}
	public virtual void OnRemovedFromHudManager() {
		
	}
    public virtual void OnTryToMoveFocus()
    {
        
    }
    public virtual void OnFocus()
    {

    }
    public virtual void OnUnfocus()
    {
        
    }

	//===========================================
	public virtual void SetCanControl(bool can) {
        canControl = can;
    }

	//===========================================
	public bool CanControl(){ 
		return canControl;
	}

	//===========================================
	public virtual void Reset() {
        // Elements not yet added to the manager are left untouched, including their enabled and
        // hidden state.
        if (isAddedToHudManager)
        {
            isActivated = false;
            isPressUp = false;
            isPressDown = false;
            wasActivated = false;
            lastTouchId = -1;
            canControl = true;
            Release();
            Enable();
            Show();
			relativeClickPosition = Vector2.zero;
			untouchableTemp = false;
        }
    }

	//===========================================
	protected void RecalculateHudQuad() {
		
		// Scale goes first because SetPosition offsets from the corner by half the localScale, and
		// SetClickQuad reads both the final position and the final scale.
		SetScale ();
		
		SetRotation();
		
		// Transform to hud space
        SetPosition();

		SetClickQuad();
	}
	
	//===========================================
	protected virtual void SetClickQuad(){
		
		// Transform to hud space
        Vector3 newPos =  transform.position - hudManager.GetHudCamera().transform.position;

		if (screenToAttach != null) {
			newPos = AddAttachToScreenOffset(transform.position - hudManager.GetHudCamera().transform.position);
		}
		
		// Z is replaced outright; the quad test uses only x and y.
		newPos.z = hudManager.hudZposition + zOrder;
        
		newPos.x += hudManager.halfHudSize.x;
        newPos.y += hudManager.halfHudSize.y;
		
        newPos.x += clickQuadOffsetLeft * 0.5f;
		newPos.y += clickQuadOffsetTop * 0.5f;
        newPos.x -= clickQuadOffsetRight * 0.5f;
		newPos.y -= clickQuadOffsetBottom * 0.5f;

		// Size is the element's scale widened by the offsets: scale (2, 1) with left and right
		// offsets of 0.2 gives width 2.4.
		quad = new VD_Quad(newPos, transform.localScale.x + clickQuadOffsetLeft + clickQuadOffsetRight, transform.localScale.y + clickQuadOffsetBottom + clickQuadOffsetTop);

	}
	
    //===========================================
	protected virtual void SetScale(){
        // Example: relativeScale (0.1, 0.05) with a size of (16, 9) gives (1.6, 0.45); z is always
        // 1.
        Vector3 adaptedScale = transform.localScale;
        if (forceBasicGameSize)
        {
            adaptedScale.x = relativeScale.x * hudManager.basicHudSize.x;
            adaptedScale.y = relativeScale.y * hudManager.basicHudSize.y;
        }
        else
        {
            adaptedScale.x = relativeScale.x * hudManager.hudSize.x;
            adaptedScale.y = relativeScale.y * hudManager.hudSize.y;
        }
		adaptedScale.z = 1;
		transform.localScale = adaptedScale;
    }

	//===========================================
	protected virtual void SetRotation(){
        // Copies the camera's rotation, then turns the element 180 degrees about its local Y axis
        // and zRotation degrees about its local Z axis.
        transform.rotation = hudManager.GetHudCamera().transform.rotation;
        transform.Rotate(new Vector3(0, 180, zRotation));
		
	}

	//===========================================
	protected virtual void SetPosition() {
		// The first assignment is overwritten straight away, so the position always starts from
		// the camera.
		Vector3 localPos = transform.position;

        localPos = hudManager.GetHudCamera().transform.position;

		switch (alignment) {
		case HudAlignment.TopLeft:
            // Example TopLeft: camera at (0, 0), halfHudSize (8, 4.5), scale (2, 1) and no offsets
            // give (-7, 4), so the element's top-left corner sits on the HUD's top-left corner.
            // For every corner, positionOffsetX and positionOffsetY push the element inward.
            localPos.x += transform.localScale.x * 0.5f - hudManager.halfHudSize.x + positionOffsetX;
			localPos.y += - transform.localScale.y * 0.5f + hudManager.halfHudSize.y - positionOffsetY;
			break;
		case HudAlignment.TopRight:
            localPos.x += - transform.localScale.x * 0.5f + hudManager.halfHudSize.x - positionOffsetX;
            localPos.y += -transform.localScale.y * 0.5f + hudManager.halfHudSize.y - positionOffsetY;
			break;
		case HudAlignment.BottomLeft:
            localPos.x += transform.localScale.x * 0.5f - hudManager.halfHudSize.x + positionOffsetX;
            localPos.y += transform.localScale.y * 0.5f - hudManager.halfHudSize.y + positionOffsetY;
			break;
		case HudAlignment.BottomRight:
            localPos.x += - transform.localScale.x * 0.5f + hudManager.halfHudSize.x - positionOffsetX;
            localPos.y += transform.localScale.y * 0.5f - hudManager.halfHudSize.y + positionOffsetY;
			break;
		// No corner shift: the element is centred on the camera, plus relativeElementPosition.
		case HudAlignment.Center:
                break;
		default:
			break;
		}

        localPos.z = hudManager.hudZposition + zOrder;
        localPos += relativeElementPosition;

		localPos = AddAttachToScreenOffset(localPos);

        transform.position = localPos;
        
    }

	/// <summary>
	/// Shifts x and y by the attached screen quad's centre minus the camera position, so the
	/// element moves with that screen. Z stays unchanged, and nothing changes when no screen is
	/// set.
	/// </summary>
	protected Vector3 AddAttachToScreenOffset (Vector3 currentPosition) {
		// Move hud element to relative position of the screen to attach
		if (screenToAttach != null) {
			Vector3 attachOffset = new Vector3(screenToAttach.quad.center.x - hudManager.GetHudCamera().transform.position.x,
                                               screenToAttach.quad.center.y - hudManager.GetHudCamera().transform.position.y,
                                               0.0f); // Z, diferent z position can be allocated to this element
			currentPosition += attachOffset;
		}
		return currentPosition;
	}

	//===========================================
	public virtual void RecalculateTransforms() {
		// CalculateTransforms already ends in RecalculateHudQuad, so the quad is built twice here.
		CalculateTransforms (initialScale, initialPosition);
		RecalculateHudQuad();
	}

    public virtual void Update()
    {

	}

	public virtual void ForceSelectedClickMesh(bool aForce) {
		
	}

    public virtual void DoLeftIntroAction()
    {

    }
    public virtual void DoRightIntroAction()
    {

    }

    public virtual void OnActivateNavigation()
    {

    }
    public virtual void OnDeactivateNavigation()
    {

    }

    public virtual void LateUpdate()
    {
        if (isAddedToHudManager)
        {

            // Scale is not applied again per frame; the click quad is rebuilt here only for
            // elements attached to a screen.
            SetPosition();
            SetRotation();
            
			if (screenToAttach != null) {

				SetClickQuad();
			}
        }
    }

	// update element activations
	public void UpdateActivations () {
		
			// Example: wasActivated true and isActivated false give press-up; the reverse gives
			// press-down.
			isPressUp = !isActivated && wasActivated;
			isPressDown =  isActivated && !wasActivated;

	}
	
	public void PrepareForNextRead () {
		isPressUp = false;
		isPressDown = false;
		wasActivated = isActivated;
		// Clearing this means a held touch must call DoClick again on every read to stay active.
		isActivated = false;
	}

	/// <summary>
	/// Activates by touch id with no hit test. It returns true only when the element turns active
	/// in this read, and false when AllowPressEnter is off, in which case lastTouchId is left
	/// unchanged.
	/// </summary>
	public bool DoClick(int clickId){
        bool HasToPlaySound = false;
        if (!AllowPressEnter) return false;

		if (my_enabled) {
			if (!locked || clickId == lockedTouchId || canProcessMultipleTouches) {
				if (!isActivated) {
					isActivated = true;
					HasToPlaySound = true;

					// Focus goes to the manager only when at least one of the four main neighbours
					// is set; the aux and intro links are not checked.
					if (mUpHudElement != null || 
                    mDownHudElement != null ||
                    mLeftHudElement != null ||
                    mRightHudElement != null)
                    {
                        hudManager.SetFocus(this);
					}
                }
				lastTouchId = clickId;
			} else {
				lastTouchId = -1;
			}
		} else {
			lastTouchId = -1;
		}

        return HasToPlaySound;
	}
	
	protected virtual void DoOnClickEvents(float x, float y){
		// Override this method to define the result of the click
		// Check for examples a the child classes: HudElementFollowGameObject, HudElementDragable
	}

	/// <summary>
	/// Has no side effects: the local relativeClickPosition hides the field, and any lock makes it
	/// return false.
	/// </summary>
	public bool CheckIfItWouldClick(float x, float y, int clickId) {

		Vector2 relativeClickPosition = Vector2.zero;
		bool isInside = false;
		
		if (my_enabled) {
			if (!locked) {
				isInside =	quad.IsPointInsideQuad(new Vector2(x,y), ref relativeClickPosition);
			}
		}
		return isInside;
	}

	public virtual bool DoClick(float x, float y, int clickId){
		Vector2 relativeClickPosition = Vector2.zero;
		bool isInside = false;
		
		if (my_enabled) {
			if (!locked || clickId == lockedTouchId || canProcessMultipleTouches) {
				isInside = quad.IsPointInsideQuad(new Vector2(x,y), ref relativeClickPosition);
				
				// If it is the first in being selected...
				if (isInside) {
					if (!isActivated) {
						isActivated = true;
					}
				
					lastTouchId = clickId;
					
					// Inform to the logic to update the hud data - MUST BE USED BY LOGIC			
					if (mUpHudElement != null || 
					    mDownHudElement != null ||
					    mLeftHudElement != null ||
					    mRightHudElement != null) {
                        hudManager.SetFocus(this);
					}
				}
				
				// Stored even on a miss, taking whatever the quad test wrote into it.
				this.relativeClickPosition = relativeClickPosition;
				
				// move or modify elements
				if (isInside || wasActivated) {
					DoOnClickEvents(x,y);
				}
			} else {
				lastTouchId = -1;
			}
		} else {
			lastTouchId = -1;
		}
		
		return isInside;
	}

    public virtual void OnInitializeLevel()
    {
        
    }

    public bool isElementActivated() {
		return (my_enabled && isActivated);
	}

	public bool isElementPressUp() {
		return (my_enabled && isPressUp);
	}

	public bool isElementPressDown() {
        return (my_enabled && isPressDown);
	}

	public bool isElementPressUpAndFingerReleased() {
		// Also requires the input manager to report that the last touch is gone; a rejected click
		// leaves lastTouchId at -1.
		return isElementPressUp() && (!inputManager.HasTouch(lastTouchId));
	}

	public bool IsEnabled() {
		return my_enabled;
	}

	public virtual void Enable() {
		my_enabled = true;
	}

	public virtual void Disable() {
		my_enabled = false;
	}

	public virtual void Show() {
		hidden = false;
	}

	public virtual void Hide() {
		hidden = true;
	}

    public virtual void ForceHide()
    {
        Hide();
    }

	public bool IsHidden() {
		return hidden;
	}

	public virtual void ApplyHudElementEffects() {

		//---------------------------
		// CURSOR
        if (isElementPressUpAndFingerReleased() && setMouseClickedState)
        {
            // mouseCursor comes from Initialize.
            mouseCursor.SetState(LogicState.ClickStart);
        }
	}
}
