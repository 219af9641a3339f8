// Stand-in for Unity's Animator: keeps its parameters and the state last played; no clip runs, so animation events never
// fire (tests call those methods as the animation would).
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        /// <summary>The clips the controller uses; a test sets them when it builds the controller asset.</summary>
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public struct AnimatorStateInfo
    {
        internal int hash;
        internal float time;
        public int fullPathHash => hash;
        public int shortNameHash => hash;
        public float normalizedTime => time;
        public float length => 1f;
        public bool loop => false;
        public bool IsName(string name) => Animator.StringToHash(name) == hash;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        readonly Dictionary<int, int> layerState = new Dictionary<int, int>();
        public float speed = 1f;
        public RuntimeAnimatorController runtimeAnimatorController;
        /// <summary>Stand-in only: the names of the triggers set and the states played, in order.</summary>
        public readonly List<string> History = new List<string>();

        public static int StringToHash(string name) => name == null ? 0 : name.GetHashCode();
        public void SetTrigger(string name) { parameters[StringToHash(name)] = true; History.Add(name); }
        public void SetTrigger(int id) => parameters[id] = true;
        public void ResetTrigger(string name) => parameters[StringToHash(name)] = false;
        public void ResetTrigger(int id) => parameters[id] = false;
        public void SetBool(string name, bool value) => parameters[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => parameters[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => parameters.TryGetValue(id, out var v) && v is bool b && b;
        public void SetInteger(string name, int value) => parameters[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => parameters[id] = value;
        public int GetInteger(string name) => parameters.TryGetValue(StringToHash(name), out var v) && v is int i ? i : 0;
        public void SetFloat(string name, float value) => parameters[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => parameters[id] = value;
        public float GetFloat(string name) => parameters.TryGetValue(StringToHash(name), out var v) && v is float f ? f : 0f;
        /// <summary>Stand-in only: whether a trigger is set and not yet consumed.</summary>
        public bool GetTrigger(string name) => parameters.TryGetValue(StringToHash(name), out var v) && v is bool b && b;
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { layerState[System.Math.Max(layer, 0)] = StringToHash(stateName); History.Add(stateName); }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f) => layerState[System.Math.Max(layer, 0)] = stateNameHash;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
            => new AnimatorStateInfo { hash = layerState.TryGetValue(layerIndex, out var h) ? h : 0, time = 0f };
        public void Update(float deltaTime) { }
    }
}
