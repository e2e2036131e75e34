/*
 * Left/right movement control for the Born object. A press on the left or right half of the
 * element sets the direction, dragging past changeDirectionEdge the other way reverses it, and
 * releasing stops it. Each frame the resulting direction is passed to the Born object's Move.
 * Initialize picks the iPad or iPhone meshes and, on iPad, scales and shifts the position and
 * click offsets before base initialization. SetHudMode repositions the element for the one-finger
 * and two-finger layouts.
 */
using UnityEngine;

public class VD_HudSlider : VD_HudHideByAlpha {    
    
    /// <summary>
    /// Drag distance, in relative click units, from the point where the current direction was set;
    /// a positive value means the finger has moved left.
    /// </summary>
    float displacement;
    MoveDirection direction;
    
    /// <summary>
    /// Drag distance, in the 0..1 relative click space, that must be crossed against the current
    /// direction to reverse it.
    /// </summary>
    public float changeDirectionEdge = 0.3f;
    
    float displacementInitClickPositionX;
    MoveDirection lastMovingDirection;
    
    public Mesh foilMeshIphone, normalMeshIphone;
    public Mesh foilMeshIpad, normalMeshIpad;
    
    Mesh foilMesh, normalMesh;    
    
    public float iPadPositionYDisplacement = 20;
    public Vector3 oneFingerLeftModePosition;
    public Vector3 oneFingerRightModePosition;
    public Vector3 twoFingerModePosition;    
    
    bool isFoil;
    
    VD_GameWorldManager gameWorldManager;   
    
    public override void Initialize() {
        lastMovingDirection = MoveDirection.Left;
        gameWorldManager = FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager;
        hudManager = FindObjectOfType(typeof(VD_HudManager)) as VD_HudManager;
        if(hudManager.GetDevice() == VD_Device.IPad) {
            foilMesh = foilMeshIpad;
            normalMesh = normalMeshIpad;
            // These adjustments happen before base.Initialize, so it runs with the iPad offsets;
            // the Y shift is added to both the position offset and clickQuadOffsetBottom.
            positionOffsetX *= hudManager.iPadHudFactor;
            
            clickQuadOffsetLeft *= hudManager.iPadHudFactor;
            
            clickQuadOffsetRight *= hudManager.iPadHudFactor;
            
            positionOffsetY += iPadPositionYDisplacement;
            clickQuadOffsetBottom += iPadPositionYDisplacement;
        }
        else if(hudManager.GetDevice() == VD_Device.IPhone) {
            foilMesh = foilMeshIphone;
            normalMesh = normalMeshIphone;
        }
        // Starts on the normal mesh with isFoil false, so the following SetFoil(false) does no
        // swap.
        GetComponent<MeshFilter>().sharedMesh = normalMesh;
        
        base.Initialize();
        SetFoil(false);
    }       
    
    public override void SetHudMode(HudMode mode) {
        switch(mode) {
            
            case HudMode.TwoFingers:
                CalculateTransforms(Vector3.one, twoFingerModePosition);
                break;
            
            case HudMode.OneFingerLeft:
                CalculateTransforms(Vector3.one, oneFingerLeftModePosition);
                break;
                
            case HudMode.OneFingerRight:
                CalculateTransforms(Vector3.one, oneFingerRightModePosition);
                break;
        }
    }
    
    /// <summary>
    /// Records the current finger X as the new reference point, so later displacement is measured
    /// from here.
    /// </summary>
    public void SetNewDirectionInit(MoveDirection newDirection) {      
        direction = newDirection;
        displacement = 0;
        displacementInitClickPositionX = relativeClickPosition.x;
        lastMovingDirection = direction;
    }
    
    public void SetFoil(bool foil) {
        if(foil) {
            if(!isFoil) {
                GetComponent<MeshFilter>().sharedMesh = foilMesh;
                meshDimensions = CalculateMeshDimensions();     
                RecalculateHudQuad();
            }
        }
        else if(isFoil) {
            GetComponent<MeshFilter>().sharedMesh = normalMesh;
            meshDimensions = CalculateMeshDimensions();
            RecalculateHudQuad();
        }
        
        isFoil = foil;
    }

    public override void ApplyHudElementEffects() {        
        if(isElementPressDown()) {
            if(relativeClickPosition.x < 0.5f) {
                SetNewDirectionInit(MoveDirection.Left);
            }
            else {
                SetNewDirectionInit(MoveDirection.Right);
            }
        }
        else if(isElementActivated()) {
            // Example: the direction was set at x 0.3 and the finger is now at 0.65. Displacement
            // is -0.35, which is past -0.3 with the default edge, so a Left slider turns Right and
            // 0.65 becomes the new reference.
            displacement = displacementInitClickPositionX - relativeClickPosition.x;
            
            if(lastMovingDirection == MoveDirection.Left) {
                if(displacement < -changeDirectionEdge) {
                    /// changes direction to right
                    SetNewDirectionInit(MoveDirection.Right);
                }
                else {
                    direction = MoveDirection.Left;
                }
            }
            else if(lastMovingDirection == MoveDirection.Right) {
                if(displacement > changeDirectionEdge) {
                    /// changes direction to left                    
                    SetNewDirectionInit(MoveDirection.Left);
                    
                }
                else {
                    direction = MoveDirection.Right;
                }
            }
        }
        else {
            direction = MoveDirection.Stop;
        }
        // Move is called every frame, including with Stop while the element is not touched.
        SetFoil(isElementActivated());
        gameWorldManager.GetBorn().Move(direction);
    }
}
