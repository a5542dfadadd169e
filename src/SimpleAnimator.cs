using UnityEngine;

[System.Serializable]
public class SimpleAnimator : MonoBehaviour
{
    public bool cycled;
    public Movement[] movements;
    private int cycle;
    private int currentMovement = -1;

    // Use this for initialization
    void Start()
    {
        // movements needs at least one entry, because Start and Update index it directly.
        ChangeMovement(0);
    }

    // Update is called once per frame
    void Update()
    {
        //condition this prevent when the game have its time as 0 = pause mode...
        if (Time.timeScale > 0)
        {
            // A movement with cycles of 0 never moves and falls straight into the switching
            // branch.
            if ((movements[currentMovement].endTime > Time.time) && (movements[currentMovement].cycles != 0))
            {//this is the animation with speed moment   ho ho ho
                // speed scales direction per second. It is a local-space translation, or degrees
                // per second when rotating.
                if (movements[currentMovement].isRotation == false)
                    transform.Translate(movements[currentMovement].direction * movements[currentMovement].speed * Time.deltaTime);
                else
                    transform.Rotate(movements[currentMovement].direction * movements[currentMovement].speed * Time.deltaTime);
            }
            else
            {//this is the other part of the code this is how the app changes the moves
                if (cycle > 0)
                {
                    cycle--;
                    ChangeMovement(currentMovement);
                }
                else if (movements[currentMovement].cycles < 0)
                {
                    // A negative cycles value repeats this movement forever.
                    ChangeMovement(currentMovement);
                }
                else
                {
                    // At the last movement with cycled off, this branch runs every frame and
                    // changes nothing, so the object stays still.
                    if (currentMovement < movements.Length - 1)
                        ChangeMovement(currentMovement + 1);
                    else if (cycled)
                    {//conditional super easy I like simple things :DDD
                        ChangeMovement(0);
                    }
                }
            }
        }
    }

    //this function allow us playing the amounts of time the objs will be moving :3
    public virtual void ChangeMovement(int chMovement)
    {
        if (currentMovement != chMovement)
            cycle = movements[chMovement].cycles;
        currentMovement = chMovement;
        // For example, cycleTime 2 at Time.time 10 ends the step at 12.
        movements[currentMovement].endTime = Time.time + movements[currentMovement].cycleTime;
    }
}
