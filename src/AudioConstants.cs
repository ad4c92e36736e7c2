/*
 * A ScriptableObject asset of audio tuning data, exposed through getter-only properties and set in
 * the Inspector; the class itself has no logic. It carries decibel ranges for mapping volume
 * sliders onto mixer groups, and separate mixer snapshots for the default, paused and
 * loading-screen states, each with its own transition time. It also holds volume multipliers for
 * unseen and idle-companion entities, a footstep debug flag, and player teleport sounds.
 * AudioManager reads the volume ranges, snapshots and transition times from it.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace ELLEDEX.Audio
{
    [CreateAssetMenu(fileName = "AudioConstants", menuName = "GameConstants/Audio/General")]
    public class AudioConstants : ScriptableObject
    {
        /// <summary>
        /// AudioManager maps a normalized volume from 0 to 1 onto x..y of this range when the
        /// master range is requested.
        /// </summary>
        public Vector2 v2MasterMixerGroupVolumeRange // Unit: dB
        {
            get { return m_v2MasterMixerGroupVolumeRange; }
        }

        /// <summary>
        /// Used for every non-master conversion, mapping a normalized 0 to 1 onto -80..0 dB by
        /// default.
        /// </summary>
        public Vector2 v2DefaultMixerGroupVolumeRange // Unit: dB
        {
            get { return m_v2DefaultMixerGroupVolumeRange; }
        }

        public AudioMixerSnapshot DefaultSnapshot { get { return m_defaultSnapshot; } }
        /// <summary>
        /// Used by AudioManager's Add/RemoveActiveAudioSnapshot overloads that take no explicit
        /// time.
        /// </summary>
        public float fSnapshotTransitionTime // Unit: seconds
        {
            get { return m_fSnapshotTransitionTime; }
        }

        public AudioMixerSnapshot GamePausedSnapshot { get { return m_gamePausedSnapshot; } }
        public float fGamePausedSnapshotTransitionTime // Unit: seconds
        {
            get { return m_fGamePausedSnapshotTransitionTime; }
        }

        public AudioMixerSnapshot LoadingScreenSnapshot { get { return m_loadingScreenSnapshot; } }
        public float fInvisibleVolumeMultiplier
        {
            get { return m_fInvisibleVolumeMultiplier; }
        }

        public float fIdleCompanionVolumeMultiplier
        {
            get { return m_fIdleCompanionVolumeMultiplier; }
        }

        public bool bDebugAlwaysApplyFootStepSettings
        {
            get { return m_bDebugAlwaysApplyFootStepSettings; }
        }

        public AudioClipData PlayerTeleportLeaveSfx{ get { return m_playerTeleportLeaveSfx; } }
        public AudioClipData PlayerTeleportArriveSfx { get { return m_playerTeleportArriveSfx; } }

        public float fLoadingScreenSnapshotTransitionTime // Unit: seconds
        {
            get { return m_fLoadingScreenSnapshotTransitionTime; }
        }

        [SerializeField]
        private Vector2 m_v2MasterMixerGroupVolumeRange = new Vector2(-80.0F, -1.0F);
        [SerializeField]
        private Vector2 m_v2DefaultMixerGroupVolumeRange = new Vector2(-80.0F, 0.0F);

        /// <summary>
        /// Min keeps every snapshot transition time at 0.01 seconds or more in the Inspector.
        /// </summary>
        [Min(0.01F)]
        [Tooltip("The time it takes to transition from one Snapshot to another.")]
        [SerializeField]
        private float m_fSnapshotTransitionTime= 0.5F;
        [SerializeField]
        private AudioMixerSnapshot m_defaultSnapshot;

        [Min(0.01F)]
        [SerializeField]
        private float m_fGamePausedSnapshotTransitionTime = 0.1F;
        [SerializeField]
        private AudioMixerSnapshot m_gamePausedSnapshot;

        [Min(0.01F)]
        [SerializeField]
        private float m_fLoadingScreenSnapshotTransitionTime = 0.5F;
        [SerializeField]
        private AudioMixerSnapshot m_loadingScreenSnapshot;

        /// <summary>
        /// Min stops negative multipliers; values above 1 are allowed and would boost rather than
        /// reduce volume.
        /// </summary>
        [Min(0.0F)]
        [Tooltip("Multiplier used for Movement & Idle State Sfx while the Entity is not visible (not in LoS).")]
        [SerializeField]
        private float m_fInvisibleVolumeMultiplier = 0.5F;

        [Min(0.0F)]
        [Tooltip("Multiplier used for Idle State Sfx while the Entity is a companion.")]
        [SerializeField]
        private float m_fIdleCompanionVolumeMultiplier = 0.7F;

        /// <summary>
        /// Off by default, so footstep settings are applied only on floor type changes unless this
        /// is switched on.
        /// </summary>
        [SerializeField]
        [Tooltip("If true, footsteps settings are applied with each step, instead of when changing the floor type.")]
        private bool m_bDebugAlwaysApplyFootStepSettings = false;

        /// <summary>
        /// Both teleport sounds are AudioClipData, so they play through the caller's AudioSource
        /// with their own mixer group, volume, blend and pitch.
        /// </summary>
        [Header("Player Sfx")]
        [SerializeField]
        private AudioClipData m_playerTeleportLeaveSfx;
        [SerializeField]
        private AudioClipData m_playerTeleportArriveSfx;

        [Header("Dungeon")]
        [SerializeField]
        [Tooltip("This field is only used to fix that the sting is unloaded when entering the dungeon.")]
        private AudioClip m_enterDungeonSting;
    }
}
