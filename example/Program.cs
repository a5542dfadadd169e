// Plays the engine's part: builds a scene, runs frames, delivers the triggers physics would, and prints.
using System.Linq;
using UnityEngine;

// The prefab carries a Collider for the trigger Run delivers, a Score for the coins' AddScore, and
// a cycled walk of 1.5 s right, then 1.5 s left.
GameObject playerPrefab = new GameObject("player");
playerPrefab.AddComponent<Collider>();
playerPrefab.AddComponent<Score>();
SimpleAnimator walk = playerPrefab.AddComponent<SimpleAnimator>();
walk.cycled = true;
walk.movements = new[]
{
    new Movement { direction = new Vector3(1, 0, 0), speed = 1, cycleTime = 1.5f, cycles = 1 },
    new Movement { direction = new Vector3(-1, 0, 0), speed = 1, cycleTime = 1.5f, cycles = 1 }
};
// Instantiate copies the prefab's components with their field values; the prefab itself never
// joins Engine.scene, so only this copy gets frames.
GameObject player = Object.Instantiate(playerPrefab, default, Quaternion.identity);

// The coin stays a prefab outside the scene; the holders below are given it as their pickups.
GameObject coin = new GameObject("coin");
Pickup coinPickup = coin.AddComponent<Pickup>();
coinPickup.autoCollect = true;
coinPickup.activeDistance = 3;
coinPickup.speed = 5;
coinPickup.callFunction = "AddScore";
coinPickup.sendValue = 1;

PickupHolder Place(string name, Vector3 position, EmittingType emittingCondition, params GameObject[] pickups)
{
    GameObject prefab = new GameObject(name);
    PickupHolder holder = prefab.AddComponent<PickupHolder>();
    holder.emittingCondition = emittingCondition;
    holder.pickups = pickups;
    holder.target = player;
    // Fields set on the prefab are copied, but fields set afterwards, such as timer or wreck,
    // reach only the placed copy.
    return Object.Instantiate(prefab, position, Quaternion.identity).GetComponent<PickupHolder>();
}

PickupHolder spawner = Place("spawner", new Vector3(2, 0, 1), EmittingType.byTimer, coin, coin, coin);
spawner.timer = 1;
spawner.justOnePerEvent = true;
PickupHolder chest = Place("chest", new Vector3(-2, 0, 0), EmittingType.onCollision, coin);
PickupHolder crate = Place("crate", new Vector3(3, 0, -1), EmittingType.onDestruction, coin);
crate.wreck = new GameObject("wreck");

void Report(string what)
{
    System.Console.WriteLine($"{what} at {Time.time:F1}s, score {player.GetComponent<Score>().score}: "
        + string.Join(", ", Engine.scene.Select(obj => obj.name + " " + obj.transform.position)));
}

void Run(float seconds)
{
    for (int frame = 0; frame < seconds * 10; frame++)
    {
        // Stands in for physics: any Pickup within 0.5 of the player gets OnTriggerEnter with the
        // player's Collider before the frame runs. The Where uses Object's bool conversion to drop
        // objects that have no Pickup.
        foreach (Pickup pickup in Engine.scene.Select(obj => obj.GetComponent<Pickup>()).Where(pickup => pickup))
            if (Vector3.Distance(pickup.transform.position, player.transform.position) < 0.5f)
                pickup.gameObject.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
        Engine.Frame(0.1f);
    }
}

chest.Locked(true);
chest.Open();
chest.Locked(false);
chest.Open();
Report("Chest opened locked, then unlocked");
Run(4);
Report("Coins emitted and gathered");
// Destroy only marks the crate; the first frame of the next Run sweeps it and sends OnDestroy.
Object.Destroy(crate.gameObject);
Run(4);
Report("Crate destroyed");
Engine.Quit();

// Receives the coins' callFunction.
class Score : MonoBehaviour
{
    public float score;

    void AddScore(float value) => score += value;
}
