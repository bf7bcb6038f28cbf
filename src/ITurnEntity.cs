// A board entity that acts once per turn.
public interface ITurnEntity
{
	void ExecuteTurn();
}
