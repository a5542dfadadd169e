/*
 * Spawns the prefabs in pickups at this object's position plus positionShift when its emitting
 * condition fires: a repeating timer, a collision, its own destruction, or an Open call while not
 * locked. Each emission hands target to the Pickup component of the spawned objects. In ordered
 * mode it either spawns one prefab per event until the last one is used or spawns them all at
 * once, and then it counts as empty; random mode picks one prefab per event and never becomes
 * empty.
 */
using UnityEngine;

[System.Serializable]
public class PickupHolder : MonoBehaviour
{
    public GameObject target;
    public EmittingType emittingCondition;
    public bool justOnePerEvent;
    public Vector3 positionShift;
    public float timer;
    public bool locked;
    public GameObject wreck;
    public GameObject[] pickups;
    public bool randomEmittingOrder;

    private bool isEmpty;
    private float startEmitOnTime;
    private int emitNextIndex;
    private bool AppClose;//detect when an app is closed

    // Use this for initialization
    void Start()
    {
        // The first timed emission comes timer seconds after Start; with timer 2 it happens at 2s
        // and then every 2s.
        startEmitOnTime = Time.time + timer;
    }

    void OnApplicationQuit()
    {
        AppClose = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (!isEmpty)
            if (emittingCondition == EmittingType.byTimer)
                if (startEmitOnTime < Time.time)
                {
                    EmittPickups();
                    startEmitOnTime = Time.time + timer;
                }
    }

    /// <summary>
    /// Only Open checks this flag; the timer, collision and destruction paths emit regardless.
    /// </summary>
    public virtual void Locked(bool state)
    {
        locked = state;
    }

    public virtual void EmittPickups()
    {
        if (!isEmpty)
        {
            GameObject instantiatedPickup = null;
            if (randomEmittingOrder == false)
            {
                if (justOnePerEvent)
                {
                    // With three prefabs, events spawn index 0, 1, then 2, and the third event
                    // marks the holder empty.
                    instantiatedPickup = Object.Instantiate(pickups[emitNextIndex], transform.position + positionShift, transform.rotation);
                    if (emitNextIndex < pickups.Length - 1)
                        emitNextIndex++;
                    else
                        isEmpty = true;
                }
                else
                {
                    for (int i = 0; i < pickups.Length; i++)
                    {
                        instantiatedPickup = Object.Instantiate(pickups[i], transform.position + positionShift, transform.rotation);
                        if (target) instantiatedPickup.GetComponent<Pickup>().target = target;
                    }

                    isEmpty = true;
                }
            }
            else
            {
                // The integer overload of Random.Range excludes its upper bound, so this yields 0
                // to Length - 1.
                emitNextIndex = Random.Range(0, pickups.Length);
                //this auto check
                if (emitNextIndex >= pickups.Length) emitNextIndex = pickups.Length - 1;
                if (emitNextIndex < 0) emitNextIndex = 0;
                instantiatedPickup = Object.Instantiate(pickups[emitNextIndex], transform.position + positionShift, transform.rotation);
            }
            if (target)
                instantiatedPickup.GetComponent<Pickup>().target = target;
        }
    }

    void OnDestroy()
    {//leaves a wreck behind only if the applications isn't closed and if you choose this optio in the inspector
        // Unity calls OnApplicationQuit before destroying objects at shutdown, so the flag stops a
        // holder from spawning pickups while the app closes.
        if ((!AppClose) && (emittingCondition == EmittingType.onDestruction))
        {
            EmittPickups();
            if (wreck)//if theres an wreckage?
                Object.Instantiate(wreck, transform.position, transform.rotation);//realize that
        }
    }

    public virtual void Open()
    {
        if (!locked)
            EmittPickups();
    }

    void OnCollisionEnter(Collision collision)
    {
        if (emittingCondition == EmittingType.onCollision)
            EmittPickups();
    }
}
