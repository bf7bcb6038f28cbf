// Stand-in for UnityEngine.EventSystems: UIBehaviour life cycle, event data and the pointer handler interfaces (no input module).
namespace UnityEngine.EventSystems
{
	/// <summary>
	/// No event system sends input here; handlers such as OnPointerClick run only when code calls
	/// them directly.
	/// </summary>
	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public abstract class BaseRaycaster : UIBehaviour
	{
		public abstract Camera eventCamera { get; }
		public virtual int sortOrderPriority { get { return int.MinValue; } }
	}

	public class BaseEventData
	{
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left }

		public InputButton button { get; set; }
	}
}
