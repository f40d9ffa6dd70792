/*
 * Exposes the number of one-time offers, read from the "OneTimeOfferManager" remote config section
 * on every access, with a built-in default of 4 when that lookup returns null.
 */
using UnityEngine;

public class OneTimeOfferManager : MonoBehaviour
{
    protected class Config
    {
        public static readonly Config Default = new Config();
        public int OneTimeOfferCount = 4;
    }

    #region Private methods

    protected Config GetConfig()
    {
        return App.RemoteConfig.Get<Config>("OneTimeOfferManager") ?? Config.Default;
    }

    #endregion
    #region Unity

    private void Start()
    {

    }

    #endregion
    #region Public properties

    public int OneTimeOfferCount
    {
        get
        {
            return GetConfig().OneTimeOfferCount;
        }
    }

    #endregion
}
