// Part of the Unity engine stand-in: UnityEngine.AnimationCurve, a curve through keyframes.
// Evaluate interpolates between neighbouring keys (cubic Hermite with their out/in tangents) and
// holds the first/last value outside the keys' time range; an empty curve gives 0.
using System;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve
    {
        // Always sorted by time.
        private Keyframe[] _keys;

        public AnimationCurve()
        {
            _keys = new Keyframe[0];
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        // A copy of the keys, in time order; setting replaces them all.
        public Keyframe[] keys
        {
            get { return (Keyframe[])_keys.Clone(); }
            set
            {
                _keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                Array.Sort(_keys, (a, b) => a.time.CompareTo(b.time));
            }
        }

        // Adds a key with flat tangents; returns its index, or -1 if a key already sits at that time.
        public int AddKey(float time, float value)
        {
            return AddKey(new Keyframe(time, value));
        }

        // Returns the new key's index, or -1 if a key already sits at that time.
        public int AddKey(Keyframe key)
        {
            int index = 0;
            while (index < _keys.Length && _keys[index].time < key.time)
                index++;
            if (index < _keys.Length && _keys[index].time == key.time)
                return -1;
            Keyframe[] grown = new Keyframe[_keys.Length + 1];
            Array.Copy(_keys, 0, grown, 0, index);
            grown[index] = key;
            Array.Copy(_keys, index, grown, index + 1, _keys.Length - index);
            _keys = grown;
            return index;
        }

        public float Evaluate(float time)
        {
            Keyframe[] k = _keys;
            int n = k.Length;
            if (n == 0)
                return 0f;
            if (time <= k[0].time)
                return k[0].value;
            if (time >= k[n - 1].time)
                return k[n - 1].value;

            // Find the segment k[lo] .. k[lo + 1] holding time.
            int lo = 0, hi = n - 1;
            while (hi - lo > 1)
            {
                int mid = (lo + hi) >> 1;
                if (k[mid].time <= time)
                    lo = mid;
                else
                    hi = mid;
            }

            Keyframe a = k[lo];
            Keyframe b = k[lo + 1];
            float dt = b.time - a.time;
            float m0 = a.outTangent;
            float m1 = b.inTangent;
            if (float.IsInfinity(m0) || float.IsInfinity(m1))
                return a.value; // a stepped key holds its value until the next key

            float t = (time - a.time) / dt;
            float t2 = t * t;
            float t3 = t2 * t;
            float h00 = 2f * t3 - 3f * t2 + 1f;
            float h10 = t3 - 2f * t2 + t;
            float h01 = -2f * t3 + 3f * t2;
            float h11 = t3 - t2;
            return h00 * a.value + h10 * dt * m0 + h01 * b.value + h11 * dt * m1;
        }

    }
}
