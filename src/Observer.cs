/*
 * Base for objects that a Subject calls back when it notifies.
 */
using UnityEngine;

public abstract class Observer
{
	public abstract void OnNotify();
}
