namespace Malee.Hive.Util.State
{
	/// <summary>
	/// A state that acts on a context object.
	/// </summary>
	public class State<T>
	{
		private T _context;

		public T context { get { return _context; } }

		public virtual void Initialize(T context)
		{
			_context = context;
		}
	}
}
