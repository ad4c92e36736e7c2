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
            // NextDouble stays below 1, so the maximum is never returned. Unity's float Range
            // includes the maximum.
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

        public Keyframe(float _fTime, float _fValue)
        {
            time = _fTime;
            value = _fValue;
        }
    }

    public class AnimationCurve
    {
        private readonly Keyframe[] m_arKeys;

        public AnimationCurve(params Keyframe[] _arKeys)
        {
            m_arKeys = _arKeys;
        }

        public static AnimationCurve EaseInOut(float _fTimeStart, float _fValueStart, float _fTimeEnd, float _fValueEnd)
        {
            return new AnimationCurve(new Keyframe(_fTimeStart, _fValueStart), new Keyframe(_fTimeEnd, _fValueEnd));
        }

        /// <summary>
        /// Eases between the keys, whose tangents are flat, and holds the first and last value
        /// outside them.
        /// </summary>
        public float Evaluate(float _fTime)
        {
            if (m_arKeys.Length == 0)
            {
                return 0.0F;
            }
            for (int i = 0; i < m_arKeys.Length; ++i)
            {
                if (_fTime <= m_arKeys[i].time)
                {
                    if (i == 0)
                    {
                        return m_arKeys[0].value;
                    }
                    Keyframe a = m_arKeys[i - 1];
                    float t = (_fTime - a.time) / (m_arKeys[i].time - a.time);
                    return a.value + (m_arKeys[i].value - a.value) * t * t * (3.0F - 2.0F * t);
                }
            }
            return m_arKeys[m_arKeys.Length - 1].value;
        }
    }
}
