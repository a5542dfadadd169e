// When a PickupHolder emits its pickups.
public enum EmittingType
{
    byTimer,
    onCollision,
    onDestruction
}
