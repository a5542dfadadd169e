using UnityEngine;

[System.Serializable]
public class Pickup : MonoBehaviour
{
    public GameObject target;
    public bool autoCollect;
    public float activeDistance = 1;
    public float speed = 15;
    public float lifeTime = 15;
    private float timeToDie;
    public string callFunction;
    public float sendValue;
    public GameObject wreck;
    
    // Use this for initialization
    void Start()
    {
        // A lifeTime of zero or less turns off expiry, because Update checks lifeTime > 0 before
        // destroying.
        timeToDie = Time.time + lifeTime; //life and time to end calculator 
        // Clearing autoCollect without a target stops Update and the collision handlers from
        // reading target.
        if(!target)
            autoCollect = false;
    }

    // Update is called once per frame
    void Update()
    {
        if(autoCollect && target)
        {//pickups projectiles gather on mainplayer position
            // Homing starts only inside activeDistance. With the defaults, a pickup within 1 unit
            // moves toward the target at 15 units per second.
            if(Vector3.Distance(transform.position, target.transform.position) < activeDistance)
            {
                transform.LookAt(target.transform.position);
                transform.Translate(Vector3.forward * speed * Time.deltaTime);
            }
        }
        //if the time is over... we self KILL our selves...... sad but true
        if ((Time.time > timeToDie) && (lifeTime > 0))
            Object.Destroy(gameObject);
    }

    // collider trigger for help the main player get his pickups
    void OnTriggerEnter(Collider collider)
    {
        if (autoCollect)
        {
            if(collider.gameObject == target)
                GatherPickup(target);
        }
    }
    // or a collider
    void OnCollisionEnter(Collision collision)
    {
        if(autoCollect)
        {
            if(collision.gameObject == target)
                GatherPickup(target);
        }
    }

    public virtual void GatherPickup(GameObject gatherer) // direct gather pickup - without the collider triggered trigger
    {
        // The message reaches the gatherer and its children. DontRequireReceiver avoids an error
        // when nothing handles callFunction.
        gatherer.BroadcastMessage(callFunction, sendValue, SendMessageOptions.DontRequireReceiver); //sending messages to player
        Object.Destroy(gameObject); // destroy self...

    }

    /*if it have a destroyed object this object destroy and come back with its other shape 
         * (much more eye candy than whitout it)*/
    void OnDestroy()
    {
        // This runs on every destruction, whether the pickup was gathered or expired, so the wreck
        // appears in both cases.
        if (wreck)//if theres an wreckage?
            Object.Instantiate(wreck, transform.position, transform.rotation);//realize that
    }
}
