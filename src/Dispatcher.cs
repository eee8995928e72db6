using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs actions, from any thread, on the main thread in the next Update. Made on first use, on its
/// own GameObject.
/// </summary>
public class Dispatcher : MonoBehaviour
{
	private static Dispatcher instance;

	private readonly List<Action> pending = new List<Action>();

	public static Dispatcher Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject host = new GameObject("Dispatcher");
				DontDestroyOnLoad(host);
				instance = host.AddComponent<Dispatcher>();
			}
			return instance;
		}
	}

	public void OnNextUnityUpdate(Action _action)
	{
		lock (pending)
		{
			pending.Add(_action);
		}
	}

	void Update()
	{
		Action[] toRun;
		lock (pending)
		{
			toRun = pending.ToArray();
			pending.Clear();
		}

		for (int i = 0; i < toRun.Length; i++)
		{
			toRun[i]();
		}
	}
}
