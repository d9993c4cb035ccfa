// Stand-in for the Unity engine: time, input, saved preferences, the web request, the
// application, the log and analytics. What the phone would show or send is printed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine {
	public static class Time {
		/// <summary>
		/// deltaTime is fixed at 1/60 here, while Unity measures each frame.
		/// </summary>
		public const float deltaTime = 1f / 60f;
		internal static int frameCount;

		public static float time { get { return frameCount * deltaTime; } }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode { Escape }

	public struct Touch {
		public TouchPhase phase;
		public Vector2 position;
	}

	// What the host set for the current frame.
	public static class Input {
		public static Touch[] touches = new Touch[0];
		public static Vector3 mousePosition;
		internal static KeyCode? Key;

		public static int touchCount { get { return touches.Length; } }

		public static Touch GetTouch(int index){
			return touches[index];
		}

		/// <summary>
		/// Mouse buttons never report pressed here, unlike Unity.
		/// </summary>
		public static bool GetMouseButtonDown(int button){
			return false;
		}

		public static bool GetMouseButtonUp(int button){
			return false;
		}

		public static bool GetKeyDown(KeyCode key){
			return Key == key;
		}
	}

	// Kept as one key=value a line in the file that the host names.
	public static class PlayerPrefs {
		static readonly Dictionary<string, string> Values = new Dictionary<string, string>();
		static string _File;

		internal static void Open(string file){
			_File = file;
			Values.Clear();
			if(!File.Exists(file)) return;
			foreach(string line in File.ReadAllLines(file)){
				int eq = line.IndexOf('=');
				if(eq > 0) Values[line.Substring(0, eq)] = line.Substring(eq + 1);
			}
		}

		public static int GetInt(string key, int defaultValue = 0){
			return Values.TryGetValue(key, out string v) ? int.Parse(v) : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f){
			return Values.TryGetValue(key, out string v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
		}

		public static string GetString(string key, string defaultValue = ""){
			return Values.TryGetValue(key, out string v) ? v : defaultValue;
		}

		public static void SetInt(string key, int value){
			SetString(key, value.ToString(CultureInfo.InvariantCulture));
		}

		public static void SetFloat(string key, float value){
			SetString(key, value.ToString(CultureInfo.InvariantCulture));
		}

		public static void SetString(string key, string value){
			Values[key] = value;
			// Each set writes the file at once here; Unity writes on Save or at quit.
			Save();
		}

		public static void Save(){
			File.WriteAllLines(_File, Values.Select(p => p.Key + "=" + p.Value));
		}
	}

	// A GET through System.Net.Http, which takes the http_proxy setting.
	public class WWW {
		static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		readonly Task<string> _Request;

		public WWW(string url){
			this._Request = Client.GetStringAsync(url);
		}

		public string text { get { return this.Finish() ? this._Request.Result : string.Empty; } }
		public string error { get { return this.Finish() ? null : this._Request.Exception.InnerException.Message; } }

		// Waits for the answer; true when it came.
		internal bool Finish(){
			try{
				// Finish blocks until the answer comes, so a coroutine yielding a WWW stalls the
				// frame, unlike Unity, where frames go on during the download.
				this._Request.Wait();
			}catch(AggregateException){
			}
			return this._Request.Status == TaskStatus.RanToCompletion;
		}
	}

	public static class Application {
		internal static bool Quitting;

		public static void OpenURL(string url){
			Console.WriteLine("open " + url);
		}

		public static void Quit(){
			Quitting = true;
		}
	}

	public static class Debug {
		public static void Log(object message){
			Console.WriteLine(message);
		}
	}
}

namespace UnityEngine.Analytics {
	public static class Analytics {
		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData){
			Console.WriteLine("analytics " + customEventName + string.Concat(eventData.Select(p => " " + p.Key + "=" + p.Value)));
		}
	}
}
