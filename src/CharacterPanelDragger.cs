/*
 * Declares small shared types with no logic: a four-integer index record, a node-scoring delegate,
 * an easing contract, a touch-callback signature and a two-value slider orientation.
 */
#region

using System;
using UnityEngine;

#endregion

public struct GUIVertexIndex
{
    public int one;
    public int two;
    public int three;
    public int four;
}

[Serializable]
public delegate double Heuristic(Node NodeToEvaluate, Node TargetNode);

public interface IEasing
{
    float easeIn(float t);
    float easeOut(float t);
    float easeInOut(float t);
}

public delegate void ProcessTouchHandler(Vector2 pos, TouchPhase phase, int fingerId, int tapCount, Vector2 posDelta);

[Serializable]
public enum SliderLayout
{
    Horizontal,
    Vertical,
}
