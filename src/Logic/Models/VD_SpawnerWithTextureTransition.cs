using UnityEngine;
using System.Collections.Generic;

/*
 * This class handles a foggy spawner, that in addition to spawning the fogs, it
 * will change the texture of each fog, slowly transitioning to a new one which
 * resides in the second texture slot.
 */
public class VD_SpawnerWithTextureTransition : VD_MovingFoggySpawner 
{
    public float blendingSpeed = 1.0f;
    public float minRelativeBlendingAmountPerFrame = 0.02f;

    private float currentBlending = 0;
    private bool blendingUp = true;

    public override void Reset()
    {
        base.Reset();
        currentBlending = 0f;
        blendingUp = true;
    }

    protected override void UpdateMaterials()
    {
        base.UpdateMaterials();
        // currentBlending ping-pongs between 0 and 1 and is clamped at both ends. A blendingSpeed
        // of 1 takes one second each way.
        float perc = Time.deltaTime * blendingSpeed;
        if( blendingUp )
        {
            currentBlending += perc;
            if( currentBlending >= 1.0f )
            {
                blendingUp = false;
                currentBlending = 1.0f;
            }
        }
        else
        {
            currentBlending -= perc;
            if (currentBlending <= 0f)
            {            
                blendingUp = true;
                currentBlending = 0.0f;
            }
        }

        UpdateMaterialsBlending(currentBlending);
    }

    private void UpdateMaterialsBlending(float perc)
    {
        foreach (KeyValuePair<Material, MovingFoggyMaterial> item in fogMaterials)
        {
            // The fade-in, fade-out and moving materials all receive the same _Blend value. A fog
            // therefore keeps the same texture mix as it changes state.
            item.Value.GetFadeIn().SetFloat("_Blend", currentBlending);
            item.Value.GetFadeOut().SetFloat("_Blend", currentBlending);
            item.Value.GetMoving().SetFloat("_Blend", currentBlending);
        }
    }
}
