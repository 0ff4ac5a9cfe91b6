/// <summary>
/// One step of a puzzle, listed in PuzzleLogicDefinition.steps.
/// </summary>
public class PuzzleStepLogic
{
	public string completionEvent;
	public string completionAchievement;
}
