/*
 * Times a comic page. Show restarts a five-second timer, LateUpdate advances it by frame time and
 * sets comicEnded once it is reached, and Reset marks the page ended and force-hides it.
 * SetTexture changes the shared material, so every renderer using that material changes too.
 */
using UnityEngine;

public class VD_HudFlowerComic : VD_HudLoading {
	
	private float currentTime = 0;
	private bool comicEnded = false;
	
	private float comicTime = 5;
	
	public bool ComicEnded() {
		return comicEnded;
	}

    public override void Reset()
    {
		comicEnded = true;
        base.Reset();
        ForceHide();
    }
	
	public override void Show() {
		currentTime = 0;
		comicEnded = false;
		base.Show();
	}

	//===========================================
	public void SetTexture(Texture comicTexture) {
        renderer.sharedMaterial.mainTexture = comicTexture;
	}
	
	//===========================================
	public override void LateUpdate() {
		
		base.LateUpdate();
		
		// The timer stops once it reaches comicTime and stays there until Show sets it back to
		// zero.
		if (currentTime < comicTime) {
			
			currentTime += Time.deltaTime;
			
			if (currentTime >= comicTime) {
				
				comicEnded = true;
			}
		}

	}


}
