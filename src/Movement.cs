using UnityEngine;

// One step of a SimpleAnimator.
[System.Serializable]
public class Movement
{
    public Vector3 direction;
    public float speed;
    public bool isRotation;
    public float cycleTime;
    public int cycles;
    public float endTime;
}
