// Stand-in for the Realistic Engine Sound asset's RealisticEngineSound_mobile: the two engine values the game writes.
using UnityEngine;

public class RealisticEngineSound_mobile : MonoBehaviour
{
    public float engineCurrentRPM = 0f;
    public float maxRPMLimit = 7000f;
}
