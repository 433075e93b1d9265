// Stand-in for Unity's UI, animation, audio and Android bridge: they hold what the game sets,
// and print what a player would see, hear or feel on the phone.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public sealed class Font : Object
    {
        public Font(string name) { this.name = name; }
    }

    public sealed class AudioClip : Object
    {
        // A placeholder clip: a name and no sound data.
        public AudioClip(string name) { this.name = name; }
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        public string lastTrigger;
        public void Rebind() { }
        public void SetTrigger(string name) => lastTrigger = name;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying { get; private set; }

        // Nothing is heard while the listener's volume is zero.
        public void Play()
        {
            isPlaying = true;
            if (AudioListener.volume > 0) Console.WriteLine("Sound: " + clip?.name + (loop ? " (loop)" : ""));
        }

        public void Stop()
        {
            if (isPlaying && AudioListener.volume > 0) Console.WriteLine("Sound stops: " + clip?.name);
            isPlaying = false;
        }
    }

    public class AndroidJavaObject
    {
        private readonly string _name;

        public AndroidJavaObject(string className, params object[] args) { _name = className; }

        // Prints each call made to Android with its arguments; an object returned stands for the call.
        public T Call<T>(string method, params object[] args)
        {
            Console.WriteLine($"Android: {_name}.{method}({string.Join(", ", args.Select(Show))})");
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(method + "()") : default;
        }

        public void Call(string method, params object[] args) => Call<object>(method, args);
        public T CallStatic<T>(string method, params object[] args) => Call<T>(method, args);

        // A static field stands for itself, by name.
        public T GetStatic<T>(string field) =>
            (T)(typeof(T) == typeof(string) ? _name + "." + field : (object)new AndroidJavaObject(_name + "." + field));

        private static string Show(object arg) => arg is string s ? "\"" + s + "\"" : arg is AndroidJavaObject o ? o._name : arg?.ToString();
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Font font;
        public Color color;
    }

    public class Image : Behaviour
    {
        public Color color;
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class InputField : Behaviour
    {
        public string text = "";
        public int characterLimit;
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => _listeners.Add(call);
        public void Invoke() => _listeners.ForEach(l => l());
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => _listeners.Add(call);
        public void Invoke(T0 arg) => _listeners.ForEach(l => l(arg));
    }
}
