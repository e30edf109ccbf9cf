// Stand-in for the Unity engine (UnityEngine), which cannot be had here: a Unity player on Android, with only
// the members that the SDK calls. AndroidJavaClass stands in for JNI: it finds the class of the same full name
// in this assembly (the plugin stand-in) and calls its methods by name.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public enum RuntimePlatform {
		Android,
		IPhonePlayer
	}

	public static class Application {
		/// <summary>Android unless a test sets another.</summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
	}

	public static class Debug {
		public static void Log(object message) {
			Console.WriteLine(message);
		}

		public static void LogError(object message) {
			Console.Error.WriteLine(message);
		}
	}

	public class GameObject {
		internal static readonly Dictionary<string, GameObject> named = new Dictionary<string, GameObject>();
		internal readonly List<MonoBehaviour> components = new List<MonoBehaviour>();
		public readonly string name;

		public GameObject(string name) {
			this.name = name;
			named[name] = this;
		}

		public T AddComponent<T>() where T : MonoBehaviour, new() {
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			return component;
		}
	}

	public class MonoBehaviour {
		public GameObject gameObject { get; internal set; }
		public string name {
			get { return gameObject.name; }
		}
	}

	public class AndroidJavaObject : IDisposable {
		protected readonly Type type;
		readonly object instance;

		internal AndroidJavaObject(Type type, object instance) {
			this.type = type;
			this.instance = instance;
		}

		public void Call(string methodName, params object[] args) {
			type.GetMethod(methodName).Invoke(instance, args);
		}

		public T Call<T>(string methodName, params object[] args) {
			return Wrap<T>(type.GetMethod(methodName).Invoke(instance, args));
		}

		protected static T Wrap<T>(object result) {
			if (typeof(T) == typeof(AndroidJavaObject) && result != null) {
				return (T)(object)new AndroidJavaObject(result.GetType(), result);
			}
			return (T)result;
		}

		/// <summary>
		/// Releases nothing in this stub; in Unity, Dispose frees the Java object reference.
		/// </summary>
		public void Dispose() {
		}
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(Type.GetType(className, true), null) {
		}

		public T CallStatic<T>(string methodName, params object[] args) {
			return Wrap<T>(type.GetMethod(methodName).Invoke(null, args));
		}
	}
}

namespace UnityEngine.SocialPlatforms {
	public interface IAchievement {
		string id { get; set; }
		double percentCompleted { get; set; }
		bool completed { get; }
		bool hidden { get; }
		DateTime lastReportedDate { get; }
		void ReportProgress(Action<bool> callback);
	}
}

namespace com.unity3d.player {
	public static class UnityPlayer {
		/// <summary>
		/// The player's message to a script: calls methodName(message) on the components of the GameObject
		/// named gameObjectName, at once.
		/// </summary>
		public static void UnitySendMessage(string gameObjectName, string methodName, string message) {
			UnityEngine.GameObject target;
			if (!UnityEngine.GameObject.named.TryGetValue(gameObjectName, out target)) {
				UnityEngine.Debug.LogError("SendMessage: object " + gameObjectName + " not found");
				return;
			}
			// Delivered at once, on the caller's thread, in this stub; in Unity the message is
			// queued for the main thread.
			foreach (var component in target.components) {
				MethodInfo method = component.GetType().GetMethod(methodName, new[] { typeof(string) });
				if (method != null) {
					method.Invoke(component, new object[] { message });
				}
			}
		}
	}
}
