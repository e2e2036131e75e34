/*
 * An empty subclass of VD_Manager with no members of its own.
 */
using UnityEngine;

public class VD_InAppPurchaseManager : VD_Manager {

}
