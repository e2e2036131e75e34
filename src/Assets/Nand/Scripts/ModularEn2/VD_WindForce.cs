using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Clase para el viento que empuja en una unica direccion, basicamente hace añadir/copiar el modificador de velocidad a los objetos que esten en el.
/// </summary>
public class VD_WindForce : VD_LogicTrigger
{
    public float windforce = 45;
    public float timeWindPushing = 5;
    private VD_ScreenManager screenManager;
    public float timeBetweenWindPushes = 2;
    public Direction windDirection = Direction.Left;

    public List<AnimatedUV> fogsToControl;
    public List<AnimatedUV> fogsToFade;
    private List<float> fogsToControlInitialSpeed;

    private float totTimeWindPushing;
    private float totTimeBetweenWindPushes;
    private bool windPushing;

    private bool bornInsideTrigger;
    private bool bornWasAtScreenBorderLastUpdate;
    private Vector3 windForceVector;

    VD_PhysicsTrigger physicsTrigger;

    VD_WindControl windControl;

    public override void Initialize()
    {
        // The VD_WindControl must be on the first child. It supplies timeInside for the fog fade.
        windControl = transform.GetChild(0).GetComponent(typeof(VD_WindControl)) as VD_WindControl;
        screenManager = FindObjectOfType(typeof(VD_ScreenManager)) as VD_ScreenManager;

        totTimeBetweenWindPushes = timeBetweenWindPushes;

        fogsToControlInitialSpeed = new List<float>();
        for (int i = 0; i < fogsToControl.Count; i++)
        {
            // Only the x rate of each fog is stored and driven.
            fogsToControlInitialSpeed.Add(fogsToControl[i].uvAnimationRate.x);
        }

        // Any direction not listed blows left, the same as Left.
        switch (windDirection)
        {
            case Direction.Roof:
                windForceVector = new Vector3(0, windforce, 0);
                break;
            case Direction.Left:
                windForceVector = new Vector3(-windforce, 0, 0);
                break;
            case Direction.Right:
                windForceVector = new Vector3(windforce, 0, 0);
                break;
            case Direction.Floor:
                windForceVector = new Vector3(0, -windforce, 0);
                break;
            default:
                windForceVector = new Vector3(-windforce, 0, 0);
                break;
        }
      
        physicsTrigger = GetComponent<VD_PhysicsTrigger>();
        base.Initialize();
    }

    public override void Reset()
    {
        base.Reset();

        totTimeBetweenWindPushes = timeBetweenWindPushes;
        totTimeWindPushing = timeWindPushing;
        windPushing = false;

        bornInsideTrigger = false;
        bornWasAtScreenBorderLastUpdate = false;

        for (int i = 0; i < fogsToControl.Count; i++)
        {
            fogsToControl[i].uvAnimationRate.x = fogsToControlInitialSpeed[i];
        }
    }

    public void LateReset()
    {
        // The continuous effect is stopped and then replayed so it restarts after a reset. Any
        // gust effect still playing is stopped.
        gameWorldManager.StopFx("Viento_continuo", GetFxGameObject(), true);
        gameWorldManager.PlayFx("Viento_continuo", GetFxGameObject(), true, true);
        gameWorldManager.StopFx("Viento_rafaga", GetFxGameObject());
    }

    protected override LogicState UpdateState()
    {
        if (bornInsideTrigger || windPushing)
        {
            if (windPushing)
            {
                totTimeWindPushing -= Time.deltaTime;

                for (int i = 0; i < fogsToControl.Count; i++)
                {
                    // The x rate runs from initial minus 0.4 × timeWindPushing back up to its
                    // initial value as the gust ends. For example, with an initial rate of 0.5 and
                    // a 5 s gust, it starts at -1.5 and ends at 0.5.
                    fogsToControl[i].uvAnimationRate.x = fogsToControlInitialSpeed[i] - 0.4f * totTimeWindPushing;
                }
            }
            else
            {
               

                // The gap countdown runs only while Born is inside, so no gust starts while Born
                // is away.
                totTimeBetweenWindPushes -= Time.deltaTime;

                for (int i = 0; i < fogsToControl.Count; i++)
                {
                    fogsToControl[i].uvAnimationRate.x = fogsToControlInitialSpeed[i];
                }
            }
        }

        // Ending a gust takes the force off every object inside. Born is skipped if it was held at
        // the screen border, because its force was already removed at that point. A negative
        // timeWindPushing disables both starting and ending gusts.
        if (timeWindPushing >= 0 && totTimeWindPushing <= 0f)
        {
            windPushing = false;

            for (int i = 0; i < physicsTrigger.insideTriggerObjects.Count; i++)
            {
                //Si el objeto es el born (que esta bien apegado a la parte izquierda del trigger),
                //quita el windforce solo cuando el trigger no este apegado al borde izquierdo de la pantalla.
                if (!gameWorldManager.IsBorn(physicsTrigger.insideTriggerObjects[i]) || !bornWasAtScreenBorderLastUpdate)
                {
                    physicsTrigger.insideTriggerObjects[i].SetVelocityModifier(physicsTrigger.insideTriggerObjects[i].GetVelocityModifier()
                                                                                            - windForceVector);
                }
            }
            totTimeWindPushing = timeWindPushing;
        }
        else if (timeWindPushing >= 0 && totTimeBetweenWindPushes <= 0 && bornInsideTrigger)
        {
            if (bornInsideTrigger)
            {
                gameWorldManager.PlayFx("Viento_rafaga", GetFxGameObject(), true);
            }
          

            windPushing = true;

            // Every object inside carries the force exactly once during a gust. Objects that enter
            // or leave during the gust are handled in PhysicsTriggerEnter/Exit.
            for (int i = 0; i < physicsTrigger.insideTriggerObjects.Count; i++)
            {
                physicsTrigger.insideTriggerObjects[i].SetVelocityModifier(physicsTrigger.insideTriggerObjects[i].GetVelocityModifier()
                                                                                            + windForceVector);
            }

            // The gap counts only while no gust is running, so the next gap is measured from the
            // end of this gust.
            totTimeBetweenWindPushes = timeBetweenWindPushes;
        }
        //Born esta dentro del trigger y el windForce está activo
        //Control especial para la parte izquierda de la pantalla, si el trigger y el born llegan a tocar el borde de la camara izquierda
        //Quita la fuerza del viento y no deja que el born se mueva mas alla
        if (bornInsideTrigger && windPushing && gameWorldManager.GetCameraMode() == CameraMode.CameraNormal)
        {
            //Comprueba si el born esta en el borde de la parte de la logica que toca a la pantalla segun la direccion del viento
            bool atBorder = screenManager.IsAtScreenBorder(gameWorldManager.GetBornPosition(), 
                                                           windDirection, 
                                                           gameWorldManager.GetBorn().GetBornPhysics().GetWidth() / screenManager.screenWidthFactorInPixels);

            //Si no estaba en la esquina la ultima update se le quita this.windForceVector para que se quede quieto
            if (!bornWasAtScreenBorderLastUpdate && atBorder)
            {
                // The force is removed once when Born reaches the border and added back once when
                // it leaves. The flag keeps these two steps paired, so the modifier never drifts.
                gameWorldManager.GetBorn().GetBornPhysics().SetVelocityModifier(gameWorldManager.GetBorn().GetBornPhysics().GetVelocityModifier() 
                                                                                             - windForceVector);
            }
            //Si lo estaba la ultima update y ha dejado de estarlo le añade la fuerza del viento
            else if(bornWasAtScreenBorderLastUpdate && !atBorder)
            {
                gameWorldManager.GetBorn().GetBornPhysics().SetVelocityModifier(gameWorldManager.GetBorn().GetBornPhysics().GetVelocityModifier() 
                                                                                             + windForceVector);
            }
            
            //Guarda el estado del viento para que en la proxima update la compruebe y actue segun esto.
            bornWasAtScreenBorderLastUpdate = atBorder;
        }
        else if (gameWorldManager.GetCameraMode() == CameraMode.CameraNormal)
        {
            // Outside a gust the flag is cleared, but only in normal camera mode. In other modes
            // it keeps its last value.
            bornWasAtScreenBorderLastUpdate = false;
        }
       
        AlphaFadeInOut();



        return currentState;
    }

    public void AlphaFadeInOut()
    {
        for (int i= 0; i<fogsToFade.Count; i++)
        {
            // timeInside runs from 0 to 5, so multiplying by 0.2 gives an alpha from 0 to 1.
            fogsToFade[i].SetAlpha(windControl.timeInside * 0.2f);
        }
    }

    protected override void PhysicsTriggerExit(VD_Physics col)
    {
        base.PhysicsTriggerExit(col);

        // An object leaving mid-gust loses the force it was given. Born held at the border has
        // already lost it, so it is not subtracted twice.
        if (windPushing && (!gameWorldManager.IsBorn(col) || !bornWasAtScreenBorderLastUpdate))
        {
            col.SetVelocityModifier(col.GetVelocityModifier() - windForceVector);
        }

        if (gameWorldManager.IsBorn(col))
        {
            bornInsideTrigger = false;
        }
    }

  
    protected override void PhysicsTriggerEnter(VD_Physics col)
    {
        base.PhysicsTriggerEnter(col);
        
        if (windPushing)
        {
            col.SetVelocityModifier(col.GetVelocityModifier() + windForceVector);
        }

        if (gameWorldManager.IsBorn(col))
        {
            bornInsideTrigger = true;
        }
    }
}
