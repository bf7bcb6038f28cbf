// A board entity the hero can shoot.
public interface IShootableEntity
{
	void Shot();
}
