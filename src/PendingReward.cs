/*
 * A serializable record of a reward waiting to be delivered: an id, a score, and a map from reward
 * key to amount that defaults to null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PendingReward
{
	public string id = string.Empty;
	public int score = 0;
	public Dictionary<string, int> rewards = null;

	public PendingReward () { }
	public PendingReward(string id, int score, Dictionary<string, int> rewards) { this.id = id; this.score = score; this.rewards = rewards; }
}
