/*
 * Adds no behavior to the textured HUD element it extends.
 */
using UnityEngine;

public class VD_HudWaitingForPurchase : VD_HudElementTextured
{
}
