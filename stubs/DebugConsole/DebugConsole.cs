// Stand-in for the in-game debug console plugin (test builds only).
using UnityEngine;

public class DebugConsole : MonoBehaviour
{
}
