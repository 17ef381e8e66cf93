// Stands in for the Unity engine (not Unity's code): its loop of scenes and frames, the keys
// held in each frame, and the application's scene loading and quitting.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	// The engine's own loop, which the start drives: it registers the scenes by index, starts
	// with one of them, and runs frames with the keys that are held in each.
	public static class Engine {
		public static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		public static int scene = -1, frame;
		public static bool quit;
		internal static int? pending;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Call> invokes = new List<Call>();
		static readonly List<Routine> routines = new List<Routine>();
		const float early = 1e-4f;

		internal class Call { public MonoBehaviour script; public string method; public float at; }
		class Routine { public IEnumerator steps; public int frame; public float at; }

		internal static IEnumerable<T> Live<T>(){
			return objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>();
		}

		public static void Start(int firstScene){
			frame = 0;
			quit = false;
			Input.Release();
			pending = firstScene;
			Swap();
		}

		// The physics step; Invokes that are due; Start and Update; coroutines; then a scene
		// that was asked for is loaded.
		public static void Frame(params KeyCode[] keys){
			frame++;
			Input.Hold(keys);
			Physics.Step();
			foreach(Call call in invokes.Where(c => c.at <= Time.time + early).ToList()){
				invokes.Remove(call);
				call.script.Send(call.method);
			}
			foreach(MonoBehaviour script in Live<MonoBehaviour>().ToList()){
				if(!script.started){
					script.started = true;
					script.Send("Start");
				}
				script.Send("Update");
			}
			foreach(Routine routine in routines.Where(r => r.frame <= frame && r.at <= Time.time + early).ToList())
				if(!Step(routine))
					routines.Remove(routine);
			if(pending != null)
				Swap();
		}

		// Runs at once up to the first yield, as Unity does.
		internal static void StartCoroutine(IEnumerator steps){
			Routine routine = new Routine { steps = steps };
			if(Step(routine))
				routines.Add(routine);
		}

		static bool Step(Routine routine){
			if(!routine.steps.MoveNext())
				return false;
			WaitForSeconds wait = routine.steps.Current as WaitForSeconds;
			routine.frame = frame + 1;
			routine.at = wait == null ? 0 : Time.time + wait.seconds;
			return true;
		}

		// The old scene's objects are destroyed with their coroutines and Invokes; the new one is
		// built with its fields set, and only then do its scripts wake.
		static void Swap(){
			foreach(GameObject g in objects){
				g.destroyed = true;
				foreach(Component c in g.components)
					c.destroyed = true;
			}
			objects.Clear();
			invokes.Clear();
			routines.Clear();
			Physics.Reset();
			scene = pending.Value;
			pending = null;
			scenes[scene]();
			foreach(MonoBehaviour script in Live<MonoBehaviour>().ToList())
				script.Send("Awake");
		}
	}

	public static class Application {
		public static void LoadLevel(int index){ Engine.pending = index; }
		public static void Quit(){ Engine.quit = true; }
	}

	public enum KeyCode { Space, B, R, Escape, LeftArrow, RightArrow, UpArrow, DownArrow, A, D, W, S }

	public static class Input {
		static HashSet<KeyCode> held = new HashSet<KeyCode>(), last = new HashSet<KeyCode>();

		internal static void Hold(KeyCode[] keys){
			last = held;
			held = new HashSet<KeyCode>(keys);
		}
		internal static void Release(){
			held.Clear();
			last.Clear();
		}

		public static bool GetKeyDown(KeyCode key){ return held.Contains(key) && !last.Contains(key); }
		public static bool GetKeyUp(KeyCode key){ return !held.Contains(key) && last.Contains(key); }
		public static bool anyKeyDown { get { return held.Any(k => !last.Contains(k)); } }

		// -1, 0 or 1 from the arrows and from A D (Horizontal) or W S (Vertical).
		public static float GetAxis(string axisName){
			bool horizontal = axisName == "Horizontal";
			return Held(horizontal ? KeyCode.RightArrow : KeyCode.UpArrow, horizontal ? KeyCode.D : KeyCode.W)
				- Held(horizontal ? KeyCode.LeftArrow : KeyCode.DownArrow, horizontal ? KeyCode.A : KeyCode.S);
		}
		static int Held(KeyCode arrow, KeyCode letter){ return held.Contains(arrow) || held.Contains(letter) ? 1 : 0; }
	}
}
