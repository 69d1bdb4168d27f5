// Stand-in for Unity (UnityEngine): Animator as a store of parameters and a current state (no clips are played).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        readonly string state;

        internal AnimatorStateInfo(string state, float normalizedTime)
        {
            this.state = state;
            this.normalizedTime = normalizedTime;
        }

        /// <summary>Grows by one per second of the state (states last one second).</summary>
        public float normalizedTime { get; }

        public bool IsName(string name) { return state == name; }
    }

    public class Animator : Behaviour
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        string state = "";
        float stateStart;

        void Set(string name, object value)
        {
            parameters[name] = value;
            stateStart = Time.time;
        }

        public void SetBool(string name, bool value) { Set(name, value); }
        public void SetFloat(string name, float value) { Set(name, value); }
        public void SetInteger(string name, int value) { Set(name, value); }

        /// <summary>Stored as a bool that stays set, since no state machine consumes it.</summary>
        public void SetTrigger(string name) { Set(name, true); }

        /// <summary>Host-side: a bool or trigger parameter.</summary>
        public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && v is bool b && b; }

        /// <summary>Host-side.</summary>
        public float GetFloat(string name) { return parameters.TryGetValue(name, out object v) && v is float f ? f : 0f; }

        /// <summary>Host-side.</summary>
        public int GetInteger(string name) { return parameters.TryGetValue(name, out object v) && v is int i ? i : 0; }

        public void SetLayerWeight(int layerIndex, float weight) { layerWeights[layerIndex] = weight; }

        public void Play(string stateName) { Play(stateName, -1, 0f); }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            state = stateName;
            stateStart = Time.time - normalizedTime;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(state, Time.time - stateStart);
        }

        public void Rebind()
        {
            parameters.Clear();
            state = "";
            stateStart = Time.time;
        }
    }
}
