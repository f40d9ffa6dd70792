/*
 * Exposes the roulette count, read from the "RouletteManager" remote config section on each
 * access, with a default of 4 when that lookup returns null.
 */
using UnityEngine;

public class RouletteManager : MonoBehaviour
{
    protected class Config
    {
        public static readonly Config Default = new Config();
        public int RouletteCount = 4;
    }

    #region Private methods

    protected Config GetConfig()
    {
        return App.RemoteConfig.Get<Config>("RouletteManager") ?? Config.Default;
    }

    #endregion
    #region Unity

    private void Start()
    {

    }

    #endregion
    #region Public properties

    public int RouletteCount
    {
        get
        {
            return GetConfig().RouletteCount;
        }
    }

    #endregion
}
