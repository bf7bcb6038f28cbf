/// <summary>
/// Applies the base ambient lighting, then renames the object for this environment.
/// </summary>
public class MadagascarEnvironment : BaseEnvironment
{
    protected override void OnInitialize()
    {
        base.OnInitialize();

        name = "Madagascar Environment";
    }
}
