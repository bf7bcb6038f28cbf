/// <summary>
/// Applies the base ambient lighting, then renames the object for this environment.
/// </summary>
public class ScotlandEnvironment : BaseEnvironment
{
    protected override void OnInitialize()
    {
        base.OnInitialize();

        name = "Scotland Environment";
    }
}
