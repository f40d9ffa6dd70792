/*
 * Home menu controller. It spawns the selected airplane into the hangar, wires menu screens and
 * top-bar events, and handles back and quit. Airplane creation waits for the bundle manifest. If
 * the plane's bundle is not ready, it is requested, and SpawnAirplane runs when a bundle request
 * finishes, then unsubscribes itself. Start also shows the Android hangar, enables tips only for
 * players with no completed level in the first region, and hides two Android buttons. OnEnable and
 * OnDisable pair the remote-config subscription with showing and hiding the banner.
 */
using UnityEngine;

public class HomeUIController : MonoBehaviour
{
[SerializeField] private HangarCamera _hangarCamera;
[SerializeField] private Transform _spawnPoint;
[SerializeField] private AirplaneData _startPlane;
[SerializeField] private AirplaneDownloadStatus _downloadStatus;

private TopBarController _topbar;
private ScreenController _screenController;

/// <summary>
/// The name argument is ignored. Readiness is re-checked on every finished request, so unrelated
/// bundle downloads spawn nothing.
/// </summary>
private void SpawnAirplane(string airplaneName)
{
if (App.User.SelectedAirplane != null && App.User.SelectedAirplane.AirplaneHangar != null)
{
	if (App.User.SelectedAirplane.IsReady || App.User.SelectedAirplane == _startPlane)
	{
		GameObject plane = Instantiate(App.User.SelectedAirplane.AirplaneHangar, _spawnPoint.position, _spawnPoint.rotation) as GameObject;
		HangarAirplane hangarPlane = plane.GetComponent<HangarAirplane>();
		// The camera zoom limits come from the spawned plane's own component.
		_hangarCamera.DistanceMax = hangarPlane.CameraDistanceMax;
		_hangarCamera.DistanceMin = hangarPlane.CameraDistanceMin;
		// Unsubscribes after spawning, so a later finished request cannot spawn a second plane.
		App.Bundles.EventFinishedRequest -= SpawnAirplane;
	}
}
}

private void OnBundlesManifestLoad()
{
CreatePlane();
App.Bundles.EventManifestSet -= OnBundlesManifestLoad;
}

/// <summary>
/// The handler is subscribed before the request is made, so a request that finishes quickly is
/// still caught.
/// </summary>
private void CreatePlane()
{
App.Bundles.EventFinishedRequest += SpawnAirplane;
// The start plane is spawned even when not reported ready.
if (App.User.SelectedAirplane.IsReady || App.User.SelectedAirplane == _startPlane)
{
_downloadStatus.SelectedAirplane = null;
SpawnAirplane(string.Empty);
}
else
{
App.User.SelectedAirplane.Request();
// Passing the plane being downloaded to the download status display. Null clears it.
_downloadStatus.SelectedAirplane = App.User.SelectedAirplane;
}
}

void Start()
{
// Creation is deferred until the manifest exists.
if (!App.Bundles.ManifestLoaded)
{
App.Bundles.EventManifestSet += OnBundlesManifestLoad;
}
else
{
CreatePlane();
}

_topbar = FindObjectOfType<TopBarController>();
_topbar.EventMoreCoinsPressed += MoreCoinsPressed;
_screenController = FindObjectOfType<ScreenController>();

OptionsScreen optionsScreen = _screenController.GetScreen<OptionsScreen>();
optionsScreen.EventBackPressed += BackPressedHide;
optionsScreen.EventRestorePurchasesPressed += RestorePurchases;

NewsScreen newsScreen = _screenController.GetScreen<NewsScreen>();
newsScreen.EventBackPressed += BackPressedHide;

StoreBoxScreen storeScreen = _screenController.GetScreen<StoreBoxScreen>();
storeScreen.EventBackPressed += BackPressed;

MusicContainer.PlayMusic();

// Tips are enabled only when the first region has no completed levels.
TipSystemManager.Enabled = App.User.Regions[0].Levels.GetCompletedCount() == 0;

AutoShowPrizePopUp();

TipSystemManager.ShowTip("TapToPlayAndroid");


// Android hangar
_screenController.ShowScreen<HangarScreen>();


// Remove buttons for Android
GameObject container = GameObject.Find("ContainerAndroid");

// These children must exist under ContainerAndroid, or Find returns null and this line throws.
container.transform.Find("2BtnPackages").gameObject.SetActive(false);
container.transform.Find("2BtnAchievements").gameObject.SetActive(false);        
}

void OnDisable()
{
// Guarded because the App singleton may already be invalid when this object is disabled.
if (Framework.Singleton<App>.IsValid) App.RemoteConfig.Changed -= OnRemoteConfigChanged;
AMenu.mInstance.hideBanner();
}

void OnRemoteConfigChanged()
{
UIRoot.Broadcast("OnRemoteConfigChanged");
}

private void MoreCoinsPressed()
{
StoreBoxScreen screen = _screenController.GetScreen<StoreBoxScreen>();
// Does nothing if the store is already open.
if (!screen.IsActive())
{
_screenController.ShowScreen<StoreBoxScreen>();
screen.ShowCoins();
}
}

public void AirplaneSelect()
{
StoreBoxScreen screen = _screenController.ShowScreen<StoreBoxScreen>();
screen.ShowPackages();
}

public void Options()
{
_screenController.ShowScreen<OptionsScreen>();
}

public void News()
{
_screenController.ShowScreen<NewsScreen>();
}

public void Achievements()
{
if (!UnityEngine.Social.localUser.authenticated)
{
	// Authenticates first and opens achievements only if sign-in succeeds.
	App.SocialConnect((bool r) => { if (r) UnityEngine.Social.ShowAchievementsUI(); });
}
else
{
UnityEngine.Social.ShowAchievementsUI();
}
}

private void BackPressed()
{
_screenController.Back();
}

private void BackPressedHide()
{
_screenController.ShowScreen<HangarScreen>();
}

private void OnClick()
{
InfoPopupScreen popUp = _screenController.GetScreen<InfoPopupScreen>();

// Acts only when no back handler is registered on the top bar and no popup is open.
if (!_topbar.IsBackRegistered() && !popUp.IsActive())
{
if (App.ExitSwitch)
{
	// When ExitSwitch is set, the static exit method of this Java class is called instead of
	// showing the quit popup.
	AndroidJavaClass jc = new AndroidJavaClass("com.ads.SDKManager");
	jc.CallStatic("exit");
	return;
}

	popUp.Show();
	popUp.Setup(Localization.Get("PopupTitleQuit"), Localization.Get("PopupQuit"),
	            InfoPopupScreen.PopupButtonQuit, InfoPopupScreen.PopupButtonReturn);
	// Cancel quits the application. The other button returns to the game and removes both
	// handlers.
	popUp.EventCancelPressed += ExitGame;
	popUp.EventButtonPressed += ReturnGame;
}
}

void ReturnGame()
{
InfoPopupScreen popUp = _screenController.GetScreen<InfoPopupScreen>();
popUp.EventCancelPressed -= ExitGame;
popUp.EventButtonPressed -= ReturnGame;
}

void ExitGame()
{
Application.Quit();
}

void RestorePurchases()
{
App.Store.RestorePurchases();
}


public bool AutoShowPrizePopUp()
{
return false;
}
private void DeclinedCoinsOffer()
{
CoinsPopUp coinsPopUp = _screenController.GetScreen<CoinsPopUp>();
coinsPopUp.EventCancelled -= DeclinedCoinsOffer;


Invoke("NoCoinstTip",0.3f);
}


public void MissionSelect()
{
// Stops a pending bundle request from spawning a plane after leaving the menu.
App.Bundles.EventFinishedRequest -= SpawnAirplane;
// Once the first level is completed, mode select is opened. Before that, the player is sent
// straight into the first level with the start plane.
if (App.User.Regions[0].Levels[0].IsCompleted)
{
App.GotoModeSelect(null);
}
else
{
MusicContainer.StopMusic();
App.User.SelectedAirplane = _startPlane;
App.User.Regions.SelectedLevel = App.User.Regions[0].Levels[0];
App.PlayLevel(App.User.Regions.SelectedLevel);
}
}


void OnEnable()
{
App.RemoteConfig.Changed += OnRemoteConfigChanged;
AMenu.mInstance.showBanner(0,1);
}


}
