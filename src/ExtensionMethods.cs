using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only the children are walked, never trans itself, so its own components are left out; a
/// component can repeat if GetComponentsInChildren returns nested matches twice.
/// </summary>
public static class ExtensionMethods {	public static T[] GetAllComponentsInChildren<T>(this Transform trans)
	{
		List<T> list = new List<T>();
		foreach (Transform item in trans)
		{
			T[] componentsInChildren = item.GetComponentsInChildren<T>();
			foreach (T item2 in componentsInChildren)
			{
				list.Add(item2);
			}
		}
		return list.ToArray();
	}
}
