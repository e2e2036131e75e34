/*
 * Runs a nine-page art gallery with six thumbnails per page. It shows the selected image's
 * low-resolution mesh itself, hands the high-resolution mesh to the high-resolution element, and
 * adds or removes named HUD elements as the view and page change. mCurrentPage and mCurrentSlot
 * are shared by SetMesh, the page methods and HideHighRes, and element lookups build names like
 * "Page2Image4" from them. Initialize must run first because every other method uses what it
 * finds; Init then builds page 0 once until Reset clears mInit.
 */
using UnityEngine;

public class VD_HudButtonArtGalleryLowResolution : VD_HudButton
{
	/// <summary>
	/// One gallery entry: a low-resolution and a high-resolution mesh drawn with the same atlas
	/// material.
	/// </summary>
	[System.Serializable]
	public class TArtImage
	{
		public Mesh LowResImage;
		public Mesh HighResImage;
		public Material Atlas;

		public TArtImage(Mesh aLowRes, Mesh aHighRes, Material aAtlas)
		{
			LowResImage = aLowRes;
			HighResImage = aHighRes;
			Atlas = aAtlas;
		}
	}

	/// <summary>
	/// Page indices run from 0 to 8 and must match the nine GalleryPage arrays and switch cases;
	/// the last index is where the next-page button is withheld.
	/// </summary>
	private const int mMaxPages = 9;
	
	/// <summary>
	/// Indexed by slot. SetMesh reads the entry at mCurrentSlot, so each array needs an entry for
	/// every slot on its page that can be shown.
	/// </summary>
	public TArtImage[] GalleryPage0;
	public TArtImage[] GalleryPage1;
	public TArtImage[] GalleryPage2;
	public TArtImage[] GalleryPage3;
	public TArtImage[] GalleryPage4;
	public TArtImage[] GalleryPage5;
	public TArtImage[] GalleryPage6;
	public TArtImage[] GalleryPage7;
	public TArtImage[] GalleryPage8;

	private int mCurrentPage = 0;
	private int mCurrentSlot = 0;

	private VD_HudManager mHudmanager;
	private VD_HudButtonArtGalleryHighResolution mHighHudElement;
	/// <summary>
	/// Cached page buttons, set to null when the manager does not hold them; AddPageHudElements
	/// fetches them again after changing which buttons are active.
	/// </summary>
	private VD_HudElement mPreviousPage = null;
	private VD_HudElement mNextPage = null;
	
	/// <summary>
	/// Placeholder shown for locked slots and after Reset.
	/// </summary>
	public Material lockedAtlas;
	public Mesh lockedMesh;

	// To set only one time
	private bool mInit = false;

	private VD_HudArtGallerySelectorPages mSelectorPages;

	/// <summary>
	/// Focus target used when a page has no unlocked image and both page buttons are present; Reset
	/// sets it to the previous-page button.
	/// </summary>
	private string mLastChangePageButton;

	// Initializers
	public override void Initialize()
	{
		base.Initialize();
		
		mHudmanager = FindObjectOfType(typeof(VD_HudManager)) as VD_HudManager;
		
		// FindObjectOfType returns null when no such object exists, and later calls through these
		// fields would then throw.
		mHudmanager.AddHudElement("ImageLow");

		mHighHudElement = (VD_HudButtonArtGalleryHighResolution) FindObjectOfType(typeof(VD_HudButtonArtGalleryHighResolution));

		mSelectorPages = FindObjectOfType (typeof(VD_HudArtGallerySelectorPages)) as VD_HudArtGallerySelectorPages;
	}
	
	public override void Reset()
	{
		base.Reset();
		
		// Clearing the flag makes the next Init rebuild page 0 from scratch.
		mInit = false;
		
		GetComponent<Renderer>().material = lockedAtlas;

		meshFilter.sharedMesh = lockedMesh;
		
		if(GetComponent<Renderer>().material != null)
		{
			meshDimensions = CalculateMeshDimensions();
			RecalculateHudQuad();
		}

		SetLastChangePageButton("PreviousPageButton");
	}

	/// <summary>
	/// Runs once per Reset: it starts at page 0 slot 0, caches the page buttons, adds page 0's
	/// images with a fresh focus and tells the selector the page.
	/// </summary>
	public void Init()
	{
		if (!mInit)
		{
			mCurrentPage = 0;
			mCurrentSlot = 0;
			
			mPreviousPage = null;
			if(mHudmanager.HasHudElement("PreviousPageButton"))
				mPreviousPage = mHudmanager.GetHudElement("PreviousPageButton");
			mNextPage = null;
			if(mHudmanager.HasHudElement("NextPageButton"))
				mNextPage = mHudmanager.GetHudElement("NextPageButton");

			AddPageHudElements(mCurrentPage, true);

			mSelectorPages.HasChangedPage(mCurrentPage);

			mInit = true;
		}
	}

	// Keep the state previously selected / touched.
	public override void SetTouched(bool touched)
	{}
	
	// Keep the state previously touched.
	public override void SetSelected(bool selected)
	{}

	public override void ApplyHudElementEffects()
	{
		base.ApplyHudElementEffects();

		if (isElementPressUpAndFingerReleased())
		{
			// When the slot's text element reports GetLockedImage false, its event is removed;
			// SetMesh with false then switches to the high-resolution layout.
			if(!mHudmanager.GetHudElement("Page" + mCurrentPage + "Image" + mCurrentSlot).GetComponent<VD_HudTextArtGallery>().GetLockedImage())
				mHudmanager.GetHudElement("Page" + mCurrentPage + "Image" + mCurrentSlot).GetComponent<VD_HudTextArtGallery>().RemoveEventToClear();
			PlaySound();
			SetMesh(mCurrentPage, mCurrentSlot, false);
		}
	}

	/// <summary>
	/// Scans slots 0 to 5 of the page. As soon as one reports IsLocked false, it returns
	/// mCurrentSlot unchanged; only when all six are locked does it return 0. For example, moving
	/// from slot 3 to a page with any unlocked image keeps slot 3.
	/// </summary>
	private int GetCurrentSlot(int page)
	{
		string lPageName = "Page" + page;
		bool isLocked = false;
		for(int i=0; i<6 && !isLocked; i++)
		{
			if(!mHudmanager.GetHudElement(lPageName + "Image" + i).GetComponent<VD_HudTextArtGallery>().IsLocked())
			{
				isLocked = true;
				return mCurrentSlot;
			}
		}
		return 0;
	}

	public void NextPage()
	{
		// The old page's images are removed before the index changes, because removal builds their
		// names from the page number.
		RemovePageHudElements(mCurrentPage);
		mCurrentPage = (mCurrentPage + 1) % mMaxPages;
		AddPageHudElements(mCurrentPage, true);
		// Reaching the last page, for example going from 7 to 8, drops the next-page button and
		// moves focus to the previous-page button.
		if(mCurrentPage == mMaxPages - 1)
		{
			hudManager.RemoveHudElement("NextPageButton");
			mHudmanager.SetFocus("PreviousPageButton");
		}
		else
			mHudmanager.SetFocus("NextPageButton");

		// The slot is chosen after the new page's images are added, because GetCurrentSlot looks
		// them up by name.
		mCurrentSlot = GetCurrentSlot(mCurrentPage);
		mSelectorPages.HasChangedPage(mCurrentPage);

		SetMesh(mCurrentPage, mCurrentSlot, true);
	}

	public void PreviousPage()
	{
		RemovePageHudElements(mCurrentPage);
		mCurrentPage = (mCurrentPage - 1) % mMaxPages;
		AddPageHudElements(mCurrentPage, true);

		mCurrentSlot = GetCurrentSlot(mCurrentPage);

		// On page 0, for example when coming from page 1, the previous-page button is dropped and
		// focus goes to the next-page button.
		if(mCurrentPage == 0)
		{
			hudManager.RemoveHudElement("PreviousPageButton");
			mHudmanager.SetFocus("NextPageButton");
		}
		else
			mHudmanager.SetFocus("PreviousPageButton");

		mSelectorPages.HasChangedPage(mCurrentPage);

		SetMesh(mCurrentPage, mCurrentSlot, true);
	}

	/// <summary>
	/// Re-adds the current page's images with focus on the slot that was being viewed; SetMesh in
	/// low-resolution mode then redraws the thumbnail layout and removes the high-resolution
	/// elements.
	/// </summary>
	public void HideHighRes()
	{
		AddPageHudElements(mCurrentPage, false);
		SetMesh(mCurrentPage, mCurrentSlot, true);
	}

	public bool IsLowResSame(int aPage, int aSlot)
	{
		return ((aPage == mCurrentPage)&&(aSlot == mCurrentSlot));
	}

	/// <summary>
	/// Records the page and slot, keeps only the thumbnail view's element active, and shows the
	/// locked placeholder on it.
	/// </summary>
	public void SetLockedMesh(int aPage, int aSlot)
	{
		mCurrentPage = aPage;
		mCurrentSlot = aSlot;
		
		mHudmanager.AddHudElement("ImageLow");
		mHudmanager.RemoveHudElement("ImageHighBack");
		mHudmanager.RemoveHudElement("ImageHigh");
		
		GetComponent<Renderer>().material = lockedAtlas;

		meshFilter.sharedMesh = lockedMesh;
		
		if(GetComponent<Renderer>().material != null)
		{
			meshDimensions = CalculateMeshDimensions();
			RecalculateHudQuad();
		}
	}

	/// <summary>
	/// Removes the navigation, menu, thumbnail and high-resolution elements, plus the six images of
	/// mCurrentPage.
	/// </summary>
	public void RemoveAllHudElements()
	{
		mHudmanager.RemoveHudElement("ImageLow");
		mHudmanager.RemoveHudElement("PreviousPageButton");
		mHudmanager.RemoveHudElement("NextPageButton");
		mHudmanager.RemoveHudElement("ExtrasBackToMainMenu");
		mHudmanager.RemoveHudElement("ExtrasLabel");
		mHudmanager.RemoveHudElement("ImageHighBack");
		mHudmanager.RemoveHudElement("ImageHigh");
		RemovePageHudElements(mCurrentPage);
	}

	public void SetLastChangePageButton(string lastChangePageButton)
	{
		mLastChangePageButton = lastChangePageButton;
	}

	public string GetLastChangePageButton()
	{
		return mLastChangePageButton;
	}
	
	/// <summary>
	/// Sets the page and slot first, then checks the slot's text element: if GetLockedImage is
	/// true, it goes to SetLockedMesh. Otherwise aLowRes picks the layout, and the switch picks the
	/// page array, assigning either to this renderer (low resolution) or to the high-resolution
	/// element.
	/// </summary>
	public void SetMesh(int aPage, int aSlot, bool aLowRes)
	{
		mCurrentPage = aPage;
		mCurrentSlot = aSlot;

		if(!mHudmanager.GetHudElement("Page" + aPage + "Image" + aSlot).GetComponent<VD_HudTextArtGallery>().GetLockedImage())
		{
			if(aLowRes)
			{
				mHudmanager.AddHudElement("ImageLow");
				
				// Page buttons follow the same end-of-range rule as AddPageHudElements.
				if(aPage != 0)
					mHudmanager.AddHudElement("PreviousPageButton");
				if(aPage != mMaxPages-1)
					mHudmanager.AddHudElement("NextPageButton");

				mHudmanager.AddHudElement("ExtrasBackToMainMenu");
				mHudmanager.AddHudElement("ExtrasLabel");

				mHudmanager.RemoveHudElement("ImageHighBack");
				mHudmanager.RemoveHudElement("ImageHigh");
			}
			else
			{
				mHudmanager.RemoveHudElement("ImageLow");
			
				mHudmanager.RemoveHudElement("PreviousPageButton");
				mHudmanager.RemoveHudElement("NextPageButton");

				mHudmanager.RemoveHudElement("ExtrasBackToMainMenu");
				mHudmanager.RemoveHudElement("ExtrasLabel");

				// mCurrentPage already equals aPage here, so this removes the images of the page
				// being viewed.
				RemovePageHudElements(mCurrentPage);
				mHudmanager.AddHudElement("ImageHighBack");
				mHudmanager.AddHudElement("ImageHigh");
				mHudmanager.SetFocus("ImageHigh");// Keeps the focus on the image so the js buttons don't take that focus away

			}
		
			// A page outside 0 to 8 matches no case and leaves the meshes unchanged.
			switch (mCurrentPage)
			{
				case 0:
				{
					if(aLowRes)
					{
						GetComponent<Renderer>().material = GalleryPage0[mCurrentSlot].Atlas;

						meshFilter.sharedMesh = GalleryPage0[mCurrentSlot].LowResImage;
					}
					else
						mHighHudElement.SetMesh(GalleryPage0[mCurrentSlot].Atlas, GalleryPage0[mCurrentSlot].HighResImage);
					
					break;
				}
				case 1:
				{
					if(aLowRes)
					{
						GetComponent<Renderer>().material = GalleryPage1[mCurrentSlot].Atlas;

						meshFilter.sharedMesh = GalleryPage1[mCurrentSlot].LowResImage;
					}
					else
						mHighHudElement.SetMesh(GalleryPage1[mCurrentSlot].Atlas, GalleryPage1[mCurrentSlot].HighResImage);
					
					break;
				}
				case 2:
				{
					if(aLowRes)
					{
						GetComponent<Renderer>().material = GalleryPage2[mCurrentSlot].Atlas;
						
						meshFilter.sharedMesh = GalleryPage2[mCurrentSlot].LowResImage;
					}
					else
						mHighHudElement.SetMesh(GalleryPage2[mCurrentSlot].Atlas, GalleryPage2[mCurrentSlot].HighResImage);
					
					break;
				}
				case 3:
				{
					if(aLowRes)
					{
						GetComponent<Renderer>().material = GalleryPage3[mCurrentSlot].Atlas;

						meshFilter.sharedMesh = GalleryPage3[mCurrentSlot].LowResImage;
					}
					else
						mHighHudElement.SetMesh(GalleryPage3[mCurrentSlot].Atlas, GalleryPage3[mCurrentSlot].HighResImage);
					
					break;
				}
				case 4:
				{
					if(aLowRes)
					{
						GetComponent<Renderer>().material = GalleryPage4[mCurrentSlot].Atlas;
						
						meshFilter.sharedMesh = GalleryPage4[mCurrentSlot].LowResImage;
					}
					else
						mHighHudElement.SetMesh(GalleryPage4[mCurrentSlot].Atlas, GalleryPage4[mCurrentSlot].HighResImage);
					
					break;
				}
				case 5:
				{
					if(aLowRes)
					{
						GetComponent<Renderer>().material = GalleryPage5[mCurrentSlot].Atlas;
						
						meshFilter.sharedMesh = GalleryPage5[mCurrentSlot].LowResImage;
					}
					else
						mHighHudElement.SetMesh(GalleryPage5[mCurrentSlot].Atlas, GalleryPage5[mCurrentSlot].HighResImage);
					
					break;
				}
				case 6:
				{
					if(aLowRes)
					{
						GetComponent<Renderer>().material = GalleryPage6[mCurrentSlot].Atlas;
						
						meshFilter.sharedMesh = GalleryPage6[mCurrentSlot].LowResImage;
					}
					else
						mHighHudElement.SetMesh(GalleryPage6[mCurrentSlot].Atlas, GalleryPage6[mCurrentSlot].HighResImage);
					
					break;
				}
				case 7:
				{
					if(aLowRes)
					{
						GetComponent<Renderer>().material = GalleryPage7[mCurrentSlot].Atlas;
						
						meshFilter.sharedMesh = GalleryPage7[mCurrentSlot].LowResImage;
					}
					else
						mHighHudElement.SetMesh(GalleryPage7[mCurrentSlot].Atlas, GalleryPage7[mCurrentSlot].HighResImage);
					
					break;
				}
				case 8:
				{
					if(aLowRes)
					{
						GetComponent<Renderer>().material = GalleryPage8[mCurrentSlot].Atlas;
						
						meshFilter.sharedMesh = GalleryPage8[mCurrentSlot].LowResImage;
					}
					else
						mHighHudElement.SetMesh(GalleryPage8[mCurrentSlot].Atlas, GalleryPage8[mCurrentSlot].HighResImage);
					
					break;
				}

			}

			// Low resolution
			if(GetComponent<Renderer>().material != null)
			{
				// Runs in both layouts; in the high-resolution one, the switch did not change this
				// element's own mesh.
				meshDimensions = CalculateMeshDimensions();
				RecalculateHudQuad();
			}
		}
		else
		{
			SetLockedMesh(mCurrentPage, mCurrentSlot);
		}
	}

	// Return the name of the first unlocked image of a page
	public string FindFirstFocusedElement(int page)
	{
		// Returns, for example, "Page2Image1" when slot 0 is locked and slot 1 is not, and an
		// empty string when all six are locked.
		string lPageName = "Page" + page;

		bool isLocked = false;
		for(int i=0; i<6 && !isLocked; i++)
		{
			if(!mHudmanager.GetHudElement(lPageName + "Image" + i).GetComponent<VD_HudTextArtGallery>().IsLocked())
			{
				return lPageName + "Image" + i;
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Resets the page buttons to the end-of-range rule, adds the six images, picks the focus, then
	/// rewires the directional links. With resetFocus, focus goes to the first unlocked image, else
	/// to the only page button present, else to mLastChangePageButton. Without it, focus returns to
	/// the image at mCurrentPage and mCurrentSlot.
	/// </summary>
	private void AddPageHudElements(int aPage, bool resetFocus)
	{
		string lPageName = "Page" + aPage;
		// Both buttons are removed first so that a button left over from the previous page does
		// not survive onto an end page.
		mHudmanager.RemoveHudElement("PreviousPageButton");
		mHudmanager.RemoveHudElement("NextPageButton");
		if(aPage != 0)
			mHudmanager.AddHudElement("PreviousPageButton");
		if(aPage != mMaxPages-1)
			mHudmanager.AddHudElement("NextPageButton");
		mHudmanager.AddHudElement(lPageName + "Image0");
		mHudmanager.AddHudElement(lPageName + "Image1");
		mHudmanager.AddHudElement(lPageName + "Image2");
		mHudmanager.AddHudElement(lPageName + "Image3");
		mHudmanager.AddHudElement(lPageName + "Image4");
		mHudmanager.AddHudElement(lPageName + "Image5");

		if(resetFocus)
		{
			string lFocusedNameElement = FindFirstFocusedElement(aPage);

			if(lFocusedNameElement != string.Empty)
				mHudmanager.SetFocus(lFocusedNameElement);
			else if(!mHudmanager.HasHudElement("PreviousPageButton") && mHudmanager.HasHudElement("NextPageButton"))
				mHudmanager.SetFocus("NextPageButton");
			else if(mHudmanager.HasHudElement("PreviousPageButton") && !mHudmanager.HasHudElement("NextPageButton"))
				mHudmanager.SetFocus("PreviousPageButton");
			else
				mHudmanager.SetFocus(mLastChangePageButton);
		}
		else
			mHudmanager.SetFocus("Page" + mCurrentPage + "Image" + mCurrentSlot);

		// The button references are fetched again because the adds and removes above may have
		// changed which buttons are active.
		mPreviousPage = null;
		if(mHudmanager.HasHudElement("PreviousPageButton"))
			mPreviousPage = mHudmanager.GetHudElement("PreviousPageButton");
		mNextPage = null;
		if(mHudmanager.HasHudElement("NextPageButton"))
			mNextPage = mHudmanager.GetHudElement("NextPageButton");

		// Link the existing page buttons with the last image of the page.
		if(mPreviousPage != null)
		{
			// Image5, the last image, is the target for up and left from the page buttons, and its
			// down link goes to the previous-page button.
			mPreviousPage.mUpHudElement = mHudmanager.GetHudElement(lPageName + "Image5"); 
			mPreviousPage.mLeftHudElement = mHudmanager.GetHudElement(lPageName + "Image5"); 
			mHudmanager.GetHudElement(lPageName + "Image5").mDownHudElement = mPreviousPage;
		}
		if(mNextPage != null)
		{
			mNextPage.mUpHudElement = mHudmanager.GetHudElement(lPageName + "Image5");
		}

		// If there is not previous page, the focus must move right to the next page
		if((mPreviousPage == null)&&(mNextPage != null))
		{
			// On page 0, every image's right link and Image5's down link point to the next-page
			// button.
			mNextPage.mLeftHudElement = mHudmanager.GetHudElement(lPageName + "Image5"); 
			mHudmanager.GetHudElement(lPageName + "Image0").mRightHudElement = mNextPage;
			mHudmanager.GetHudElement(lPageName + "Image1").mRightHudElement = mNextPage;
			mHudmanager.GetHudElement(lPageName + "Image2").mRightHudElement = mNextPage;
			mHudmanager.GetHudElement(lPageName + "Image3").mRightHudElement = mNextPage;
			mHudmanager.GetHudElement(lPageName + "Image4").mRightHudElement = mNextPage;
			mHudmanager.GetHudElement(lPageName + "Image5").mRightHudElement = mNextPage;
			mHudmanager.GetHudElement(lPageName + "Image5").mDownHudElement = mNextPage;
		}
		else		// There is no next page or there is a previous page (both situations are similar)
		{
			// If there is a next page, its focus moves left to the previous page
			if(mNextPage != null)
				mNextPage.mLeftHudElement = mPreviousPage; 

			// The images will move its focus right to the previous button, if any
			mHudmanager.GetHudElement(lPageName + "Image0").mRightHudElement = mPreviousPage;
			mHudmanager.GetHudElement(lPageName + "Image1").mRightHudElement = mPreviousPage;
			mHudmanager.GetHudElement(lPageName + "Image2").mRightHudElement = mPreviousPage;
			mHudmanager.GetHudElement(lPageName + "Image3").mRightHudElement = mPreviousPage;
			mHudmanager.GetHudElement(lPageName + "Image4").mRightHudElement = mPreviousPage;
			mHudmanager.GetHudElement(lPageName + "Image5").mRightHudElement = mPreviousPage;
		}

		// If there is no next page button, the focus goes to the main menu label
		// If there is next page button, the focus goes to the next page button
		if((mPreviousPage != null)&&(mNextPage == null))
		{
			// On the last page, the previous-page button and the back-to-main-menu entry link to
			// each other.
			mPreviousPage.mRightHudElement = mHudmanager.GetHudElement("ExtrasBackToMainMenu"); 
			mHudmanager.GetHudElement("ExtrasBackToMainMenu").mLeftHudElement = mPreviousPage;
			mHudmanager.GetHudElement("ExtrasBackToMainMenu").mUpHudElement = mPreviousPage;
		}
		else if(mPreviousPage != null)
		{
			// Middle pages chain previous to next to the menu entry; on page 0 neither branch
			// runs, and the menu entry keeps its old links.
			mPreviousPage.mRightHudElement = mNextPage; 
			mHudmanager.GetHudElement("ExtrasBackToMainMenu").mLeftHudElement = mNextPage;
			mHudmanager.GetHudElement("ExtrasBackToMainMenu").mUpHudElement = mNextPage;
		}
	}

	/// <summary>
	/// Removes a page's six image elements by name, mirroring the adds in AddPageHudElements.
	/// </summary>
	private void RemovePageHudElements(int aPage)
	{
		string lPageName = "Page" + aPage;
		mHudmanager.RemoveHudElement(lPageName + "Image0");
		mHudmanager.RemoveHudElement(lPageName + "Image1");
		mHudmanager.RemoveHudElement(lPageName + "Image2");
		mHudmanager.RemoveHudElement(lPageName + "Image3");
		mHudmanager.RemoveHudElement(lPageName + "Image4");
		mHudmanager.RemoveHudElement(lPageName + "Image5");
	}
}
