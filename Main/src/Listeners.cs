/*
 * Two callback contracts for touch input: one gets a single world point per event, one gets all
 * current points.
 */
using UnityEngine;
using System.Collections.Generic;

public interface SingleTouchListener
{
    void onTouchDown(Vector2 touchPoint); 
    void onTouchMove(Vector2 touchPoint); 
    void onTouchUp(Vector2 touchPoint);
}

public interface MultiTouchListener
{
    void onTouchDown(List<Vector2> touchPoint);
    void onTouchMove(List<Vector2> touchPoint);
    void onTouchUp();
}
