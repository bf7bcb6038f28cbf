// Marks a hero animation behaviour that is told of the hero's death and exited at once (the ones that override OnDeath).
public interface IDrakeRagdollBehaviour
{
}
