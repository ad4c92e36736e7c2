// Stand-in for the Unity engine: vectors, rotation, Mathf, Random and animation curves.
namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float _fX, float _fY)
        {
            x = _fX;
            y = _fY;
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float _fX, float _fY, float _fZ)
        {
            x = _fX;
            y = _fY;
            z = _fZ;
        }

        public static Vector3 zero
        {
            get { return new Vector3(); }
        }
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public static Quaternion identity
        {
            get { return new Quaternion { w = 1.0F }; }
        }
    }

    public static class Mathf
    {
        public const float Epsilon = float.Epsilon;

        public static float Pow(float _f, float _fPower)
        {
            return (float)System.Math.Pow(_f, _fPower);
        }

        public static float Lerp(float _fA, float _fB, float _fT)
        {
            return _fA + (_fB - _fA) * System.Math.Clamp(_fT, 0.0F, 1.0F);
        }
    }

    public static class Random
    {
        private static readonly System.Random s_random = new System.Random();

        public static float Range(float _fMin, float _fMax)
        {
            return _fMin + (float)s_random.NextDouble() * (_fMax - _fMin);
        }

        /// <summary>
        /// The maximum is exclusive, as in Unity.
        /// </summary>
        public static int Range(int _iMin, int _iMax)
        {
            return s_random.Next(_iMin, _iMax);
        }
    }

    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float _fTime, float _fValue)
        {
            time = _fTime;
            value = _fValue;
            inTangent = 0.0F;
            outTangent = 0.0F;
        }
    }

    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] _keys)
        {
            keys = _keys;
        }

        public static AnimationCurve EaseInOut(float _fTimeStart, float _fValueStart, float _fTimeEnd, float _fValueEnd)
        {
            return new AnimationCurve(new Keyframe(_fTimeStart, _fValueStart), new Keyframe(_fTimeEnd, _fValueEnd));
        }

        /// <summary>
        /// Hermite interpolation between the keys, clamped to the first and last key.
        /// </summary>
        public float Evaluate(float _fTime)
        {
            if (keys.Length == 0)
            {
                return 0.0F;
            }
            if (_fTime <= keys[0].time)
            {
                return keys[0].value;
            }
            for (int i = 1; i < keys.Length; ++i)
            {
                Keyframe a = keys[i - 1];
                Keyframe b = keys[i];
                if (_fTime <= b.time)
                {
                    float fSpan = b.time - a.time;
                    float t = (_fTime - a.time) / fSpan;
                    float t2 = t * t;
                    float t3 = t2 * t;
                    return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * fSpan * a.outTangent
                        + (3 * t2 - 2 * t3) * b.value + (t3 - t2) * fSpan * b.inTangent;
                }
            }
            return keys[keys.Length - 1].value;
        }
    }
}
