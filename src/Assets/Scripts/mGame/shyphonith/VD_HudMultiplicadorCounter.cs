/*
 * Shows the mini-game's multiplier time as a whole number in a HUD text mesh, using the game logic
 * found in the scene at Initialize, and re-sizes the HUD quad each time the text is updated.
 */
using UnityEngine;

public class VD_HudMultiplicadorCounter : VD_HudText
{
    private VD_MiniGameShyphonithLogic mGameLogic;

    public VD_HudMultiplicadorCounter()
        :base()
    {
    }

    public override void Initialize()
    {
        base.Initialize();

        mGameLogic = FindObjectOfType(typeof(VD_MiniGameShyphonithLogic)) as VD_MiniGameShyphonithLogic;

    }

    public override void UpdateText()
    {
        if (textMesh)
        {

            int multVal = (int)mGameLogic.GetMultiplicadorTime();

            // The cast truncates, so a time of 10.9 shows 10, while 11 or more clears the text.
            if (multVal < 11 && multVal >= 0)
            {
                SetText(multVal.ToString());
            }
            else
            {
                SetText(string.Empty);
            }

            meshDimensions = CalculateMeshDimensions();
            RecalculateHudQuad();
        }

    }

}
