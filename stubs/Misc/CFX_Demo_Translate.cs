// Stand-in for Cartoon FX's CFX_Demo_Translate (global MonoBehaviour), written for this project.
// The game only finds it and disables it; the stand-in does nothing.
using UnityEngine;

public class CFX_Demo_Translate : MonoBehaviour
{
}
