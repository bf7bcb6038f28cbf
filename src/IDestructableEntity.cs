// A board entity that explosions and traps can break.
public interface IDestructableEntity
{
	void Break();
	bool IsDestroyed();
}
