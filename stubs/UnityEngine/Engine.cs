// Engine stand-in (the engine's own loop, which Unity hides): objects, life messages, steps, scenes, builds.
//
// Host-facing API (the host and tests use exactly this):
//   Engine.Reset()                   destroys every object (scene, kept-on-load, templates), clears pending loads,
//                                    coroutines, invokes and Input, sets the clock to 0; registered scenes and
//                                    prefabs stay (prefab templates are built again on their next Load).
//   Engine.RegisterScene(name, build) the build action creates the scene's root objects and components.
//   Engine.LoadScene(name)           at once: destroys all objects not kept with DontDestroyOnLoad, then runs the
//                                    scene's build inside a build batch. Application.LoadLevel(Async) asks
//                                    for a load that is done at the end of the step.
//   Engine.LoadedScene               the name of the loaded scene ("" before any).
//   Engine.Step(dt)                  one frame of dt seconds: clock, Start for new behaviours, Update, invokes,
//                                    coroutines, LateUpdate, deferred destroys, one-frame Input, pending load.
//   Engine.BeginBuild()/EndBuild()   inside a build batch AddComponent (and Instantiate) does not Awake at once.
//                                    EndBuild fills the null serialized fields (public or [SerializeField]) that
//                                    the game's own component types declare: a GameObject or Component field gets
//                                    the scene's existing component of a game type if there is one, else a new
//                                    child object named after the field holding that component; a field whose
//                                    name says it is cloned (sample, prefab, template) gets an inactive template
//                                    outside the scene; null arrays and lists become empty, null strings "".
//                                    Then Awake and OnEnable run on the active ones in creation order.
//   Engine.LeaveNull(c, fields...)    placeholder filling leaves those serialized fields of c null.
//   Engine.Exceptions                exceptions thrown by game code inside engine calls (logged, as Unity does).
//   Resources.RegisterPrefab(path, build), Input.Set*, Screen.width/height, Application.platform... are set
//   on their own classes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		sealed class Batch
		{
			public readonly List<Component> components = new List<Component>();
		}

		sealed class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public double at;
			public float repeat;
			public bool cancelled;
		}

		sealed class DestroyEntry
		{
			public Object target;
			public double at;
		}

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Component> components = new List<Component>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly List<DestroyEntry> destroyQueue = new List<DestroyEntry>();
		static readonly List<Batch> batches = new List<Batch>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();
		static string pendingScene;
		static List<AsyncOperation> pendingOps = new List<AsyncOperation>();
		static bool stepping;
		internal static double clock, unscaledClock;

		public static readonly List<Exception> Exceptions = new List<Exception>();

		public static string LoadedScene { get; private set; } = "";

		// ---------------------------------------------------------------- host API

		public static void Reset()
		{
			batches.Clear();
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transformValue.parentValue == null)
					DestroyNow(go);
			objects.Clear();
			components.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			pendingScene = null;
			pendingOps = new List<AsyncOperation>();
			LoadedScene = "";
			clock = unscaledClock = 0;
			Time.unscaledTimeValue = Time.deltaValue = Time.unscaledDeltaValue = 0f;
			Time.frame = 0;
			Time.timeScale = 1f;
			Input.Clear();
			Resources.ForgetTemplates();
			Exceptions.Clear();
			leftNull.Clear();
		}

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		public static void LoadScene(string name)
		{
			Action build;
			if (!scenes.TryGetValue(name, out build))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
				return;
			}
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transformValue.parentValue == null && !go.keepOnLoad && !go.isAsset)
					DestroyNow(go);
			Compact();
			LoadedScene = name;
			BeginBuild();
			try
			{
				build();
			}
			finally
			{
				EndBuild();
			}
		}

		internal static AsyncOperation RequestLoad(string name)
		{
			pendingScene = name;
			AsyncOperation op = new AsyncOperation();
			pendingOps.Add(op);
			return op;
		}

		public static void BeginBuild() { batches.Add(new Batch()); }

		public static void EndBuild()
		{
			if (batches.Count == 0)
				return;
			Batch batch = batches[batches.Count - 1];
			FillPlaceholders(batch);
			batches.RemoveAt(batches.Count - 1);
			AwakeAll(batch.components);
		}

		public static void Step(float dt)
		{
			stepping = true;
			try
			{
				Time.unscaledDeltaValue = dt;
				Time.deltaValue = dt * Time.timeScale;
				clock += Time.deltaValue;
				unscaledClock += dt;
				Time.unscaledTimeValue = (float)unscaledClock;
				Time.frame++;

				foreach (Component c in components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.started || !mb.awoken || mb.destroyed || mb.pendingBuild || !mb.isActiveAndEnabled)
						continue;
					mb.started = true;
					CallMessage(mb, "Start");
				}
				foreach (Component c in components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.started && !mb.destroyed && mb.isActiveAndEnabled)
						CallMessage(mb, "Update");
				}
				RunInvokes();
				RunCoroutines();
				foreach (Component c in components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.started && !mb.destroyed && mb.isActiveAndEnabled)
						CallMessage(mb, "LateUpdate");
				}
				RunDestroys();
				Input.EndStep();
			}
			finally
			{
				stepping = false;
			}
			if (pendingScene != null)
			{
				string name = pendingScene;
				List<AsyncOperation> ops = pendingOps;
				pendingScene = null;
				pendingOps = new List<AsyncOperation>();
				LoadScene(name);
				// An async load is done at the end of the step that asked for it, while in Unity
				// an asynchronous load takes frames of its own.
				foreach (AsyncOperation op in ops)
					op.done = true;
			}
			Compact();
		}

		// ---------------------------------------------------------------- registry and life messages

		internal static void Register(GameObject go)
		{
			objects.Add(go);
			go.activeCache = go.activeInHierarchy;
		}

		internal static void Added(Component c)
		{
			components.Add(c);
			if (batches.Count > 0)
			{
				c.pendingBuild = true;
				batches[batches.Count - 1].components.Add(c);
				return;
			}
			if (c.owner.activeInHierarchy)
			{
				AwakeIfNeeded(c);
				if (!c.destroyed && c.owner.activeInHierarchy)
					Enable(c);
			}
		}

		static void AwakeAll(List<Component> list)
		{
			foreach (Component c in list)
				c.pendingBuild = false;
			foreach (Component c in list)
			{
				if (c.destroyed || c.owner == null || !c.owner.activeInHierarchy)
					continue;
				AwakeIfNeeded(c);
				if (!c.destroyed && c.owner.activeInHierarchy)
					Enable(c);
			}
		}

		static void AwakeIfNeeded(Component c)
		{
			if (c.awoken)
				return;
			c.awoken = true;
			if (c is MonoBehaviour)
				CallMessage(c, "Awake");
		}

		static bool IsEnabled(Component c) { return !(c is Behaviour b) || b.enabledValue; }

		static void Enable(Component c)
		{
			if (c.enabledAnnounced || !IsEnabled(c) || !c.awoken)
				return;
			c.enabledAnnounced = true;
			if (c is MonoBehaviour)
				CallMessage(c, "OnEnable");
		}

		static void Disable(Component c)
		{
			if (!c.enabledAnnounced)
				return;
			c.enabledAnnounced = false;
			if (c is MonoBehaviour)
				CallMessage(c, "OnDisable");
		}

		internal static void RefreshActive(GameObject root)
		{
			if (root == null)
				return;
			foreach (GameObject go in Tree(root))
			{
				if (go.destroyed)
					continue;
				bool now = go.activeInHierarchy;
				if (now == go.activeCache)
					continue;
				go.activeCache = now;
				foreach (Component c in go.components.ToArray())
				{
					if (c.destroyed || c.pendingBuild)
						continue;
					if (now)
					{
						if (!go.activeInHierarchy)
							break;
						AwakeIfNeeded(c);
						if (!c.destroyed && go.activeInHierarchy)
							Enable(c);
					}
					else
					{
						Disable(c);
						if (c is MonoBehaviour mb)
							StopCoroutines(mb, co => true);
					}
				}
			}
		}

		internal static void RefreshEnabled(Behaviour b)
		{
			if (b.pendingBuild || b.owner == null || !b.owner.activeInHierarchy)
				return;
			if (b.enabledValue)
			{
				AwakeIfNeeded(b);
				Enable(b);
			}
			else
				Disable(b);
		}

		// ---------------------------------------------------------------- destroy

		internal static void ScheduleDestroy(Object obj, float t)
		{
			foreach (DestroyEntry e in destroyQueue)
				if (ReferenceEquals(e.target, obj))
					return;
			destroyQueue.Add(new DestroyEntry { target = obj, at = clock + Math.Max(0f, t) });
		}

		static void RunDestroys()
		{
			if (destroyQueue.Count == 0)
				return;
			List<DestroyEntry> due = destroyQueue.FindAll(e => e.at <= clock + 1e-9);
			destroyQueue.RemoveAll(e => e.at <= clock + 1e-9);
			foreach (DestroyEntry e in due)
				DestroyNow(e.target);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null)
				return;
			if (obj is GameObject go)
			{
				List<GameObject> tree = new List<GameObject>(Tree(go));
				foreach (GameObject g in tree)
					foreach (Component c in g.components.ToArray())
						Disable(c);
				foreach (GameObject g in tree)
					foreach (Component c in g.components.ToArray())
						FinishComponent(c);
				if (go.transformValue.parentValue != null)
				{
					go.transformValue.parentValue.children.Remove(go.transformValue);
					go.transformValue.parentValue = null;
				}
				foreach (GameObject g in tree)
				{
					g.destroyed = true;
					g.transformValue.destroyed = true;
				}
			}
			else if (obj is Transform t)
			{
				Debug.LogError("Destroying the transform component is not allowed.");
			}
			else if (obj is Component comp)
			{
				Disable(comp);
				FinishComponent(comp);
				comp.owner?.components.Remove(comp);
			}
			else
				obj.destroyed = true;
		}

		static void FinishComponent(Component c)
		{
			if (c.destroyed || c is Transform)
				return;
			if (c.awoken && c is MonoBehaviour)
				CallMessage(c, "OnDestroy");
			c.destroyed = true;
			if (c is MonoBehaviour mb)
			{
				StopCoroutines(mb, co => true);
				CancelInvokes(mb, null);
			}
		}

		static void Compact()
		{
			objects.RemoveAll(o => o.destroyed);
			components.RemoveAll(c => c.destroyed);
			coroutines.RemoveAll(c => c.done);
			invokes.RemoveAll(i => i.cancelled);
		}

		// ---------------------------------------------------------------- lookups

		internal static IEnumerable<GameObject> Tree(GameObject root)
		{
			List<GameObject> list = new List<GameObject>();
			AddTree(root.transformValue, list);
			return list;
		}

		static void AddTree(Transform t, List<GameObject> list)
		{
			list.Add(t.gameObject);
			foreach (Transform c in t.children.ToArray())
				AddTree(c, list);
		}

		internal static IEnumerable<Component> ComponentsBelow(GameObject root, Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			AddBelow(root.transformValue, type, includeInactive, list);
			return list;
		}

		static void AddBelow(Transform t, Type type, bool includeInactive, List<Component> list)
		{
			GameObject go = t.gameObject;
			if (go.destroyed || (!includeInactive && !go.activeInHierarchy))
				return;
			foreach (Component c in go.components)
				if (!c.destroyed && type.IsInstanceOfType(c))
					list.Add(c);
			foreach (Transform c in t.children)
				AddBelow(c, type, includeInactive, list);
		}

		internal static T[] Cast<T>(Component[] found)
		{
			T[] result = new T[found.Length];
			for (int i = 0; i < found.Length; i++)
				result[i] = (T)(object)found[i];
			return result;
		}

		internal static IEnumerable<Object> FindLive(Type type)
		{
			if (type == typeof(GameObject))
			{
				foreach (GameObject go in objects.ToArray())
					if (!go.destroyed && go.activeInHierarchy)
						yield return go;
				yield break;
			}
			if (!typeof(Component).IsAssignableFrom(type))
				yield break;
			foreach (Component c in components.ToArray())
				if (!c.destroyed && type.IsInstanceOfType(c) && c.owner != null && c.owner.activeInHierarchy)
					yield return c;
		}

		internal static GameObject FindGameObject(string name)
		{
			if (name.IndexOf('/') >= 0)
			{
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string first = slash < 0 ? path : path.Substring(0, slash);
				foreach (GameObject go in objects.ToArray())
				{
					if (go.destroyed || go.name != first || !go.activeInHierarchy)
						continue;
					if (name.StartsWith("/") && go.transformValue.parentValue != null)
						continue;
					if (slash < 0)
						return go;
					Transform t = go.transformValue.Find(path.Substring(slash + 1));
					if (t != null && t.gameObject.activeInHierarchy)
						return t.gameObject;
				}
				return null;
			}
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.name == name && go.activeInHierarchy)
					return go;
			return null;
		}

		// ---------------------------------------------------------------- messages by name

		static MethodInfo[] Methods(Type type, string name)
		{
			var key = (type, name);
			MethodInfo[] found;
			if (methodCache.TryGetValue(key, out found))
				return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
						list.Add(m);
			found = list.ToArray();
			methodCache[key] = found;
			return found;
		}

		static MethodInfo Pick(MethodInfo[] methods, object value, bool hasValue)
		{
			MethodInfo none = null, one = null;
			foreach (MethodInfo m in methods)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0)
				{
					if (none == null)
						none = m;
				}
				else if (one == null && (value == null ? !ps[0].ParameterType.IsValueType || Nullable.GetUnderlyingType(ps[0].ParameterType) != null : ps[0].ParameterType.IsInstanceOfType(value)))
					one = m;
			}
			if (hasValue && value != null)
				return one ?? none;
			return none ?? one;
		}

		internal static void LogException(Exception e)
		{
			if (e is TargetInvocationException tie && tie.InnerException != null)
				e = tie.InnerException;
			Exceptions.Add(e);
			Debug.LogException(e);
		}

		static void CallMessage(Component c, string name) { CallMethod(c, name, null, false); }

		// Calls the named method (any visibility) on the component; an IEnumerator result runs as a coroutine.
		static bool CallMethod(Component c, string name, object value, bool hasValue)
		{
			MethodInfo[] methods = Methods(c.GetType(), name);
			if (methods.Length == 0)
				return false;
			MethodInfo m = Pick(methods, value, hasValue);
			if (m == null || (!hasValue && m.GetParameters().Length != 0))
				return false;
			object result;
			try
			{
				result = m.Invoke(c, m.GetParameters().Length == 0 ? null : new object[] { value });
			}
			catch (Exception e)
			{
				LogException(e);
				return true;
			}
			// An IEnumerator result from any message, Awake and Update included, is started as a
			// coroutine; Unity allows that for Start and some event messages but not for Awake or
			// Update.
			if (result is IEnumerator routine && c is MonoBehaviour mb)
				StartCoroutine(mb, routine, null);
			return true;
		}

		internal static bool Send(GameObject go, string method, object value)
		{
			if (go == null || !go.activeInHierarchy)
				return false;
			bool any = false;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour && !c.destroyed)
					any |= CallMethod(c, method, value, true);
			return any;
		}

		internal static IEnumerator CallForEnumerator(MonoBehaviour mb, string name, object value)
		{
			MethodInfo m = Pick(Methods(mb.GetType(), name), value, value != null);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + name + "' couldn't be started!");
				return null;
			}
			try
			{
				return (IEnumerator)m.Invoke(mb, m.GetParameters().Length == 0 ? null : new object[] { value });
			}
			catch (Exception e)
			{
				LogException(e);
				return null;
			}
		}

		// ---------------------------------------------------------------- coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string name)
		{
			if (routine == null)
				return null;
			if (mb.destroyed || mb.owner == null || !mb.owner.activeInHierarchy)
			{
				Debug.LogWarning("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = mb, methodName = name };
			co.stack.Push(routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					LogException(e);
					co.done = true;
					return;
				}
				if (co.done)
					return;
				if (!more)
				{
					co.stack.Pop();
					if (co.stack.Count == 0)
					{
						co.done = true;
						return;
					}
					continue;
				}
				object y = top.Current;
				co.lastFrame = Time.frame;
				co.waitingFor = y;
				if (y is WaitForSeconds w)
					co.resumeAt = (float)(clock + w.seconds);
				else if (y is IEnumerator nested && !(y is CustomYieldInstruction))
				{
					co.waitingFor = null;
					co.stack.Push(nested);
					continue;
				}
				return;
			}
		}

		static bool Ready(Coroutine co)
		{
			if (co.lastFrame >= Time.frame)
				return false;
			object w = co.waitingFor;
			if (w == null)
				return true;
			if (w is WaitForSeconds)
				return clock + 1e-6 >= co.resumeAt;
			if (w is Coroutine c)
				return c.done;
			if (w is CustomYieldInstruction cy)
				return !cy.keepWaiting;
			if (w is AsyncOperation op)
				return op.isDone;
			return true;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done)
					continue;
				if (co.owner.destroyed || !co.owner.owner.activeInHierarchy)
				{
					co.done = true;
					continue;
				}
				if (Ready(co))
					Advance(co);
			}
			coroutines.RemoveAll(c => c.done);
		}

		internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> which)
		{
			foreach (Coroutine co in coroutines)
				if (!co.done && co.owner == (object)mb && which(co))
					co.done = true;
		}

		// ---------------------------------------------------------------- invokes

		internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
		{
			invokes.Add(new InvokeEntry { owner = mb, method = method, at = clock + Math.Max(0f, time), repeat = repeat });
		}

		internal static void CancelInvokes(MonoBehaviour mb, string method)
		{
			foreach (InvokeEntry e in invokes)
				if (e.owner == (object)mb && (method == null || e.method == method))
					e.cancelled = true;
		}

		internal static bool IsInvoking(MonoBehaviour mb, string method)
		{
			return invokes.Exists(e => !e.cancelled && e.owner == (object)mb && e.method == method);
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry e in invokes.ToArray())
			{
				if (e.cancelled || e.at > clock + 1e-6)
					continue;
				if (e.owner.destroyed)
				{
					e.cancelled = true;
					continue;
				}
				if (e.repeat > 0f)
					e.at += e.repeat;
				else
					e.cancelled = true;
				MethodInfo m = Pick(Methods(e.owner.GetType(), e.method), null, false);
				if (m == null || m.GetParameters().Length != 0)
				{
					Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
					continue;
				}
				try
				{
					m.Invoke(e.owner, null);
				}
				catch (Exception ex)
				{
					LogException(ex);
				}
			}
			invokes.RemoveAll(i => i.cancelled);
		}

		// ---------------------------------------------------------------- build batches and placeholders

		static readonly Assembly standIns = typeof(Engine).Assembly;

		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsLiteral || f.IsInitOnly || f.IsNotSerialized)
				return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		static bool IsEngineBase(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(GameObject);
		}

		static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (Type t = type; t != null && !IsEngineBase(t) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return f;
		}

		static bool IsClonedName(string name)
		{
			return name.Contains("sample") || name.Contains("Sample") || name.Contains("prefab") || name.Contains("Prefab") || name.Contains("template") || name.Contains("Template");
		}

		static bool CanAdd(Type t)
		{
			return typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour);
		}

		const int PlaceholderDepth = 4;

		static readonly Dictionary<Component, HashSet<string>> leftNull = new Dictionary<Component, HashSet<string>>(ReferenceEqualityComparer.Instance);

		/// <summary>Host API: FillPlaceholders leaves these serialized fields of c as they are (null, as the editor left them).</summary>
		public static void LeaveNull(Component c, params string[] fieldNames)
		{
			if (!leftNull.TryGetValue(c, out HashSet<string> names))
				leftNull[c] = names = new HashSet<string>();
			names.UnionWith(fieldNames);
		}

		/// <summary>
		/// Unity itself leaves an unassigned GameObject or Component field null; only the empty
		/// strings, arrays and lists made here match Unity's serializer. The first fitting live
		/// component in creation order is borrowed, and holders nest at most PlaceholderDepth
		/// (four) levels deep before fields stay null.
		/// </summary>
		static void FillPlaceholders(Batch batch)
		{
			List<(Component c, int depth)> queue = new List<(Component, int)>();
			foreach (Component c in batch.components)
				queue.Add((c, 0));
			for (int i = 0; i < queue.Count; i++)
			{
				Component c = queue[i].c;
				int depth = queue[i].depth;
				if (c.destroyed)
					continue;
				foreach (FieldInfo f in Fields(c.GetType()))
				{
					if (f.DeclaringType.Assembly == standIns || !IsSerialized(f))
						continue;
					if (leftNull.TryGetValue(c, out HashSet<string> skipped) && skipped.Contains(f.Name))
						continue;
					Type ft = f.FieldType;
					object current = f.GetValue(c);
					if (ft == typeof(string))
					{
						if (current == null)
							f.SetValue(c, "");
						continue;
					}
					if (ft.IsArray)
					{
						if (current == null)
							f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
						continue;
					}
					if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
					{
						if (current == null)
							f.SetValue(c, Activator.CreateInstance(ft));
						continue;
					}
					if (ft != typeof(GameObject) && !typeof(Component).IsAssignableFrom(ft))
						continue;
					if (current is Object o && o)
						continue;
					if (depth >= PlaceholderDepth)
						continue;
					Object value = null;
					if (IsClonedName(f.Name))
					{
						if (ft != typeof(GameObject) && !CanAdd(ft) && ft != typeof(Transform))
							continue;
						GameObject template = new GameObject(f.Name);
						template.isAsset = true;
						template.activeCache = false;
						value = Holder(template, ft, depth, queue);
					}
					else
					{
						// A prefab template holds no reference into a scene: it never borrows a scene component.
						if (ft != typeof(GameObject) && ft != typeof(Transform) && ft.Assembly != standIns && !c.owner.transformValue.root.gameObject.isAsset)
							foreach (Component other in components)
								if (!other.destroyed && other != (object)c && ft.IsInstanceOfType(other) && other.owner != null && !other.owner.transformValue.root.gameObject.isAsset)
								{
									value = other;
									break;
								}
						if (value == null)
						{
							if (ft != typeof(GameObject) && ft != typeof(Transform) && !CanAdd(ft))
								continue;
							GameObject child = new GameObject(f.Name);
							child.transformValue.SetParent(c.transform, false);
							value = Holder(child, ft, depth, queue);
						}
					}
					f.SetValue(c, value);
				}
			}
		}

		static Object Holder(GameObject go, Type ft, int depth, List<(Component, int)> queue)
		{
			if (ft == typeof(GameObject))
				return go;
			if (ft == typeof(Transform))
				return go.transformValue;
			Component added = go.AddComponent(ft);
			queue.Add((added, depth + 1));
			return added;
		}

		// ---------------------------------------------------------------- Instantiate

		internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
			if (srcRoot == null)
			{
				Object copy = original.Duplicate();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<(Component src, Component dst)> pairs = new List<(Component, Component)>();
			bool ownBatch = batches.Count == 0;
			Batch batch = null;
			if (ownBatch)
			{
				batch = new Batch();
				batches.Add(batch);
			}
			GameObject root;
			try
			{
				root = CloneTree(srcRoot.transformValue, null, map, pairs);
				root.name = srcRoot.name + "(Clone)";
				foreach (var pair in pairs)
					CopyFields(pair.src, pair.dst, map);
				if (parent != null)
				{
					if (worldStays)
					{
						root.transformValue.position = srcRoot.transformValue.position;
						root.transformValue.rotation = srcRoot.transformValue.rotation;
						root.transformValue.localScale = srcRoot.transformValue.lossyScale;
					}
					root.transformValue.SetParent(parent, worldStays);
				}
				if (position.HasValue)
					root.transformValue.position = position.Value;
				if (rotation.HasValue)
					root.transformValue.rotation = rotation.Value;
				RefreshActive(root);
			}
			finally
			{
				if (ownBatch)
					batches.Remove(batch);
			}
			if (ownBatch)
				AwakeAll(batch.components);
			Object result;
			if (original is GameObject)
				result = root;
			else
				result = map[original];
			return result;
		}

		static GameObject CloneTree(Transform src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
		{
			GameObject s = src.gameObject;
			GameObject d = new GameObject(s.name);
			d.tag = s.tag;
			d.layer = s.layer;
			d.activeSelfValue = s.activeSelfValue;
			d.transformValue.CopyLocal(src);
			if (parent != null)
			{
				d.transformValue.parentValue = parent;
				parent.children.Add(d.transformValue);
			}
			d.activeCache = d.activeInHierarchy;
			map[s] = d;
			map[src] = d.transformValue;
			foreach (Component c in s.components.ToArray())
			{
				if (c is Transform || c.destroyed)
					continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.AttachTo(d);
				if (c is Behaviour cb)
					((Behaviour)n).enabledValue = cb.enabledValue;
				d.components.Add(n);
				Added(n);
				map[c] = n;
				pairs.Add((c, n));
			}
			foreach (Transform child in src.children.ToArray())
				if (!child.destroyed)
					CloneTree(child, d.transformValue, map, pairs);
			return d;
		}

		/// <summary>
		/// Unity's Instantiate copies only serialized fields, but here unserialized fields holding
		/// values, strings or object references are copied too, remapped into the clone, and
		/// unserialized null references are written as null.
		/// </summary>
		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Fields(src.GetType()))
			{
				if (f.IsStatic || f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType))
					continue;
				object value = f.GetValue(src);
				Type ft = f.FieldType;
				bool plain = value == null || value is string || ft.IsValueType || value is Object;
				if (!IsSerialized(f) && !plain)
					continue;
				if (value == null && !IsSerialized(f))
				{
					if (!ft.IsValueType)
						f.SetValue(dst, null);
					continue;
				}
				f.SetValue(dst, Remap(value, map, 0));
			}
		}

		static object Remap(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
				return value;
			if (value is Object o)
			{
				if (!o)
					return null;
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			if (depth > 8 || value is Delegate)
				return value;
			Type t = value.GetType();
			if (value is Array arr)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++)
					copy.SetValue(Remap(arr.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value)
					copy.Add(Remap(item, map, depth + 1));
				return copy;
			}
			// Any other object, such as a Dictionary, ends up shared by original and clone, while
			// Unity does not serialize such a field, so its clone keeps its own initial value.
			if (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly)
			{
				object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
				for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
					foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(copy, Remap(f.GetValue(value), map, depth + 1));
				return copy;
			}
			return value;
		}
	}
}
