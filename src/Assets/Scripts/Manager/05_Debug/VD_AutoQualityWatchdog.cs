/*
 * Lowers rendering quality one step at a time when the average frame rate drops. Initialize
 * switches all three quality features on. UpdateWathdog is fed each frame's delta time and counts
 * frames and whole seconds. Every mSecondsToEvaluate seconds it compares the average frame rate
 * against the camera's threshold.
 */
using UnityEngine;

public class VD_AutoQualityWatchdog{
	
	private float mCountSecond;
	private int mCurrentFrames;
	private int mAverageFPS;
	private int mTicks;
	private float mSecondCounter;
	private float mSecondsToEvaluate;
	
	private VD_GameCamera mGameCamera;
	private VD_GameWorldManager mGameWorldManager;
	
	public VD_AutoQualityWatchdog(VD_GameWorldManager aGameWorldManager, VD_GameCamera aGameCamera){
		this.mCountSecond = 0f;
		this.mCurrentFrames = 0;
		this.mAverageFPS = 0;
		this.mTicks = 0;
		this.mSecondsToEvaluate = 5f;
		
		this.mGameWorldManager = aGameWorldManager;
		this.mGameCamera = aGameCamera;
	}
	
	public void Initialize(){
		this.mCountSecond = 0f;
		this.mSecondCounter=0f;
		this.mCurrentFrames = 0;
		this.mAverageFPS = 0;
		this.mTicks=0;
		
		this.mGameWorldManager.ActivateRenderToTexturePaintings();
		this.mGameWorldManager.ActivateHDTextures();
		this.mGameWorldManager.ActivateVSync();
	}
	
	public void UpdateWathdog(float aDeltaTime){
		if(this.mGameWorldManager.GetAutoQualityActive()){
			this.mCountSecond+=aDeltaTime;
			++this.mCurrentFrames;
			
			// mTicks counts elapsed whole seconds, and any time past one second is dropped when
			// mCountSecond resets.
			if(this.mCountSecond >= 1f){
				++this.mTicks;
				this.mCountSecond = 0f;
			}
			
			this.mSecondCounter+=aDeltaTime;
			
			
			if(this.mSecondCounter>=this.mSecondsToEvaluate){
				// Integer average, for example 140 frames over 5 ticks gives 28, and with a camera
				// threshold of 30 one feature is then turned off.
				this.mAverageFPS = this.mCurrentFrames / this.mTicks;
				this.mTicks=0;
				this.mCurrentFrames = 0;
				this.mCountSecond = 0f;
				this.mSecondCounter = 0f;
				if(this.mAverageFPS < this.mGameCamera.mFPSToChangeQuality){
					// Only one feature is disabled per evaluation window, in this order:
					// render-to-texture paintings first, then HD textures, then VSync.
					if(this.mGameWorldManager.GetRenderToTexturePaintingsActive()){
						this.mGameWorldManager.DeactivateRenderToTexturePaintings();
					}
					else if(this.mGameWorldManager.GetHDTexturesActive()){
						this.mGameWorldManager.DeactivateHDTextures();
					}
					else if(this.mGameWorldManager.GetVSyncActive()){
						this.mGameWorldManager.DeactivateVSync();
					}
				}
				this.mAverageFPS = 0;
			}
		}
	}
}
