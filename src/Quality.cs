/*
 * Picks a Unity quality level for the device at startup and copies the chosen level's settings
 * into properties that other code reads. On Android the level comes from lookups of the GPU name
 * and the device model string, with later checks overriding earlier ones. iOS keeps whatever level
 * is already set, and all other platforms get level 3. Awake applies the result, and Update polls
 * the quality level every frame so a change made anywhere through QualitySettings is reapplied and
 * announced through LevelChanged. Per-level values come from the serialized _levels list, whose
 * index equals the Unity quality level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Quality : MonoBehaviour
{
    #region Constants

    /// <summary>
    /// Maps GPU names to a tier where 0 is high and 1 is medium; names not listed fall to the
    /// lowest level.
    /// </summary>
    private static readonly Dictionary<string, int> OpenGlPerformance;
    /// <summary>
    /// Maps exact device model strings to a tier: 0 high, 1 medium, 2 low.
    /// </summary>
    private static readonly Dictionary<string, int> ModelPerformance;

    #endregion

    #region Public events

    public event Action LevelChanged;

    #endregion

    #region Constructors

    /// <summary>
    /// Add throws on a duplicate key, so a repeated name here makes the static constructor fail and
    /// the type unusable.
    /// </summary>
    static Quality()
    {
        // The capacity of 12 matches the number of entries added below.
        OpenGlPerformance = new Dictionary<string, int>(12);
        OpenGlPerformance.Add("Adreno (TM) 320", 0);
        OpenGlPerformance.Add("Adreno (TM) 330", 0);
        OpenGlPerformance.Add("PowerVR SGX 543", 0);
        OpenGlPerformance.Add("PowerVR SGX 540", 0);
        OpenGlPerformance.Add("ULP GeForce 2", 0);
        OpenGlPerformance.Add("Mali-T760", 0);
        OpenGlPerformance.Add("Adreno (TM) 420", 0);

        OpenGlPerformance.Add("Mali-400 MP", 1);
        OpenGlPerformance.Add("Adreno (TM) 220", 1);
        OpenGlPerformance.Add("Adreno (TM) 305", 1);
        OpenGlPerformance.Add("ULP GeForce", 1);
        OpenGlPerformance.Add("NVIDIA Tegra", 1);

        ModelPerformance = new Dictionary<string, int>(12);
        ModelPerformance.Add("HTC HTC One", 0);
        ModelPerformance.Add("asus Nexus 7", 1);
        ModelPerformance.Add("samsung SAMSUNG-SGH-I337", 1);
        ModelPerformance.Add("motorola DROID RAZR HD", 1);

        ModelPerformance.Add("motorola DROID RAZR", 2);
        ModelPerformance.Add("samsung SAMSUNG-SGH-I727", 2);
        ModelPerformance.Add("samsung GT-P3113", 2);
        ModelPerformance.Add("samsung GT-P5113", 2);
        ModelPerformance.Add("samsung GT-P7500", 2);
        ModelPerformance.Add("samsung GT-P5210", 2);
        ModelPerformance.Add("samsung SM-T210R", 2);
        ModelPerformance.Add("samsung SM-T310", 2);
    }

    #endregion

    #region Unity

    private void Awake()
    {
        // Must run before the level is read, so that _level and the applied settings reflect the
        // automatic choice.
        AutoSetLevel();

        _level = QualitySettings.GetQualityLevel();
        ApplyLevel();
    }

    /// <summary>
    /// Tiers run opposite to Unity quality indices: tier 0 sets level 2, tier 1 level 1 and tier 2
    /// level 0. Each later step can override an earlier one, so the last match decides the final
    /// level.
    /// </summary>
    private void AutoSetLevel()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                string s = null;
                bool gpuLevelSet = false;

                // GPU Analysis
                s = SystemInfo.graphicsDeviceName;
                if (s != null)
                {
                    int performance;
                    // TryGetValue needs an exact, case-sensitive match of the full GPU name.
                    if (OpenGlPerformance.TryGetValue(s, out performance))
                    {
                        switch (performance)
                        {
                            case 0: // high
                                QualitySettings.SetQualityLevel(2);
                                gpuLevelSet = true;
                                break;

                            case 1: // medium
                                QualitySettings.SetQualityLevel(1);
                                gpuLevelSet = true;
                                break;
                        }
                    }
                }

                // default / low
                if (!gpuLevelSet)
                    QualitySettings.SetQualityLevel(0);

                // Model Analysis
                s = SystemInfo.deviceModel;
                if (s != null)
                {
                    int performance;
                    // An exact model match overrides the GPU result; for example, a tier-1 GPU
                    // gives level 1, and a tier-2 model then lowers it to 0.
                    if (ModelPerformance.TryGetValue(s, out performance))
                    {
                        switch (performance)
                        {
                            case 0: // high
                                QualitySettings.SetQualityLevel(2);
                                break;

                            case 1: // medium
                                QualitySettings.SetQualityLevel(1);
                                break;

                            case 2: // low
                                QualitySettings.SetQualityLevel(0);
                                break;
                        }
                    }
                }
                // These substring checks run last and force level 2 for any model string
                // containing these fragments, whatever both lookups chose.
                if (SystemInfo.deviceModel.Contains("SM-G900"))
                    QualitySettings.SetQualityLevel(2);
                if (SystemInfo.deviceModel.Contains("samsung GT-I95"))
                    QualitySettings.SetQualityLevel(2);
                if (SystemInfo.deviceModel.Contains("samsung GT-I93"))
                    QualitySettings.SetQualityLevel(2);

                if (SystemInfo.deviceModel.Contains("Nexus 5X") || 
                    SystemInfo.deviceModel.Contains("Bullhead") ||
                    SystemInfo.deviceModel.Contains("H790") ||
                    SystemInfo.deviceModel.Contains("H791"))
                    QualitySettings.SetQualityLevel(2);
                if (SystemInfo.deviceModel.Contains("Nexus 6P") ||
                    SystemInfo.deviceModel.Contains("Angler") ||
                    SystemInfo.deviceModel.Contains("H1511") ||
                    SystemInfo.deviceModel.Contains("H1512"))
                    QualitySettings.SetQualityLevel(2);

                break;

            // Left unchanged, so the level set in the project's quality settings is used.
            case RuntimePlatform.IPhonePlayer:
                break;

            default:
                // Other platforms, including the editor and desktop, use level 3, so _levels needs
                // at least four entries there.
                QualitySettings.SetQualityLevel(3);
                break;
        }

    }

    /// <summary>
    /// Polling catches level changes from any caller of QualitySettings.SetQualityLevel; the event
    /// fires only after the new settings have been applied.
    /// </summary>
    private void Update()
    {
        int level = QualitySettings.GetQualityLevel();
        if (_level != level)
        {
            _level = level;
            ApplyLevel();

            if (LevelChanged != null)
                LevelChanged();
        }
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Copies every value of the current Level into the properties; only LevelFog, TargetFrameRate
    /// and ShaderLod push into Unity settings, and the rest are stored for other components to
    /// read.
    /// </summary>
    private void ApplyLevel()
    {
        AudioDsp = CurrentLevel.AudioDsp;
        AudioAmbient = CurrentLevel.AudioAmbient;
        LevelFog = CurrentLevel.LevelFog;
        ProjectedShadow = CurrentLevel.ProjectedShadow;
        TargetFrameRate = CurrentLevel.TargetFrameRate;
        ShaderLod = CurrentLevel.ShaderLod;
        TerrainPixelError = CurrentLevel.TerrainPixelError;
        TerrainBaseMapDist = CurrentLevel.TerrainBaseMapDist;
        TerrainDetailLayerDistances = CurrentLevel.TerrainDetailLayerDistances;
        TerrainDetail = CurrentLevel.TerrainDetail;

        // Logs the display name Unity gives this quality level.
        Debug.Log("Quality applied: " + QualitySettings.names[_level]);
    }

    #endregion

    #region Private properties

    /// <summary>
    /// Indexes _levels by the Unity quality level, so the list needs an entry for every level the
    /// device can reach or this throws.
    /// </summary>
    private Level CurrentLevel
    {
        get
        {
            return _levels[_level];
        }
    }

    /// <summary>
    /// One entry per Unity quality level, in the same order, filled in the inspector.
    /// </summary>
    [SerializeField]
    private List<Level> _levels;

    private int _level;

    private bool _audioDsp;
    private bool _audioAmbient;

    private bool _levelFog;
    private bool _projectedShadow;
    private int _targetFrameRate;
    private int _shaderLod;
    
    private int _terrainPixelError;
    private int _terrainBaseMapDist;
    private bool _terrainDetail;
    private float[] _terrainDetailLayerDistances;

    #endregion

    #region Public properties

    public bool AudioDsp
    {
        get
        {
            return _audioDsp;
        }
        set
        {
            _audioDsp = value;
        }
    }

    public bool AudioAmbient
    {
        get
        {
            return _audioAmbient;
        }
        set
        {
            _audioAmbient = value;
        }
    }

    public bool LevelFog
    {
        get
        {
            return _levelFog;
        }
        set
        {
            _levelFog = value;
            // Turns scene fog on or off immediately.
            RenderSettings.fog = _levelFog;
        }
    }

    public bool ProjectedShadow
    {
        get
        {
            return _projectedShadow;
        }
        set
        {
            _projectedShadow = value;
        }
    }

    public int TargetFrameRate
    {
        get
        {
            return _targetFrameRate;
        }
        set
        {
            _targetFrameRate = value;
            // Applied to Application.targetFrameRate at once.
            Application.targetFrameRate = _targetFrameRate;
        }
    }

    public int ShaderLod
    {
        get
        {
            return _shaderLod;
        }
        set
        {
            _shaderLod = value;
            // Sets the global maximum shader LOD, so subshaders above this value are skipped for
            // every material.
            Shader.globalMaximumLOD = _shaderLod;
        }
    }

    public int TerrainPixelError
    {
        get
        {
            return _terrainPixelError;
        }
        set
        {
            _terrainPixelError = value;
        }
    }

    public int TerrainBaseMapDist
    {
        get
        {
            return _terrainBaseMapDist;
        }
        set
        {
            _terrainBaseMapDist = value;
        }
    }

    /// <summary>
    /// The array is the same instance held by the Level entry it came from, not a copy.
    /// </summary>
    public float[] TerrainDetailLayerDistances
    {
        get
        {
            return _terrainDetailLayerDistances;
        }
        set
        {
            _terrainDetailLayerDistances = value;
        }
    }

    public bool TerrainDetail
    {
        get
        {
            return _terrainDetail;
        }
        set
        {
            _terrainDetail = value;
        }
    }
    #endregion

    /// <summary>
    /// Serializable settings for one quality level, edited in the inspector and read-only from
    /// code.
    /// </summary>
    [Serializable]
    public class Level
    {
        #region Private fields

        [SerializeField]
        private bool _audioDsp;
        [SerializeField]
        private bool _audioAmbient;

        [SerializeField]
        private bool _levelFog;
        [SerializeField]
        private bool _projectedShadow;
        [SerializeField]
        private int _targetFrameRate;
        [SerializeField]
        private int _shaderLod;

        [SerializeField]
        private int _terrainPixelError;
        [SerializeField]
        private int _terrainBaseMapDist;
        [SerializeField]
        private bool _terrainDetail;
        [SerializeField]
        private float[] _terrainDetailLayerDistances;

        #endregion

        #region Public properties

        public bool AudioDsp
        {
            get
            {
                return _audioDsp;
            }
        }

        public bool AudioAmbient
        {
            get
            {
                return _audioAmbient;
            }
        }

        public bool LevelFog
        {
            get
            {
                return _levelFog;
            }
        }

        public bool ProjectedShadow
        {
            get
            {
                return _projectedShadow;
            }
        }

        public int TargetFrameRate
        {
            get
            {
                return _targetFrameRate;
            }
        }

        public int ShaderLod
        {
            get
            {
                return _shaderLod;
            }
        }

        public int TerrainPixelError
        {
            get
            {
                return _terrainPixelError;
            }
        }

        public int TerrainBaseMapDist
        {
            get
            {
                return _terrainBaseMapDist;
            }
        }

        public bool TerrainDetail
        {
            get
            {
                return _terrainDetail;
            }
        }

        public float[] TerrainDetailLayerDistances
        {
            get
            {
                return _terrainDetailLayerDistances;
            }
        }
        #endregion
    }
}
