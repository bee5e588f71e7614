// Stand-in for the Unity engine: an animator that holds its bool parameters. An animation event the
// host gives it calls a method of the object's scripts a set time after a bool turns true.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Animator : Behaviour
    {
        private Dictionary<int, bool> _bools = new();
        private List<(int hash, float delay, string method)> _events = new();

        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name)
                {
                    hash = (hash ^ c) * 16777619;
                }
                return hash;
            }
        }

        public bool GetBool(int id) => _bools.TryGetValue(id, out bool value) && value;

        public void SetBool(int id, bool value)
        {
            bool turnedOn = value && !GetBool(id);
            _bools[id] = value;
            if (!turnedOn)
            {
                return;
            }
            foreach (var animationEvent in _events.Where(e => e.hash == id))
            {
                Engine.Schedule(animationEvent.delay, () =>
                {
                    foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>().ToArray())
                    {
                        Engine.Send(behaviour, animationEvent.method);
                    }
                });
            }
        }

        internal void AddEvent(string boolName, float delay, string method)
        {
            _events.Add((StringToHash(boolName), delay, method));
        }
    }
}
