/*
 * Turns on the page indicator whose mPage equals the given page and turns every other indicator
 * off, once per page change.
 */
using UnityEngine;

public class VD_HudArtGallerySelectorPages : MonoBehaviour {


    public VD_HudArtGalleryPageSelector[] mPages;


    public void HasChangedPage(int aPage) {

        foreach (VD_HudArtGalleryPageSelector lHudPageSelector in mPages) {

            if (lHudPageSelector.mPage == aPage) {
                lHudPageSelector.Activate();
            }
            else {
                lHudPageSelector.Disactivate();
            }
        }

    }
}
