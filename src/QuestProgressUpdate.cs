/*
 * Pairs a quest instance with one of its goals, with no logic of its own.
 */
using UnityEngine;

public class QuestProgressUpdate
{
	public QuestInstance qi;
	public QuestGoal goal;
}
