/*
 * Collects components of type T from every direct child of trans and its descendants, in child
 * order, leaving out trans itself.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ExtensionMethods {	public static T[] GetAllComponentsInChildren<T>(this Transform trans)
	{
		List<T> components = new List<T>();
		foreach (Transform child in trans)
		{
			T[] componentsInChildren = child.GetComponentsInChildren<T>();
			foreach (T component in componentsInChildren)
			{
				components.Add(component);
			}
		}
		return components.ToArray();
	}
}
