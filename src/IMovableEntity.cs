// A board entity the hero can grab and push or pull.
public interface IMovableEntity
{
	void OnRelease();
}
