/*
 * Shows one art-gallery entry as a label that is locked or unlocked, depending on whether the
 * world manager reports its unlock event. That state is decided in OnAddedToHudManager. Locked
 * entries show a fixed text in isLockedColor, cannot be touched, and hand keyboard focus on
 * instead of keeping it. Selecting or releasing an entry makes the shared low-resolution image
 * button show the image for Page and ElementInPage, or its locked mesh. Initialize must run before
 * the HUD callbacks, because they use mWorldManager and mNewContent.
 */
using UnityEngine;

public class VD_HudTextArtGallery : VD_HudText
{
	private	VD_HudButtonArtGalleryLowResolution		mArtGalleryImages;
	/// <summary>
	/// Each channel is 56/256, a dark grey applied to the text material of locked entries.
	/// </summary>
	public Color isLockedColor = new Color(56.0f/256.0f, 56.0f/256.0f, 56.0f/256.0f, 1.0f);
	public int Page;
	public int ElementInPage;
	public UnlockedArtGallery ExtrasEventToUnlock;
	public ExtrasUnviewedArtGalleryEvents UnviewedArtGalleryEventToClear;
	GameObject				mNewContent;
	VD_GameWorldManager		mWorldManager;

	/// <summary>
	/// Only OnAddedToHudManager sets this, so every other method sees the result of the last time
	/// the entry was added.
	/// </summary>
	bool					mLocked;
	
	#region Initialization Methods
	
	public override void Initialize()
	{
		base.Initialize();
		mArtGalleryImages = FindObjectOfType(typeof(VD_HudButtonArtGalleryLowResolution)) as VD_HudButtonArtGalleryLowResolution;
		mWorldManager = FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager;
		// Needs a child called "NewContent"; its renderer is the marker that the entry has
		// unviewed content.
		mNewContent = transform.FindChild("NewContent").gameObject;
	}
	
	public bool IsLocked()
	{
		return mLocked;
	}
	
	public override void Reset()
	{
		base.Reset();
		// Depends on mLocked already being set by OnAddedToHudManager.
		isTouchable = !mLocked;
	}
	
	#endregion
	
	#region Input Event Methods
	
	public override void OnFocus()
	{
		// A locked entry reached by keyboard passes focus on. Left and Up do the same thing. They
		// go to mUpHudElement when one exists. Otherwise they go to the first focusable element of
		// this Page, or to the last page-change button. Any other direction keeps moving the same
		// way.
		if (mLocked)
		{
			if (hudManager.GetKeyboardPressed(false))
			{
				switch (hudManager.GetLastDirectionMove())
				{
				case THudDirections.Left:
					if (mUpHudElement != null)
					{
						hudManager.MoveFocus(THudDirections.Up);
					}
					else
					{
						string			pageLabel = mArtGalleryImages.FindFirstFocusedElement(Page);
						// An empty label means the image button found no focusable element on this
						// page.
						if (pageLabel.CompareTo(string.Empty) != 0)
						{
							hudManager.SetFocus(pageLabel);
						}
						else
						{
							hudManager.SetFocus(mArtGalleryImages.GetLastChangePageButton());
						}
					}
					break;
				case THudDirections.Up:
					if (mUpHudElement != null)
					{
						hudManager.MoveFocus(THudDirections.Up);
					}
					else
					{
						string			pageLabel = mArtGalleryImages.FindFirstFocusedElement(Page);
						if (pageLabel.CompareTo(string.Empty) != 0)
						{
							hudManager.SetFocus(pageLabel);
						}
						else
						{
							hudManager.SetFocus(mArtGalleryImages.GetLastChangePageButton());
						}
					}
					break;
				default:
					hudManager.MoveFocus(hudManager.GetLastDirectionMove());
					break;
				}
			}
		}
		else
		{
			base.OnFocus();
		}
	}
	
	public override void SetSelected(bool selected)
	{
		if (!mLocked)
			base.SetSelected(selected);
		
		// Runs for locked entries too, so selecting a locked entry still clears its unviewed event
		// and shows the locked mesh.
		if (selected)
		{
			mWorldManager.RemoveUnviewedArtGalleryHappened(UnviewedArtGalleryEventToClear);
			mNewContent.renderer.enabled = false;
			if (!mLocked)
			{
				mArtGalleryImages.SetMesh(Page, ElementInPage, true);
			}
			else
			{
				mArtGalleryImages.SetLockedMesh(Page, ElementInPage);
			}
		}
	}
	
	public override void SetTouched(bool touched)
	{
		if (!mLocked)
			base.SetTouched(touched);
	}
	
	#endregion
	
	#region Language Management Methods
	
	protected override void ChangeToCurrentLanguageFont()
	{
		base.ChangeToCurrentLanguageFont();
		if (mLocked)
		{
			// Puts the locked colour back after the language font is changed.
			textMesh.renderer.material.color = isLockedColor;
		}
	}
	
	#endregion
	
	#region Hud Manager Event Callback Methods
	
	public override void OnAddedToHudManager()
	{
		base.OnAddedToHudManager();
		
		if (!mWorldManager.UnlockedArtGalleryHappened(ExtrasEventToUnlock))
		{
			mLocked = true;
			mNewContent.renderer.enabled = false;
			textID = "unlocked_artgallery";
			textMesh.renderer.material.color = isLockedColor;
		}
		else
		{
			mLocked = false;
			// For example, Page 2 and ElementInPage 3 give "Page2Image3".
			textID = "Page" + Page + "Image" + ElementInPage;
			if (mWorldManager.UnviewedArtGalleryHappened(UnviewedArtGalleryEventToClear))
			{
				mNewContent.renderer.enabled = true;
			}
			else
			{
				mNewContent.renderer.enabled = false;
			}
		}
	}
	
	public override void OnRemovedFromHudManager()
	{
		base.OnRemovedFromHudManager();
		mNewContent.renderer.enabled = false;
	}
	
	#endregion
	
	#region Update Methods
	
	public override void ApplyHudElementEffects()
	{
		if (!mLocked)
		{
			base.ApplyHudElementEffects();
		}
		
		// The release check runs even when the base effects were skipped. An unlocked entry passes
		// false to SetMesh when IsLowResSame reports true, and true otherwise.
		if (isElementPressUpAndFingerReleased())
		{
			if (!mLocked)
			{
				if (mArtGalleryImages.IsLowResSame(Page, ElementInPage))
				{
					mArtGalleryImages.SetMesh(Page, ElementInPage, false);
				}
				else
				{
					mArtGalleryImages.SetMesh(Page, ElementInPage, true);
				}
			}
			else
			{
				mArtGalleryImages.SetLockedMesh(Page, ElementInPage);
			}
		}
	}
	
	#endregion
	
	public bool GetLockedImage()
	{
		return mLocked;
	}

	public void RemoveEventToClear()
	{
		mWorldManager.RemoveUnviewedArtGalleryHappened(UnviewedArtGalleryEventToClear);
	}
}
