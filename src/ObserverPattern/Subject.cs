/*
 * Keeps observers in insertion order and calls each one's OnNotify on Notify; an observer added
 * twice is called twice.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ObserverPattern
{
	public class Subject
	{
		private List<Observer> observers = new List<Observer>();

		public Subject()
		{
		}

		public void Notify()
		{
			for (int i = 0; i < observers.Count; ++i)
			{
				observers[i].OnNotify();
			}
		}

		public void AddObserver(Observer observer)
		{
			observers.Add(observer);
		}

		public void RemoveObserver(Observer observer)
		{
			// Removes only the first match.
			observers.Remove(observer);
		}

	}
}
