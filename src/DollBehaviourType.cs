/// <summary>
/// What the doll's joint springs are set for.
/// </summary>
public enum DollBehaviourType
{
    Relax,
    Defence,
    Fly,
    OnVehicle
}
