// SDK stand-ins' helper (no real counterpart): runs an SDK's answer on the engine's next step, as the real SDKs answer later.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace StandIns
{
	public class StandInQueue : MonoBehaviour
	{
		static StandInQueue runner;
		static readonly List<Action> pending = new List<Action>();

		public static void NextFrame(Action action)
		{
			pending.Add(action);
			if (runner == null)
			{
				GameObject go = new GameObject("StandInQueue");
				DontDestroyOnLoad(go);
				runner = go.AddComponent<StandInQueue>();
			}
		}

		void Update()
		{
			Action[] now = pending.ToArray();
			pending.Clear();
			foreach (Action action in now)
			{
				action();
			}
		}
	}
}
