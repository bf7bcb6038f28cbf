/// <summary>
/// Uses the base scene behaviour unchanged; SetProperties only calls the base version.
/// </summary>
public class IslandScene : BaseScene
{
    protected override void SetProperties()
    {
        base.SetProperties();
    }
}
