/// <summary>
/// Research levels of the village's skills.
/// </summary>
public class SkillSet
{
	public int construction;
	public int healing;
	public int farming;
	public int research;
	public int crafting;
}
