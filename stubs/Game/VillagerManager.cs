// Stand-in for the game's village simulation (villagers, skills, buildings), which these scripts only
// read figures from. It holds the figures as set on its object and simulates nothing.
using UnityEngine;

public class VillagerManager : MonoBehaviour
{
	public static VillagerManager instance;

	[SerializeField]
	private int m_villagers = 0;
	[SerializeField]
	private int m_maxVillageSize = 0;
	[SerializeField]
	private int m_skillDemos = 0;
	[SerializeField]
	private int m_repairedBuildings = 0;
	[SerializeField]
	private float m_buildingsProgress = 0f;

	private void Awake()
	{
		instance = this;
	}

	public int VillagersCount()
	{
		return m_villagers;
	}

	public int MaxVillageSize()
	{
		return m_maxVillageSize;
	}

	public int GetVillageSkillDemos()
	{
		return m_skillDemos;
	}

	public int GetCountofRepairedBuildings()
	{
		return m_repairedBuildings;
	}

	public float GetTotalBuildingsProgress()
	{
		return m_buildingsProgress;
	}
}
