/*
 * A store screen with coin and package tabs. While enabled, it registers its Back with the top bar
 * unless told not to, and routes every card purchase to Back, plus BoughtPack for package cards.
 * OnDisable undoes the same subscriptions. Back steps ScreenController back and then raises
 * EventBackPressed.
 */
using UnityEngine;
using System;

public class StoreBoxScreen : UIScreen
{
    #region Inspector Variables
    [SerializeField]
    private GameObject _coinsGroup;
    [SerializeField]
    private GameObject _packagesGroup;

    [SerializeField]
    private UISprite _coinsSprite;
    [SerializeField]
    private UISprite _packageSprite;
    [SerializeField]
    private Texture _selectedSpriteName;
    [SerializeField]
    private Texture _notSelectedSpriteName;

    [SerializeField]
    private UILabel _coinsLabel;
    [SerializeField]
    private UILabel _packsLabel;

    [SerializeField]
    private Color _selectedColor;

    [SerializeField]
    private CoinPackCard[] coinItems;
    [SerializeField]
    private PackageCard[] packItems;
    #endregion
    #region Variables

    private ScreenController _screenController;
    private TopBarController _topBarController;
    /// <summary>
    /// Read by both OnEnable and OnDisable, so the top-bar back handler is unregistered only if it
    /// was registered. It should not change while the screen is enabled.
    /// </summary>
    private bool _shouldNotRegisterBack;

    public Action EventBackPressed;
    public Action EventBoughtPlanePack;
    #endregion
    #region Unity Methods
    private void OnEnable()
    {
        if (!_shouldNotRegisterBack)
        {
            _topBarController.RegisterBack(Back);
        }

        foreach (CoinPackCard item in coinItems)
        {
            // A purchase closes the store through the same path as the back button.
            item.EventBoughtItem += Back;

        }
        foreach (PackageCard item in packItems)
        {
            item.EventBoughtItem += Back;
            item.EventBoughtItem += BoughtPack;

        }
    }

    private void OnDisable()
    {
        if (!_shouldNotRegisterBack)
        {
            _topBarController.UnregisterBack(Back);
        }
        foreach (CoinPackCard item in coinItems)
        {
            item.EventBoughtItem -= Back;

        }
        foreach (PackageCard item in packItems)
        {
            item.EventBoughtItem -= Back;
            item.EventBoughtItem -= BoughtPack;

        }
    }

    /// <summary>
    /// Runs before OnEnable, which needs _topBarController.
    /// </summary>
    private void Awake()
    {
        _screenController = FindObjectOfType(typeof(ScreenController)) as ScreenController;
        _topBarController = FindObjectOfType(typeof(TopBarController)) as TopBarController;
    }
    #endregion

    #region Public Methods

    public void Back()
    {
        _screenController.Back();

        if (EventBackPressed != null)
        {
            EventBackPressed();
        }
    }

    public void Show(bool shouldNotRegisterBack)
    {
        // Stored before base.Show so that enabling code reads the new value.
        _shouldNotRegisterBack = shouldNotRegisterBack;
        base.Show();
    }

    public void ShowCoins()
    {
        _coinsGroup.SetActive(true);
        _packagesGroup.SetActive(false);

        // The textures supply only their asset names, which are used as sprite names.
        _coinsSprite.spriteName = _selectedSpriteName.name;
        _packageSprite.spriteName = _notSelectedSpriteName.name;

        _coinsLabel.color = _selectedColor;
        _packsLabel.color = Color.white;
    }

    public void ShowPackages()
    {
        _coinsGroup.SetActive(false);
        _packagesGroup.SetActive(true);

        _coinsSprite.spriteName = _notSelectedSpriteName.name;
        _packageSprite.spriteName = _selectedSpriteName.name;

        _packsLabel.color = _selectedColor;
        _coinsLabel.color = Color.white;
    }

    #endregion

    #region Private Methods
    private void BoughtPack()
    {
        if (EventBoughtPlanePack != null)
            EventBoughtPlanePack();
    }
    #endregion
}
