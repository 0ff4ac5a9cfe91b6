/// <summary>
/// Costs of the tech menu's research steps.
/// </summary>
public class TechSet
{
}
