// A board entity that reacts to a tap.
public interface IInteractableEntity
{
	void OnTap(bool isPlayerAdjacent);
}
