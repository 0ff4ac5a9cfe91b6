using System.Collections.Generic;

/// <summary>
/// A puzzle: its chapter, its steps and the lavastones it rewards.
/// </summary>
public class PuzzleLogicDefinition
{
	public string id;
	public int chapter;
	public int lavastones;
	public List<PuzzleStepLogic> steps = new List<PuzzleStepLogic>();

	/// <summary>
	/// How many steps of this puzzle the player has completed.
	/// </summary>
	public int GetSteps()
	{
		return GameSave.GetPuzzleStep(id);
	}
}
