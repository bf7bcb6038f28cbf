// Marks a hero animation behaviour that is told of the hero's death and exited at once.
public interface IDrakeRagdollBehaviour
{
}
