/*
 * Runs the player's gun character in the Shyphonith mini-game as a small state machine over a
 * multi-atlas sprite. ShootPosition, Shoot and RedoAttack only set flags, and UpdateState reads
 * those flags to pick the next state. ShootPosition moves the character from Idle to Attack. While
 * in Attack, each Shoot draws a beam from a fixed gun point to the target through the child shoot
 * component, and RedoAttack moves it to RecuperationFromAttack. Reset clears the flags and the
 * target so a new round starts in a clean state.
 */
using UnityEngine;

public class VD_LogicPlayerShyphonith: VD_Logic
{

    private VD_LogicShyphonithShoot shoot;

    private VD_GraphicsSpriteWithMultipleAtlas sprite;

    public float shootWidth = 10f;

    public const int mFrameShoot = 13;

    private Vector3 mGunPosition;

    private Vector3 mGunShootPositionFinal;

    private bool mSetPosition;
    private bool mDoShoot;
    private bool mRedoAttack;

    public VD_LogicPlayerShyphonith()
        :base()
    {

    }

    public override void Initialize()
    {
        gameWorldManager = FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager;

        shoot = GetComponentInChildren(typeof(VD_LogicShyphonithShoot)) as VD_LogicShyphonithShoot;

        sprite = transform.GetComponentInChildren<VD_GraphicsSpriteWithMultipleAtlas>();

        // Subtracting (-40, -15, 0) adds 40 to x and 15 to y, so a player at (100, 50, 0) gets its
        // gun at (140, 65, 0). This is computed only once, so the gun point does not follow the
        // player if it moves later.
        mGunPosition = transform.position - new Vector3(-40, -15, 0);

        base.Initialize();
    }

    public override void Reset()
    {
        shoot.ForceHide();
        mGunShootPositionFinal = Vector3.zero;
        mSetPosition = false;
        mDoShoot = false;
        mRedoAttack = false;
        base.Reset();
    }

    public void ShootPosition()
    {
        mSetPosition = true;
    }

    public void Shoot(Vector3 aPosition)
    {
        gameWorldManager.PlayFx("Shyphonith_shoot_minigame", GetFxGameObject());

        mGunShootPositionFinal = aPosition;
        mDoShoot = true;
    }

    public void RedoAttack()
    {
        mRedoAttack = true;
    }

    protected override LogicState UpdateState()
    {
        switch (currentState)
        {

            case LogicState.Idle:
                if (mSetPosition)
                {
                    return LogicState.Attack;
                }
                break;

            case LogicState.Attack:
                // When the current clip finishes, the sprite falls back to the AttackIdle loop.
                if (sprite.IsAnimationDone())
                {
                    sprite.SetAnimation("AttackIdle", false);
                }
                if (mDoShoot)
                {
                    // The flag is cleared first, so one Shoot call draws one beam.
                    mDoShoot = false;
                    sprite.SetAnimation("AttackShoot", false);

                    // The beam's z is offset by 0.01 from the sprite's z, so the beam and the
                    // sprite are not drawn at the same depth.
                    shoot.SetDimensions(mGunPosition, mGunShootPositionFinal, shootWidth, sprite.transform.position.z + 0.01f);
                    shoot.Show();
                    shoot.Hide();


                }
                if (mRedoAttack)
                {
                    return LogicState.RecuperationFromAttack;
                }
                break;
        }
        return currentState;
    }

    protected override void ChangeState(LogicState newState)
    {
        switch (newState)
        {
            case LogicState.Idle:
                sprite.SetAnimation("Idle", false);
                break;
            case LogicState.Attack:
                gameWorldManager.PlayFx("Shyphonith_shoot_charge_minigame", GetFxGameObject());
                sprite.SetAnimation("AttackStart", false, false);
                break;
            case LogicState.RecuperationFromAttack:
                sprite.SetAnimation("AttackStart", false, true);
                break;
        }
        currentState = newState;
    }
}
