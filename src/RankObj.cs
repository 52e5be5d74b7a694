/*
 * Plain serializable pair of a name and a score.
 */
using UnityEngine;
using System;

[Serializable]
public class RankObj {

	public string name {get; set;}
	public int score {get; set;}
}
