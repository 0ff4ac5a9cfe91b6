/*
 * Holds only the nested GeneratorType enum, with three values.
 */
using UnityEngine;

public class LavastoneGenerator : MonoBehaviour
{
	public enum GeneratorType
	{
		Big,
		Medium,
		Small
	}
}
