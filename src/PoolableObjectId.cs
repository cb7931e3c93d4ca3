/// <summary>
/// The terrain pieces PoolManager hands out, one per WorldManager prefab.
/// </summary>
public enum PoolableObjectId
{
    Platform,
    Bush,
    Grass1,
    Grass2,
    SmallDirtPatch,
    BigDirtPatch,
    SmallCarrot,
    Prop,
    MountainSign,
    FlagPole,
}
