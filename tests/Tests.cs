using System.Linq;
using UnityEngine;
using Xunit;

// The stand-in's state is static: tests run one at a time, each from an empty scene at time 0, in frames of 0.25 s.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class SceneTest
{
    /// <summary>
    /// xUnit makes a new instance for each test, so this constructor clears the scene and the clock
    /// before every test.
    /// </summary>
    protected SceneTest()
    {
        Engine.scene.Clear();
        Time.time = 0;
    }

    // Places a copy of a new prefab that holds one T, and returns the copy's T.
    protected static T Spawn<T>(string name, Vector3 position = default) where T : Component, new()
    {
        GameObject prefab = new GameObject(name);
        prefab.AddComponent<T>();
        return Object.Instantiate(prefab, position, Quaternion.identity).GetComponent<T>();
    }

    protected static void Run(float seconds)
    {
        // Counts frames by float time, so Run(1.25f) gives five frames (at 0, 0.25, 0.5, 0.75 and
        // 1) and Run(6) gives twenty-four.
        for (float time = 0; time < seconds; time += 0.25f)
            Engine.Frame(0.25f);
    }

    protected static string Names() => string.Join(" ", Engine.scene.Select(obj => obj.name));

    /// <summary>
    /// Passes when the distance rounds to 0 at three decimal places.
    /// </summary>
    protected static void AssertAt(Vector3 expected, Component component) =>
        Assert.Equal(0, Vector3.Distance(expected, component.transform.position), 3);
}

public class PickupTests : SceneTest
{
    public class Receiver : MonoBehaviour
    {
        public float total;

        void Collect(float value) => total += value;
    }

    [Fact]
    public void HomesInOnItsTargetOnlyInsideActiveDistance()
    {
        GameObject player = Spawn<Collider>("player").gameObject;
        Pickup near = Spawn<Pickup>("near", new Vector3(0, 1.5f, 2));
        Pickup far = Spawn<Pickup>("far", new Vector3(0, 0, 4));
        near.target = far.target = player;
        near.autoCollect = far.autoCollect = Spawn<Pickup>("alone").autoCollect = true;
        near.activeDistance = 3;
        near.speed = 4;

        // Destroy only marks the player, so it is still a target through the first frame's Update
        // and is swept at the end of that frame.
        Object.Destroy(player);
        Run(0.5f);

        // near is 2.5 away and moves 1 toward the player, then stays once it is gone.
        AssertAt(new Vector3(0, 0.9f, 1.2f), near);
        AssertAt(new Vector3(0, 0, 4), far);
        // Once the player is swept, the scene is near, far, alone, so index 2 is the pickup with
        // no target, which is expected to have cleared autoCollect.
        Assert.False(Engine.scene[2].GetComponent<Pickup>().autoCollect);
    }

    [Fact]
    public void IsGatheredByItsTargetOnlyAndLeavesItsWreck()
    {
        Receiver player = Spawn<Receiver>("player");
        Receiver child = Spawn<Receiver>("child");
        // Parenting puts the child under the player's transform, so a BroadcastMessage on the
        // player reaches it too; the equal totals expected below rest on that.
        child.transform.parent = player.transform;
        Collider stranger = Spawn<Collider>("stranger");
        Pickup Coin()
        {
            Pickup coin = Spawn<Pickup>("coin", new Vector3(0, 0, 5));
            coin.target = player.gameObject;
            coin.autoCollect = true;
            coin.callFunction = "Collect";
            coin.sendValue = 2;
            coin.wreck = new GameObject("wreck");
            return coin;
        }
        Pickup triggered = Coin(), hit = Coin();

        // The stranger's messages come first and are expected to collect nothing; only the
        // player's later trigger and collision, plus the direct GatherPickup, count: 3 coins × 2 =
        // 6.
        triggered.gameObject.SendMessage("OnTriggerEnter", stranger);
        hit.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = stranger.gameObject });
        triggered.gameObject.SendMessage("OnTriggerEnter", player.gameObject.AddComponent<Collider>());
        hit.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = player.gameObject });
        Coin().GatherPickup(player.gameObject);
        // This frame's sweep removes the gathered coins, and the expected names show a wreck in
        // place of each.
        Engine.Frame(0.25f);

        Assert.Equal(6, player.total);
        Assert.Equal(6, child.total);
        Assert.Equal("player child stranger wreck wreck wreck", Names());
    }

    [Fact]
    public void ExpiresAfterLifeTimeUnlessItIsZero()
    {
        Spawn<Pickup>("mortal").lifeTime = 1;
        Spawn<Pickup>("immortal").lifeTime = 0;

        // Started at 0.25, so it goes after 1.25.
        Run(1.25f);
        Assert.Equal("mortal immortal", Names());
        // The sixth frame, at 1.5 s, is the first past 1.25 and removes the mortal pickup.
        Engine.Frame(0.25f);
        Assert.Equal("immortal", Names());
    }
}

public class PickupHolderTests : SceneTest
{
    // A holder with a Pickup prefab for each name.
    static PickupHolder Holder(EmittingType emittingCondition, params string[] pickups)
    {
        PickupHolder holder = Spawn<PickupHolder>("holder");
        holder.emittingCondition = emittingCondition;
        // Each pickup prefab is a bare GameObject kept out of the scene, so only emitted copies
        // show up in Names.
        holder.pickups = pickups.Select(name => new GameObject(name).AddComponent<Pickup>().gameObject).ToArray();
        return holder;
    }

    [Fact]
    public void ByTimerEmitsEveryTimerSecondsUntilEmpty()
    {
        PickupHolder holder = Holder(EmittingType.byTimer, "a", "b");
        holder.timer = 1;
        // With justOnePerEvent, each tick is expected to emit one pickup, so two ticks empty the
        // holder and later frames add nothing.
        holder.justOnePerEvent = true;

        // Started at 0.25, so it emits after 1.25, then after 2.5.
        Run(1.25f);
        Assert.Equal("holder", Names());
        Run(1.25f);
        Assert.Equal("holder a", Names());
        Run(5);
        Assert.Equal("holder a b", Names());
    }

    [Fact]
    public void OpenEmitsUnlessLockedAndLockedBlocksOnlyOpen()
    {
        // Expected: the locked Open emits nothing, the collision while locked still emits a, the
        // unlocked Open emits b, and c stays held.
        PickupHolder chest = Holder(EmittingType.onCollision, "a", "b", "c");
        chest.justOnePerEvent = true;

        chest.Locked(true);
        chest.Open();
        chest.gameObject.SendMessage("OnCollisionEnter", new Collision());
        chest.Locked(false);
        chest.Open();

        Assert.Equal("holder a b", Names());
    }

    [Fact]
    public void OnlyOnCollisionEmitsOnAnyCollision()
    {
        Holder(EmittingType.onCollision, "coin");
        Holder(EmittingType.onDestruction, "gem");

        // ToArray copies the scene first, because an emission adds to the list being walked.
        foreach (GameObject holder in Engine.scene.ToArray())
            holder.SendMessage("OnCollisionEnter", new Collision());

        Assert.Equal("holder holder coin", Names());
    }

    [Fact]
    public void OnDestructionEmitsAndLeavesItsWreckButNotWhenTheApplicationQuits()
    {
        PickupHolder crate = Holder(EmittingType.onDestruction, "coin");
        crate.wreck = new GameObject("wreck");
        // Both holders share one wreck prefab. The second holder is only destroyed by Quit, which
        // is expected to emit no gem and place no wreck, so the scene ends empty.
        Holder(EmittingType.onDestruction, "gem").wreck = crate.wreck;

        Object.Destroy(crate.gameObject);
        Engine.Frame(0.25f);
        Assert.Equal("holder coin wreck", Names());
        Engine.Quit();
        Assert.Empty(Engine.scene);
    }

    [Fact]
    public void EmitsInOrderAllAtOnceOrAtRandomAtTheShiftedPositionWithTheTarget()
    {
        PickupHolder inOrder = Holder(EmittingType.onCollision, "a", "b", "c");
        PickupHolder allAtOnce = Holder(EmittingType.onCollision, "d", "e");
        inOrder.justOnePerEvent = true;
        inOrder.target = allAtOnce.target = inOrder.gameObject;
        inOrder.transform.position = new Vector3(1, 2, 3);
        inOrder.positionShift = new Vector3(0, 1, 0);
        PickupHolder random = Holder(EmittingType.onCollision, "f", "f");
        random.randomEmittingOrder = true;

        // Traced: inOrder emits a, allAtOnce d and e, random one f; then inOrder b, allAtOnce
        // nothing, random the other f; then inOrder c, and finally nothing.
        foreach (PickupHolder holder in new[] { inOrder, allAtOnce, random, inOrder, allAtOnce, random, inOrder, inOrder })
            holder.Open();

        Assert.Equal("holder holder holder a d e f b f c", Names());
        // Index 9 is c, placed at the holder's (1, 2, 3) plus the shift (0, 1, 0).
        AssertAt(new Vector3(1, 3, 3), Engine.scene[9].GetComponent<Pickup>());
        // Five: a, b and c from inOrder, and d and e from allAtOnce, whose target is also inOrder.
        Assert.Equal(5, Engine.scene.Count(obj => obj.GetComponent<Pickup>()?.target == inOrder.gameObject));
    }
}

public class SimpleAnimatorTests : SceneTest
{
    static SimpleAnimator Animate(params Movement[] movements)
    {
        SimpleAnimator animator = Spawn<SimpleAnimator>("animator");
        animator.movements = movements;
        return animator;
    }

    /// <summary>
    /// Speed 1 and cycleTime 1 give each play four frames of 0.25 s.
    /// </summary>
    static Movement Move(float x, float y, float z, int cycles, bool isRotation = false) =>
        new Movement { direction = new Vector3(x, y, z), speed = 1, cycleTime = 1, cycles = cycles, isRotation = isRotation };

    // A first play moves 4 frames, a later one 3: the frame that changes the movement does not move.
    [Fact]
    public void PlaysItsMovementsInTurnByTheirCycles()
    {
        SimpleAnimator turns = Animate(Move(0, 36, 0, 2, true), Move(0, 0, 1, 1));
        SimpleAnimator forever = Animate(Move(0, 1, 0, 0), Move(1, 0, 0, -1));
        SimpleAnimator wraps = Animate(Move(1, 0, 0, 1), Move(-1, 0, 0, 1));
        // byOwnCycles: x plays 3 times for 4 + 3 + 3 frames, reaching 2.5, then y plays twice for
        // 3 + 3 frames, reaching 1.5, all within the 24 frames.
        SimpleAnimator byOwnCycles = Animate(Move(1, 0, 0, 2), Move(0, 1, 0, 1));
        wraps.cycled = true;

        // turns: 4 + 3 + 3 frames at 9 degrees each make 90, then 3 + 3 frames forward give 1.5
        // along +x.
        Run(6);
        // Turned 90 degrees, forward is +x.
        AssertAt(new Vector3(1.5f, 0, 0), turns);
        AssertAt(new Vector3(4.5f, 0, 0), forever);
        // wraps: +x for 4 + 3 frames to 1.75, −x for 3 + 3 frames back to 0.25, then +x again for
        // 3 + 3 frames, ending at 1.75.
        AssertAt(new Vector3(1.75f, 0, 0), wraps);
        // Each movement plays 1 + its own cycles times, then the last one stops.
        AssertAt(new Vector3(2.5f, 1.5f, 0), byOwnCycles);
    }
}
