/*
 * An empty MonoBehaviour that declares no fields, methods or event handlers.
 */
using UnityEngine;
using SA.IOSNative.GameKit;

public class GameCenterEventListener : MonoBehaviour
{
}
