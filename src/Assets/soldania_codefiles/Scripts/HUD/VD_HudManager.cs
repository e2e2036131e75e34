using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Keeps the registered HUD elements in priority order for hit tests, routes screen clicks to them,
/// and tracks the focused element for directional navigation.
/// </summary>
public class VD_HudManager : VD_Manager
{
    public float hudZposition = 10.0f;

    public float DefaultHideElapsedTime = 0.15f;

    /// <summary>
    /// hudElements and hudElementsDictionary must always hold the same elements. Add and Remove
    /// change both together.
    /// </summary>
    private List<VD_HudElement> hudElements;		// Array list of all HUD elements
    private Dictionary<string, VD_HudElement> hudElementsDictionary;
    private VD_GameCamera hudCamera;				// HUD camera
    [NonSerialized]
    public Vector2 hudSize;							// The HUD size

    [NonSerialized]
    public Vector2 halfHudSize;						// Half the hud size

    [NonSerialized]
    public Vector2 basicHudSize;					// The HUD size without the final scalings

    private int numClickElementsThisFrame;			// We need to know how many elements are being touched at the same time. Important for the gesture prediction

    private List<int> tochesReleasedThisFrame;

    public HudMode defaultHudMode = HudMode.Accelerometer;		    // Default hud mode
    private HudMode selectedHudMode;					// Selected Hud Mode

    /// <summary>
    /// Set by add and remove. The list is sorted lazily before the next click test or after effects
    /// are applied.
    /// </summary>
    private bool hasToSortHudElements;			// If true the hud elements will be repositioned

    public float iPadHudFactor = 0.3f;					// This factor is used to decrease the quality of the sprites (HUD) 0-full resolution; 1-half; 2-quarter; 3-one forth...; 

    private bool blockHud;						// If true no hud element will accept touches


    //--------------
    // Touch Manager

    private VD_HudElement mCurrentHudElement;

    private bool DeactivateNavigation;

    private THudDirections mLastDirection;

    private bool mKeyboardMovement;

    private string mLastFocus;

    //----------//

    // Initialize the hud manager (first initialization, don't initialize variables that depend on the resolution)
    public override void Initialize()
    {
        base.Initialize();

        // Takes the first VD_GameCamera in the scene. GetDevice and GetHudCamera need it to be
        // present.
        hudCamera = FindObjectOfType(typeof(VD_GameCamera)) as VD_GameCamera;

        // Each axis is 0.5 larger than the game size. The click clamps below use this larger
        // bound.
        hudSize.y = VD_ConfigurationManager.GetInstance().GetGameSize().y + 0.5f;
        hudSize.x = VD_ConfigurationManager.GetInstance().GetGameSize().x + 0.5f;

        basicHudSize = VD_ConfigurationManager.GetInstance().GetBasicGameSize();

        halfHudSize = hudSize * 0.5f;

        hudElements = new List<VD_HudElement>();
        hudElementsDictionary = new Dictionary<string, VD_HudElement>();

        blockHud = false;

        SetHudMode(defaultHudMode);

        //-------------
        // Touch Manager
        mCurrentHudElement = null;

        DeactivateNavigation = false;

        //--------------
    }

    // Update screen resolution snd recalculate dimensions
    public void UpdateResolution()
    {
        hudSize.y = VD_ConfigurationManager.GetInstance().GetGameSize().y + 0.5f;
        hudSize.x = VD_ConfigurationManager.GetInstance().GetGameSize().x + 0.5f;

        halfHudSize = hudSize * 0.5f;

        basicHudSize = VD_ConfigurationManager.GetInstance().GetBasicGameSize();

        // Covers every active HUD element in the scene, registered or not, but skips ones that are
        // not yet initialized.
        object[] array = FindObjectsOfType(typeof(VD_HudElement));
        foreach (object theObject in array)
        {
            VD_HudElement theElement = (VD_HudElement)theObject;

            if (theElement.isInitialized)
            {
                theElement.RecalculateTransforms();
            }
        }
    }

    // Get the device hr is using
    public VD_Device GetDevice()
    {
        return hudCamera.GetDevice();
    }

    // Get hud mode selected
    public HudMode GetHudMode()
    {
        return selectedHudMode;
    }

    // Set a new hud mode
    public void SetHudMode(HudMode mode)
    {
        selectedHudMode = mode;
    }

    // Add a new HUD Element to the manager (that contains all hud elements in the level initialized)
    public void AddHudElement(string name)
    {
        // A name that is already registered is ignored. Otherwise the name must match an active
        // GameObject, because GameObject.Find returns null for anything else.
        if (!hudElementsDictionary.ContainsKey(name))
        {
            VD_HudElement hudElement = GameObject.Find(name).GetComponent(typeof(VD_HudElement)) as VD_HudElement;

            if (hudElement != null)
            {
                // Initialize runs before the hud mode and the add callback are applied, and Reset
                // runs only after the element is in both collections.
                if (!hudElement.isInitialized)
                {
                    hudElement.Initialize();
                }

                // Set the hud mode depending on the global hud mode
                hudElement.SetHudMode(selectedHudMode);

                hudElement.OnAddedToHudManager();

                hudElement.isAddedToHudManager = true;
                hudElement.enabled = true;

                hudElements.Add(hudElement);
                hudElementsDictionary.Add(name, hudElement);
                hasToSortHudElements = true;

                hudElement.Reset();
            }
        }
    }

    // Sorts the hudElements depending on the priority
    public void SortHudElements()
    {
        // Sorts ascending and then reverses, so the highest priority comes first and wins a click.
        // List.Sort is not stable, so the order of equal priorities is not fixed.
        hudElements.Sort((VD_HudElement e1, VD_HudElement e2) => { return e1.priority.CompareTo(e2.priority); });

        hudElements.Reverse();
    }

    // Removes the selected element as a hud element so it won't receive touchs
    public void RemoveHudElement(string name)
    {
        // An unknown name does nothing. A null entry is still removed from both collections, but
        // it gets no callback.
        if (hudElementsDictionary.ContainsKey(name))
        {
            if (hudElementsDictionary[name] != null)
            {
                hudElementsDictionary[name].OnRemovedFromHudManager();

                hudElementsDictionary[name].isAddedToHudManager = false;
            }

            hudElements.Remove(hudElementsDictionary[name]);
            hudElementsDictionary.Remove(name);
            hasToSortHudElements = true;
        }
    }

    // Returns if the element is in hud elements
    public bool HasHudElement(String element)
    {
        return hudElementsDictionary.ContainsKey(element);
    }

    // Returns the HudElement specified
    public VD_HudElement GetHudElement(String element)
    {
        // The dictionary indexer throws KeyNotFoundException for an unregistered name. Use
        // HasHudElement first when that is possible.
        return hudElementsDictionary[element];
    }

    // Removes all the HudElements and Power Ups
    public void ClearAllHudElements()
    {

    }

    // Removes all the elements of the list and prepares it for the next level
    public void Reset()
    {
        // Sorts now and clears the pending flag, so the first click of the level does not sort
        // again.
        SortHudElements();
        hasToSortHudElements = false;
        PrepareForNextRead();

        object[] array = FindObjectsOfType(typeof(VD_HudElement));
        foreach (object theObject in array)
        {
            VD_HudElement theElement = (VD_HudElement)theObject;
            // Scene elements are matched by GameObject name. Any element that is not registered is
            // flagged as not added and disabled.
            if (!hudElementsDictionary.ContainsKey(theElement.name))
            {
                theElement.isAddedToHudManager = false;
                theElement.enabled = false;
            }
        }

        // Hud Mode --> we don't need to reinitialize the other elements of the list 
        SetHudMode(selectedHudMode);

        //-------------
        // Touch Manager

        mKeyboardMovement = false;

        mLastFocus = string.Empty;

        //--------------
    }

    // Returns the HUD camera
    public Camera GetHudCamera()
    {
        return hudCamera.GetComponent<UnityEngine.Camera>();
    }

    // Prepare the HUD display for next frame reading
    public void PrepareForNextRead()
    {
        for (int i = 0; i < hudElements.Count; i++)
        {
            hudElements[i].PrepareForNextRead();
        }

        // The counter is filled by ApplyHudElementEffects, so it only counts one frame when this
        // runs between frames.
        numClickElementsThisFrame = 0;
    }

    // Functions that relates the screen clicks with the hud coordinates (used for hud elements: buttons...)
    public float ScreenToHudClickX(float x)
    {
        // Scaling by relation and then dividing by width equals orthographicSize * 2 /
        // Screen.height. Example: size 5 on a 1000x500 screen gives 0.02 per pixel, so pixel 500
        // becomes 10 before the border margin is taken off. The result is then clamped to
        // 0..hudSize.x.
        float relation = (float)Screen.width / (float)Screen.height;

        x *= GetHudCamera().orthographicSize * 2.0f * relation / (float)Screen.width;
        x -= (VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().x - VD_ConfigurationManager.GetInstance().GetGameSize().x) * 0.5f;

        // Clamp
        if (x < 0.0f)
        {
            x = 0.0f;
        }
        else if (x > hudSize.x)
        {
            x = hudSize.x;
        }

        return x;
    }

    // Functions that relates the screen clicks with the hud coordinates (used for hud elements: buttons...)
    public float ScreenToHudClickY(float y)
    {
        // Example: orthographicSize 5 and height 500 give 0.02 per pixel. Half the vertical border
        // margin is then taken off and the result is clamped to 0..hudSize.y.
        y *= GetHudCamera().orthographicSize * 2.0f / (float)Screen.height;
        y -= (VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().y - VD_ConfigurationManager.GetInstance().GetGameSize().y) * 0.5f;

        // Clamp
        if (y < 0)
        {
            y = 0;
        }
        else if (y > hudSize.y)
        {
            y = hudSize.y;
        }

        return y;
    }

    // Functions that relates the hud coordinates to the screen clicks (used for hud elements: buttons...)
    public float HudToScreenClickX(float x)
    {
        // This is the inverse mapping without a clamp. Example: borders width 24, game width 20, x
        // 10 gives (10 + 2) / 24 = 0.5 of GetScreenWidth.
        x = (x + (VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().x - VD_ConfigurationManager.GetInstance().GetGameSize().x) * 0.5f) / VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().x;

        x *= VD_ConfigurationManager.GetInstance().GetScreenWidth();

        return x;
    }

    // Functions that relates the hud coordinates to the screen clicks (used for hud elements: buttons...)
    public float HudToScreenClickY(float y)
    {
        y = (y + (VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().y - VD_ConfigurationManager.GetInstance().GetGameSize().y) * 0.5f) / VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().y;

        y *= VD_ConfigurationManager.GetInstance().GetScreenHeight();

        return y;
    }

    // The click I give to hud manager is in screen coordinates, we need to convert it to hud coordinates for it to work
    public bool DoClick(float x, float y, int clickId, ref VD_HudElement hudElementTouched)
    {
        bool wasElementTouched = false;

        // A blocked HUD reports no hit and leaves hudElementTouched unchanged.
        if (!blockHud)
        {
            x = ScreenToHudClickX(x);
            y = ScreenToHudClickY(y);

            if (hasToSortHudElements)
            {
                hasToSortHudElements = false;
                SortHudElements();
            }

            // Elements are tested in sorted order and the first hit stops the search. The
            // element's own DoClick runs before the allowedFingerIds check, so it is called even
            // when clickId is not allowed.
            for (int i = 0; i < hudElements.Count && !wasElementTouched; i++)
            {
                if (hudElements[i].CanControl() && (hudElements[i].isTouchable) && !hudElements[i].IsUntouchableTemporarily() && hudElements[i].DoClick(x, y, clickId))
                {
                    for (int j = 0; j < hudElements[i].allowedFingerIds.Length; j++)
                    {
                        if (clickId == hudElements[i].allowedFingerIds[j])
                        {
                            // Clicking the hud element means we cannot click the world game object
                            hudElementTouched = hudElements[i];
                            wasElementTouched = true;
                            break;
                        }
                    }
                }
            }
        }

        return wasElementTouched;
    }

    // The click I give to hud manager is in screen coordinates, we need to convert it to hud coordinates for it to work
    public bool CheckIfItWouldClick(float x, float y, int clickId, ref VD_HudElement hudElementTouched)
    {
        bool wasElementTouched = false;

        if (!blockHud)
        {
            x = ScreenToHudClickX(x);
            y = ScreenToHudClickY(y);

            if (hasToSortHudElements)
            {
                hasToSortHudElements = false;
                SortHudElements();
            }

            for (int i = 0; i < hudElements.Count && !wasElementTouched; i++)
            {
                // Same filters as DoClick but with no finger id check. On true, hudElementTouched
                // is the element that was hit.
                wasElementTouched = hudElements[i].CanControl() && (hudElements[i].isTouchable) && !hudElements[i].IsUntouchableTemporarily() && hudElements[i].CheckIfItWouldClick(x, y, clickId);
                hudElementTouched = hudElements[i];
            }
        }

        return wasElementTouched;
    }

    // The click I give to hud manager is in screen coordinates, we need to convert it to hud coordinates for it to work
    public bool DoClick(int clickId, VD_HudElement hudElementToClick)
    {
        // Goes straight to the element, with no coordinate conversion and no blockHud check.
        return hudElementToClick.DoClick(clickId);
    }

    // Blocks or unblocks the hud (fastest see hud element to lowest)
    public void SetHudBlocked(bool blocked)
    {
        blockHud = blocked;
    }

    // Returns the number of elements that are holding touches now
    public int GetNumberOfClickedElements()
    {
        return numClickElementsThisFrame;
    }

    // Apply the HUD effects
    public void ApplyHudElementEffects()
    {
        // The count is taken before effects are applied and adds to the value left by
        // PrepareForNextRead.
        for (int i = 0; i < hudElements.Count; i++)
        {
            if (hudElements[i].isElementActivated())
            {
                numClickElementsThisFrame += 1;
            }
        }

        for (int i = 0; i < hudElements.Count; i++)
        {
            hudElements[i].ApplyHudElementEffects();
        }

        if (hasToSortHudElements)
        {
            hasToSortHudElements = false;
            SortHudElements();
        }
    }

    // Initialize the level controller
    public void InitializeLevel()
    {
        object[] array = FindObjectsOfType(typeof(VD_HudElement));
        foreach (object theObject in array)
        {
            VD_HudElement theElement = (VD_HudElement)theObject;

            // Every scene element gets initialized, but only registered elements get
            // OnInitializeLevel.
            if (!theElement.isInitialized)
            {
                theElement.Initialize();
            }
        }

        for (int i = 0; i < hudElements.Count; i++)
        {
            hudElements[i].OnInitializeLevel();
        }
    }

    // Update activations of hud elements and game over
    public void UpdateActivations()
    {
        for (int i = 0; i < hudElements.Count; i++)
        {
            hudElements[i].UpdateActivations();
        }
    }

    // Hides all hud elements inmediatelly
    public void ForceHideAllHud()
    {
        for (int i = 0; i < hudElements.Count; i++)
        {
            // Only the renderers of registered elements are switched. Scripts and touch handling
            // stay as they are.
            hudElements[i].renderer.enabled = false;
        }
    }

    // Shows all hud elements inmediatelly
    public void ForceShowAllHud()
    {
        for (int i = 0; i < hudElements.Count; i++)
        {
            hudElements[i].renderer.enabled = true;
        }
    }

    // Set Focus
    public void SetFocus(VD_HudElement aHudElement)
    {
        // aHudElement must not be null. Its name is read before any check.
        mLastFocus = aHudElement.name;
        if (mCurrentHudElement != null)
        {
            // When focus moves by name to a different element while navigation inside the old one
            // is off, navigation is turned back on and its selection mesh is cleared before it
            // loses focus.
            if (DeactivateNavigation && (mCurrentHudElement.name.CompareTo(aHudElement.name) != 0))
            {
                DeactivateNavigation = false;
                mCurrentHudElement.OnActivateNavigation();
                // aqui cambiamos el estado del mesh de selección
                mCurrentHudElement.ForceSelectedClickMesh(false);
            }
            mCurrentHudElement.OnUnfocus();
        }

        mCurrentHudElement = aHudElement;
        mCurrentHudElement.OnFocus();
    }

    // Set Selected
    public void SetSelected(VD_HudElement aHudElement)
    {
    }

    // Set Focus
    public void SetFocus(string aHudElementName)
    {
        mLastFocus = aHudElementName;
        if (mCurrentHudElement)
        {
            mCurrentHudElement.OnUnfocus();
        }

        // An empty name clears the focus. Any other name must be registered, or GetHudElement
        // throws.
        if (aHudElementName != string.Empty)
        {
            mCurrentHudElement = GetHudElement(aHudElementName);
            mCurrentHudElement.OnFocus();
        }
        else
        {
            mCurrentHudElement = null;
        }
    }

    // Get Last Focus
    public string GetLastFocus()
    {
        return mLastFocus;
    }

    // This event is raised when the user touch on the Keyboad to move the focus
    public void SetKeyboardPressed()
    {
        mKeyboardMovement = true;
    }

    // This one we use get if it is pressed and clean the flag
    public bool GetKeyboardPressed(bool resetKeyboardPressed)
    {
        if (mKeyboardMovement)
        {
            // With resetKeyboardPressed true the flag is reported once and then cleared. With
            // false it stays set.
            mKeyboardMovement = !resetKeyboardPressed;
            return true;
        }
        return false;
    }

    // This one allows to change the state of the flag
    public void InvalidateKeyboardPressed()
    {
        mKeyboardMovement = false;
    }

    // Move Focus
    public void MoveFocus(THudDirections aDirection)
    {
        // A blocked HUD ignores focus moves, and the last direction is not updated.
        if (!blockHud)
        {
            mLastDirection = aDirection;
            if (mCurrentHudElement != null)
            {
                // mLastFocus holds the element that had focus before this move.
                mLastFocus = mCurrentHudElement.name;
            }

            // check if Focus will be asigned to other HudElement or the user want to navigate in the HudElement
            if (DeactivateNavigation == false)
            {
                if (mCurrentHudElement != null)
                {
                    switch (aDirection)
                    {
                        case THudDirections.Up:
                            if (mCurrentHudElement.mUpHudElement != null)
                            {
                                mCurrentHudElement.OnUnfocus();
                                mCurrentHudElement = mCurrentHudElement.mUpHudElement;
                                mCurrentHudElement.OnFocus();
                            }
                            else
                            {
                                mCurrentHudElement.OnTryToMoveFocus();
                            }
                            break;
                        case THudDirections.Down:
                            if (mCurrentHudElement.mDownHudElement != null)
                            {
                                mCurrentHudElement.OnUnfocus();
                                // Down and Right fall back to the Aux neighbour when the main one
                                // is not registered. That Aux neighbour must not be null, because
                                // OnFocus is called on it.
                                if (mCurrentHudElement.mDownHudElement.isAddedToHudManager)
                                {
                                    mCurrentHudElement = mCurrentHudElement.mDownHudElement;
                                }
                                else
                                {
                                    mCurrentHudElement = mCurrentHudElement.mDownAuxHudElement;
                                }
                                mCurrentHudElement.OnFocus();
                            }
                            else
                            {
                                mCurrentHudElement.OnTryToMoveFocus();
                            }
                            break;
                        case THudDirections.Left:
                            if (mCurrentHudElement.mLeftHudElement != null)
                            {
                                mCurrentHudElement.OnUnfocus();
                                mCurrentHudElement = mCurrentHudElement.mLeftHudElement;
                                mCurrentHudElement.OnFocus();
                            }
                            else
                            {
                                mCurrentHudElement.OnTryToMoveFocus();
                            }
                            break;
                        case THudDirections.Right:
                            if (mCurrentHudElement.mRightHudElement != null)
                            {
                                mCurrentHudElement.OnUnfocus();
                                if (mCurrentHudElement.mRightHudElement.isAddedToHudManager)
                                {
                                    mCurrentHudElement = mCurrentHudElement.mRightHudElement;
                                }
                                else
                                {
                                    mCurrentHudElement = mCurrentHudElement.mRightAuxHudElement;
                                }
                                mCurrentHudElement.OnFocus();
                            }
                            else
                            {
                                mCurrentHudElement.OnTryToMoveFocus();
                            }
                            break;
                    }
                }
            }
            else // if the use want to move to other direction we move the HudElement
            {
                // While navigation inside the element is off, Left and Right go to the element's
                // intro actions and Up and Down are ignored. An element must be focused here.
                switch (aDirection)
                {
                    case THudDirections.Left:
                        mCurrentHudElement.DoLeftIntroAction();
                        break;
                    case THudDirections.Right:
                        mCurrentHudElement.DoRightIntroAction();
                        break;
                    default:
                        break;
                }
            }
        }
    }

    // Get Last Direction Move
    public THudDirections GetLastDirectionMove()
    {
        return mLastDirection;
    }

    // Get the Inverse Movement
    public THudDirections GetInverseMovement()
    {
        switch (mLastDirection)
        {
            case THudDirections.Down:
                return THudDirections.Up;
            case THudDirections.Up:
                return THudDirections.Down;
            case THudDirections.Left:
                return THudDirections.Right;
            case THudDirections.Right:
                return THudDirections.Left;
            default:
                // Any value that is not a direction gives Left.
                return THudDirections.Left;
        }
    }

    // Is mUpHudElement null?
    public bool IsHudElementUpNull()
    {
        // There must be a focused element, or this throws.
        if (mCurrentHudElement.mUpHudElement)
        {
            return false;
        }
        return true;
    }

    // Reactivate navigation between elements
    public void InvalidateDeactivateNavigation()
    {
        DeactivateNavigation = false;
    }

    // Get FocusElement
    public VD_HudElement GetFocusElement()
    {
        return mCurrentHudElement;
    }

    // Use the Focused Element
    public void ActivateFocusedElement()
    {
        if (mCurrentHudElement)
        {
            // Works as a toggle. A second activation turns navigation back on, and otherwise a
            // click that the element does not accept switches it into in-element mode, where Left
            // and Right go to its intro actions.
            if (DeactivateNavigation)
            {
                DeactivateNavigation = false;
                mCurrentHudElement.OnActivateNavigation();
                // aqui cambiamos el estado del mesh de selección
                mCurrentHudElement.ForceSelectedClickMesh(false);
            }
            else if (!mCurrentHudElement.DoClick(2))
            {
                DeactivateNavigation = true;
                mCurrentHudElement.OnDeactivateNavigation();
                // aqui cambiamos el estado del mesh de selección
                mCurrentHudElement.ForceSelectedClickMesh(true);
            }
        }
    }
}
