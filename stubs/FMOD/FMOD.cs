// Stand-in for FMOD for Unity (FMOD, FMOD.Studio, FMODUnity): no sound; events and buses keep what the game sets, for a host to read back.
using System.Collections.Generic;
using FMOD;
using FMOD.Studio;
using UnityEngine;

namespace FMOD
{
    public enum RESULT
    {
        OK = 0,
    }

    public struct ATTRIBUTES_3D
    {
        internal Vector3 position;
    }
}

namespace FMOD.Studio
{
    public enum STOP_MODE
    {
        ALLOWFADEOUT = 0,
        IMMEDIATE = 1,
    }

    internal sealed class EventRecord
    {
        internal string path;
        internal bool started, stopped, released;
        internal ATTRIBUTES_3D attributes;
        internal readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
    }

    /// <summary>A handle to an event instance. The default handle, and one that was released, is not
    /// valid: calls on it change nothing (and still return OK).</summary>
    public struct EventInstance
    {
        readonly EventRecord record;

        internal EventInstance(EventRecord record) { this.record = record; }

        EventRecord Live { get { return record != null && !record.released ? record : null; } }

        public bool isValid() { return Live != null; }

        public RESULT start()
        {
            EventRecord r = Live;
            if (r != null)
            {
                r.started = true;
                r.stopped = false;
            }
            return RESULT.OK;
        }

        public RESULT stop(STOP_MODE mode)
        {
            EventRecord r = Live;
            if (r != null)
            {
                r.stopped = true;
            }
            return RESULT.OK;
        }

        public RESULT release()
        {
            EventRecord r = Live;
            if (r != null)
                r.released = true;
            return RESULT.OK;
        }

        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
        {
            EventRecord r = Live;
            if (r != null)
                r.parameters[name] = value;
            return RESULT.OK;
        }

        /// <summary>Gives back what was set (0 for a parameter never set); finalvalue equals value.</summary>
        public RESULT getParameterByName(string name, out float value, out float finalvalue)
        {
            EventRecord r = Live;
            value = 0f;
            if (r != null)
                r.parameters.TryGetValue(name, out value);
            finalvalue = value;
            return RESULT.OK;
        }

        public RESULT set3DAttributes(ATTRIBUTES_3D attributes)
        {
            EventRecord r = Live;
            if (r != null)
                r.attributes = attributes;
            return RESULT.OK;
        }

        /// <summary>Host-side: the event path given to CreateInstance.</summary>
        public string path { get { return record?.path; } }
        /// <summary>Host-side: start() was called.</summary>
        public bool isStarted { get { return record != null && record.started; } }
        /// <summary>Host-side: stop() was called since the last start().</summary>
        public bool isStopped { get { return record != null && record.stopped; } }
        /// <summary>Host-side: release() was called.</summary>
        public bool isReleased { get { return record != null && record.released; } }
        /// <summary>Host-side: the parameters set, by name.</summary>
        public IReadOnlyDictionary<string, float> parameters
        {
            get { return record != null ? record.parameters : new Dictionary<string, float>(); }
        }
    }

    internal sealed class BusRecord
    {
        internal string path;
        internal float volume = 1f;
        internal bool paused;
    }

    /// <summary>A handle to a mixer bus; the default handle changes nothing.</summary>
    public struct Bus
    {
        readonly BusRecord record;

        internal Bus(BusRecord record) { this.record = record; }

        public RESULT setVolume(float volume)
        {
            if (record != null)
                record.volume = volume;
            return RESULT.OK;
        }

        public RESULT setPaused(bool paused)
        {
            if (record != null)
                record.paused = paused;
            return RESULT.OK;
        }

        /// <summary>Host-side: the bus path given to GetBus.</summary>
        public string path { get { return record?.path; } }
        /// <summary>Host-side: the last volume set (1 until set).</summary>
        public float volume { get { return record != null ? record.volume : 1f; } }
        /// <summary>Host-side: the last paused state set.</summary>
        public bool paused { get { return record != null && record.paused; } }
    }
}

namespace FMODUnity
{
    public class EventRefAttribute : PropertyAttribute
    {
    }

    public class RuntimeManager : MonoBehaviour
    {
        static readonly List<EventInstance> instances = new List<EventInstance>();
        static readonly Dictionary<string, Bus> buses = new Dictionary<string, Bus>();

        public static EventInstance CreateInstance(string path)
        {
            var instance = new EventInstance(new EventRecord { path = path });
            instances.Add(instance);
            return instance;
        }

        public static Bus GetBus(string path)
        {
            if (!buses.TryGetValue(path, out Bus bus))
            {
                bus = new Bus(new BusRecord { path = path });
                buses.Add(path, bus);
            }
            return bus;
        }

        /// <summary>Host-side: every event instance created so far, in creation order.</summary>
        public static IReadOnlyList<EventInstance> CreatedInstances { get { return instances; } }

        /// <summary>Host-side: every bus asked for so far, by path.</summary>
        public static IReadOnlyDictionary<string, Bus> Buses { get { return buses; } }

        internal static void Reset()
        {
            instances.Clear();
            buses.Clear();
        }
    }

    public static class RuntimeUtils
    {
        public static ATTRIBUTES_3D To3DAttributes(Vector3 pos)
        {
            return new ATTRIBUTES_3D { position = pos };
        }
    }
}
