/// <summary>
/// Uses the base scene behaviour with no changes of its own.
/// </summary>
public class ScotlandScene : BaseScene
{
}
