using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Social
{
    /// <summary>
    /// Represents the Achievement Manager and handels portaions of the Achievements related to the game and server(Social Platforms).
    /// </summary>
    public class AchievementManager : MonoBehaviour
    {
        #region Inner Types
        public enum AchievementType
        {
            /// <summary>
            /// Desc : Achieve Flight speed in comparisson to the sound
            /// </summary>
            SpeedOfSound,
            /// <summary>
            /// Desc : Achieve the total number of transported cargoes.
            /// </summary>
            Transporter,
            /// <summary>
            /// Desc : Achieve the total flight time in an airplane.
            /// </summary>
            HawaiiToVegas,
            /// <summary>
            /// Desc : Achieve more than number of landings on the sea!
            /// </summary>
            WaterLanding,
            /// <summary>
            /// Desc : Achieve the number of Bridges that got Under!
            /// </summary>
            UnderTheBridge
        }

        #endregion
        #region Inner class Achievement

        [Serializable]
        private class Achievement
        {
            #region Fields

            [SerializeField] private string _IdGameCenter;
            [SerializeField] private string _IdGooglePlay;
            [SerializeField] private AchievementType _achievementType;
            [SerializeField] private float _steps;

            #endregion

            #region Porperties

            public AchievementType AchievementType
            {
                get
                {
                    return _achievementType;
                }
            }

            public float Steps
            {
                get
                {
                    return _steps;
                }
            }

            public string AchievementId
            {
                get
                {
                    return _IdGooglePlay;
                }
            }

            #endregion
        }

        #endregion
        #region Private fields

        [SerializeField]
        private List<Achievement> _achievements;

        private int _flightTimeMinutes;

        #endregion
        #region Methods

        /// <summary>
        /// Explicitly refreshes the upper layer manager. Used for Achievements.
        /// </summary>
        public void Refresh()
        {
            OnFlightTimeChanged(App.User.TotalFlightTime, 0);
        }

        public void Start()
        {
            App.User.EventFlightTimeChanged += OnFlightTimeChanged;
        }

        private void OnDestroy()
        {
            if (Framework.Singleton<App>.IsValid)
            {
                App.User.EventFlightTimeChanged -= OnFlightTimeChanged;
            }
        }

        private void OnFlightTimeChanged(float total, float added)
        {
            int minutes = Mathf.FloorToInt(total / 60);

            if (minutes != _flightTimeMinutes)
            {
                _flightTimeMinutes = minutes;

                if (minutes >= 300)
                {
                    RegisterAchievement(AchievementType.HawaiiToVegas, 100f);
                }
                else
                {
                    UpdateAchievement(AchievementType.HawaiiToVegas, minutes);
                }
            }
        }

        public void UpdateTransport(int transported)
        {
            var totalTransported = PlayerPrefs.GetInt("TotalTransported", 0) + transported;
            PlayerPrefs.SetInt("TotalTransported", totalTransported);
            PlayerPrefs.Save();

            UpdateAchievement(AchievementType.Transporter, totalTransported);
        }

        #endregion

        #region Achievement Methods

        public void UpdateAchievement(AchievementType achievementType, float step)
        {
            var index = _achievements.FindIndex(a => a.AchievementType == achievementType);
            RegisterAchievement(achievementType, (step * 100) / _achievements[index].Steps);
        }

        public void RegisterAchievement(AchievementType achievementType, float percent = 100f)
        {
            var index = _achievements.FindIndex(a => a.AchievementType == achievementType);

            if (index != -1 && UnityEngine.Social.localUser.authenticated)
            {
                UnityEngine.Social.ReportProgress(_achievements[index].AchievementId, percent, r => { });
            }
        }

        #endregion
    }
}
