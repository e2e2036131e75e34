/*
 * An empty MonoBehaviour component with no state or behavior.
 */
using UnityEngine;

public class VD_Voice : MonoBehaviour {
}
