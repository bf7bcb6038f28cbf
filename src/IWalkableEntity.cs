// A board entity told when the hero steps on and off its tile.
public interface IWalkableEntity
{
	void OnPlayerWalkedOn();
	void OnPlayerWalkedOff();
}
