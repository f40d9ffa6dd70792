/*
 * Wraps the Facebook SDK for a Unity scene object: it starts the SDK on Start, logs the player in,
 * loads the player's name, picture and ranking score, and builds a friend list split into users
 * who have the app and users who don't. Once logged in, Update re-queries everything every
 * RefreshTime seconds and, after a level is completed, sends a higher level-based score to the
 * ranking service. Results arrive through SDK and ranking callbacks, most of which first check
 * that a logout hasn't cleared the state, then raise UserChanged, FriendListChanged or
 * SessionStateChanged. Login and invite dialogs share one busy flag, so only one runs at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook;
using Facebook.MiniJSON;
using Framework;
using UnityEngine;
using Platform = UnityEngine.RuntimePlatform;

namespace Social
{
	/// <summary>
	/// A "facade" for the Unity SDK for Facebook.
	/// </summary>
	public class Facebook : MonoBehaviour {

		/// Config of Facebook features.
		private class Config {
			/// <summary>
			/// Used when remote config has no "Facebook" entry; with Enabled false, a Login called
			/// before SDK initialization fails at once.
			/// </summary>
			public static readonly Config Default = new Config();
			public bool Enabled = false;
			/// <summary>
			/// When true, ShowInviteFriends presets up to 25 recipients instead of opening a plain
			/// invite dialog.
			/// </summary>
			public bool InviteSelectUsers = true;
			/// <summary>
			/// When the preset-recipient invite reports zero invited, the dialog is opened again
			/// without preset recipients.
			/// </summary>
			public bool InviteSelectUsersFallback = true;
		}

		// User of Facebook.
		private class User : IUser {
			public User(string id) {
				Id = id;
			}

			public string Id { get; private set; }
			public string Name { get; set; }
			public Texture2D Picture { get; set; }
			public int? Score { get; set; }
		}

		/// User without the app installed.
		private class NonAppUser {
			public NonAppUser(string id) {
				Id = id;
			}

			public string Id { get; private set; }
			public string Name { get; set; }

			/// <summary>
			/// Bit set with one bit per RuntimePlatform value, shifted by that value in
			/// PlatformMask.
			/// </summary>
			int _runtimePlatformMask;

			int PlatformMask(Platform platform) {
				return 1 << (int)platform;
			}

			public void AddPlatform(Platform platform) {
				_runtimePlatformMask |= PlatformMask(platform);
			}

			public void RemovePlatform(Platform platform) {
				_runtimePlatformMask &= ~PlatformMask(platform);
			}

			public bool HasPlatform(Platform platform) {
				return (_runtimePlatformMask & PlatformMask(platform)) != 0;
			}

			public int PlatformCount() {
				int runtimePlatformMask = _runtimePlatformMask;
				int platformCount = 0;
				while (runtimePlatformMask != 0) {
					// Clearing the lowest set bit each pass makes the loop run once per platform;
					// a mask holding the iOS and Android bits gives 2.
					runtimePlatformMask &= runtimePlatformMask - 1;
					platformCount++;
				}
				return platformCount;
			}
		}

		/// <summary>
		/// Only caps new entries; friends already in the dictionary stay even when the cap is
		/// reached.
		/// </summary>
		const int MaxFriends = 30;
		/// <summary>
		/// Seconds of real time between full re-queries in UpdateSync.
		/// </summary>
		const float RefreshTime = 300f;

		[SerializeField]
		private Texture2D _emptyProfilePicture;

		bool _isInitialized;
		bool _isBusy;
		/// <summary>
		/// Deferred login run by OnInitComplete; a second call before init replaces the stored one.
		/// </summary>
		Action _initialized;
		User _localUser;
		Dictionary<string, IUser> _friends;
		Dictionary<string, NonAppUser> _nonAppUsers;
		/// <summary>
		/// Set by level completion and by every QueryAll; UpdateScore clears it once it acts.
		/// </summary>
		bool _scoreDirty;
		float _lastQueryTime;
		GameRanking _ranking;

		static readonly string RankingBaseUrl = "REPLACEME"; // Just a dummy value, so we don't break prod if it's never set
		static readonly string[] Permissions = new string[] {};

		public event Action SessionStateChanged;
		public event Action FriendListChanged;
		public event Action<IUser> UserChanged;

		static Config GetConfig() {
			// Falls back to the shared default instance when the remote value is null.
			return App.RemoteConfig.Get<Config>("Facebook") ?? Config.Default;
		}

		void Start() {
			_ranking = new GameRanking(this, RankingBaseUrl);
			App.User.Regions.RegionLevelCompleted += OnLevelCompleted;
			FB.Init(OnInitComplete);
		}

		void OnLevelCompleted(RegionData region, LevelData level) {
			_scoreDirty = true;
		}

		void Update() {
			if(!_isInitialized) {
				return;
			}
						
			if(FB.IsLoggedIn || _localUser != null) {
				UpdateSync();
				UpdateScore();
			}
		}

		void UpdateSync() {
			// OnLoggedIn already queries once, so this only drives the periodic refresh.
			if(Time.realtimeSinceStartup - _lastQueryTime > RefreshTime) {
				QueryAll();
			}
		}

		int GetScore() {
			// The score is the number of the top completed level in the top region, so a top level
			// numbered 12 gives 12.
			var lastLevel = App.User.Regions.Top.Levels.Top;
			if(lastLevel == null) {
				// It's possible that no level has been completed. No score == 0.
				return 0;
			}
			return lastLevel.Number;
		}

		void UpdateScore() {
			// Waits until the stored score is loaded or defaulted to 0, so the comparison below
			// uses the server's value; the dirty flag stays set meanwhile.
			if(!_scoreDirty || _localUser.Score == null) {
				return;
			}
			
			_scoreDirty = false;
			
			var score = GetScore();

			if(_localUser.Score != null && score <= _localUser.Score.Value) {
				// We already have a high score.
				return;
			}
			
			// The local score changes only when the send succeeds and the user is still logged in;
			// otherwise the old score stays and the next dirty pass sends again.
			_ranking.SendFacebookUserScore(_localUser.Id, score, (res) => {
				if(res && _localUser != null) {
					_localUser.Score = score;
				}
			});
		}

		void API(string query, HttpMethod method, FacebookDelegate callback) {
			API(query, method, callback, null);
		}

		void API(string query, HttpMethod method, FacebookDelegate callback, Dictionary<string, string> formData) {
			FB.API(query, method, callback, formData);
		}

		void OnDestroy() {
			if(Singleton<App>.IsValid) {
				App.User.Regions.RegionLevelCompleted -= OnLevelCompleted;
			}
		}

		void OnLoggedIn() {
			_localUser = new User(FB.UserId);
			// The placeholder picture marks the picture as not loaded; QueryLocalUser and
			// QueryFriends compare against this reference to decide whether to fetch.
			_localUser.Picture = _emptyProfilePicture;
			QueryAll();

			if(SessionStateChanged != null) {
				SessionStateChanged();
			}
		}

		void QueryAll() {
			_scoreDirty = true;
			// Resets the refresh timer that UpdateSync measures from.
			_lastQueryTime = Time.realtimeSinceStartup;
			QueryLocalUser();
			QueryFriends();	
		}

		void QueryLocalUser() {
			// Each piece is requested only while still unknown, so periodic refreshes skip what
			// has already been loaded.
			if(_localUser.Name == null) {
				API("me?fields=name", HttpMethod.GET, (FBResult fbResult) => { 
					
					if(fbResult.Error != null) {
						return;
					}

					var dict = Json.Deserialize(fbResult.Text) as Dictionary<string, object>;
					if(dict == null) {
						return;
					}
					
					// Logout may clear _localUser while this request is in flight.
					if (_localUser == null){
						 return ;
					}
					_localUser.Name = dict["name"].ToString();

					OnUserChanged(_localUser);
				});
			}

			if(_localUser.Picture == _emptyProfilePicture) {
				API(GetSquarePictureURL("me"), HttpMethod.GET, (FBResult fbResult) => {
					
					if(fbResult.Error != null) {
						return;
					}

					if (_localUser == null){
					     return;
					}

					_localUser.Picture = fbResult.Texture;

					OnUserChanged(_localUser);
				});
			}
			
			if(_localUser.Score == null) {
				_ranking.QueryFacebookUser(_localUser.Id, (rankUser, res) => {
					if (_localUser == null){
						return;
					}
					// A null user on a successful query means no ranking entry yet; storing 0 lets
					// UpdateScore send a first score. On failure Score stays null and is queried
					// again on the next refresh.
					if(rankUser == null) {
						if(res) {
							_localUser.Score = 0;
						}
						return;
					}
					
					_localUser.Score = rankUser.Score;						
					OnUserChanged(_localUser);
				});
			}
		}

		List<object> DeserializeDataList(string json) {
			var dict = Json.Deserialize(json) as Dictionary<string, object>;
			if(dict == null) {
				return null;
			}

			return dict["data"] as List<object>;
		}

		void QueryFriends() {
			const string fields = "name,installed,devices";
			API("me/friends?fields=" + fields, HttpMethod.GET, (FBResult fbResult) => {

				if(fbResult.Error != null) {
					return;
				}

				if (_localUser == null){
				     return;
				}

				var dataList = DeserializeDataList(fbResult.Text);
				if(dataList == null || dataList.Count == 0) {
					return;
				}

				if(_friends == null) {
					_friends = new Dictionary<string, IUser>();
				}
				if(_nonAppUsers == null) {
					_nonAppUsers = new Dictionary<string, NonAppUser>();
				}

				// Snapshot used below to decide whether FriendListChanged fires.
				var friendCount = _friends.Count;

				foreach(Dictionary<string, object> data in dataList) {
					var id = data["id"].ToString();
					var name = data["name"].ToString();
					// Only the presence of the key decides; its value is not read.
					var installed = data.ContainsKey("installed");

					if(installed) {
						IUser friend;
						if(!_friends.TryGetValue(id, out friend)) {
							// If we have too many friends, ignore subsequent ones.
							if(_friends.Count >= MaxFriends) {
								continue;
							}

							var user = new User(id);
							user.Name = name;
							user.Picture = _emptyProfilePicture;
							_friends.Add(id, user);
							friend = user;

							OnUserChanged(user);
						}
						
						// _friends only ever receives User instances created in this method.
						var asUser = (User)friend;
						if(asUser.Picture == _emptyProfilePicture) {
							// This callback writes to the captured user object and doesn't check
							// for a logout.
							API(GetSquarePictureURL(id), HttpMethod.GET, (fbPictureResult) => {
								if(fbPictureResult.Error != null) {
									return;
								}

								asUser.Picture = fbPictureResult.Texture;
								OnUserChanged(asUser);
							});
						}

						// A friend who now has the app is moved out of the non-app list.
						_nonAppUsers.Remove(id);
					} else {
						var user = new NonAppUser(id) {				
							Name = name,
						};
						if(data.ContainsKey("devices")) {
							var deviceList = data["devices"] as List<object>;
							if(deviceList != null && deviceList.Count > 0) {
								foreach(Dictionary<string, object> deviceData in deviceList) {
									// Devices with any other os string add no platform bit.
									var devicePlatform = deviceData["os"].ToString();
									switch(devicePlatform) {
									case "iOS":
										user.AddPlatform(Platform.IPhonePlayer);
										break;
									case "Android":
										user.AddPlatform(Platform.Android);
										break;
									}
								}
							}
						}
						// The indexer replaces an earlier entry, so platforms are rebuilt from
						// this response on every refresh.
						_nonAppUsers[id] = user;
						_friends.Remove(id);
					}
				}

				// Compares counts only, so one removal and one addition in the same response leave
				// the event unraised.
				if(_friends.Count != friendCount && FriendListChanged != null) {
					FriendListChanged();
				}

				// Requests scores for every known friend id; returned users are matched by
				// FacebookId and unknown ids are ignored.
				_ranking.QueryFacebookUserList(_friends.Keys, (rankUsers, res) => {
					// _friends becomes null after a logout during the request.
					if(rankUsers == null || _friends == null) {
						return;
					}

					foreach(var rankUser in rankUsers) {
						IUser friend;
	 					if(_friends.TryGetValue(rankUser.FacebookId, out friend)) {
							var user = (User)friend;
							user.Score = rankUser.Score;
							OnUserChanged(user);
						}
					}
				});
			});
		}

		void OnUserChanged(User user) {
			if(UserChanged != null) {
				UserChanged(user);
			}
		}

		static string GetSquarePictureURL(string id) {
			return GetPictureURL(id, 0, 0, "square");
		}

		static string GetPictureURL(string id, int width, int height, string type) {
			string path = string.Format("/{0}/picture", id);

			var str = width == 0 ? string.Empty : "&width="+width.ToString();
			str += height == 0 ? string.Empty : "&height="+height.ToString();
			str += type == null ? string.Empty : "&type="+type;
			if(str != string.Empty) {
				// For id "123", GetSquarePictureURL yields "/123/picture?g&type=square"; with no
				// width, height or type the bare "/123/picture" is returned.
				path += "?g" + str;
			}

			return path;
		}

		/// <summary>
		/// Gets value indicating whether the instance is initialized.
		/// </summary>
		/// <value><c>true</c> if this instance is initialized; otherwise, <c>false</c>.</value>
		public bool IsInitialized {
			get { return false; }
		}

		/// <summary>
		/// Gets value indicating whether the user is logged in.
		/// </summary>
		/// <value><c>true</c> if this instance is logged in; otherwise, <c>false</c>.</value>
		public bool IsLoggedIn {
			get { return IsInitialized && FB.IsLoggedIn && _localUser != null; }
		}

		/// <summary>
		/// Gets the local user.
		/// </summary>
		/// <returns>The local user or null, if the user is not logged in.</returns>
		public IUser LocalUser {
			get { return _localUser; }
		}

		public Texture2D EmptyProfilePicture {
			get { return _emptyProfilePicture; }
		}

		/// <summary>
		/// Gets the list of the user's friends.
		/// </summary>
		/// <returns>The list of the user's friends or null, if the user is not logged in.</returns>
		public ICollection<IUser> Friends {
			get {		
				if(_friends == null) {
					return null;
				}
				
				// Values is a live view of the dictionary, so later refreshes show up in it.
				return _friends.Values;
			}
		}

		void QueryPermissions(Action<bool, string[]> result) {
			API("me/permissions", HttpMethod.GET, (FBResult fBResult) => {
				if(fBResult.Error != null) {
					result(false, null);
					return;
				}

				var dict = Json.Deserialize(fBResult.Text) as Dictionary<string, object>;
				if(dict == null) {
					result(false, null);
					return;
				}

				var data = dict["data"] as List<object>;
				if(data == null || data.Count == 0) {
					result(false, null);
					return;
				}

				// The keys of the first data entry are taken as the permission names.
				var permissionDict = data[0] as Dictionary<string, object>;
				var fbPermissions = new string[permissionDict.Keys.Count];
				permissionDict.Keys.CopyTo(fbPermissions, 0);
				result(true, fbPermissions);
			});
		}

		string[] GetMissingPermissions(string[] fbPermissions) {
			var missingPermissions = new List<string>();
			foreach(var permission in Permissions) {
				if(Array.IndexOf(fbPermissions, permission) == -1) {
					missingPermissions.Add(permission);
				}
			}
			return missingPermissions.ToArray();
		}

		void Login(string[] permissions, bool forcePermissions, Action<bool> result) {
			if(!_isInitialized) {
				if(!GetConfig().Enabled) {
					result(false);
					return;
				}

				// The same arguments are replayed once OnInitComplete runs.
				_initialized = () => {
					Login(permissions, forcePermissions, result);
				};
				return;
			}

			if(FB.IsLoggedIn) {
				result(true);
				return;
			}
			
			// An invite dialog also holds this flag, so a login during it fails at once.
			if(_isBusy) {
				result(false);
				return;
			}

			_isBusy = true;
			
			Analytics.FacebookLoginStart();
			// Permissions are passed as one comma-separated string.
			FB.Login(string.Join(",", permissions), (FBResult fbResult) => {	
				if(fbResult.Error != null) {
					Analytics.FacebookLoginFailed(Analytics.FacebookLoginFailReason.Error);
					_isBusy = false;
					result(false);
					return;
				}

				if(!FB.IsLoggedIn) {
					Analytics.FacebookLoginFailed(Analytics.FacebookLoginFailReason.Cancelled);
					_isBusy = false;
					result(false);
					return;
				}
				
				// With forcePermissions, granted permissions are checked after login; any missing
				// one logs out again and reports failure.
				if(forcePermissions) {
					QueryPermissions((res, fbPermissions) => {
						if(!res) {
							Analytics.FacebookLoginFailed(Analytics.FacebookLoginFailReason.Error);
							_isBusy = false;
							result(false);
							return;
						}

						// Check if user of force required permissions.
						var missingPermissions = GetMissingPermissions(fbPermissions);
						if (missingPermissions.Length == 0)
						{
							Analytics.FacebookLoginSucceeded();
							OnLoggedIn();
							_isBusy = false;
							result(true);
						}
						else
						{
							Analytics.FacebookLoginFailed(Analytics.FacebookLoginFailReason.PermissionDenied);
							FB.Logout();
							_isBusy = false;
							result(false);
						}
					});
				}
				else
				{
					Analytics.FacebookLoginSucceeded();
					OnLoggedIn();
					_isBusy = false;
					result(true);
				}
			});
		}

		/// <summary>
		/// Perform a login through dialog.
		/// </summary>
		/// <param name="result">Action to receive the result.</param>
		public void Login(Action<bool> result) {
			Login(Permissions, false, result);
		}

		public void ShowInviteFriends(string message, string title, Action<int> result)  {

			if(!FB.IsLoggedIn) {
				result(0);
				return;
			}

			var config = GetConfig();

			if(config.InviteSelectUsers && _friends != null && _nonAppUsers != null) {
				var nonAppUserList = _nonAppUsers.Values.ToList();
				// Sorts by descending platform count, so counts 2, 0, 1 come out as 2, 1, 0.
				nonAppUserList.Sort((u1, u2) => {
					return u2.PlatformCount() - u1.PlatformCount();
				});
				// Non-app users come first, then app friends, and the list is cut to 25 ids.
				var to = nonAppUserList.Select(u => u.Id).Concat(_friends.Values.Select(f => f.Id)).Take(25).ToArray();
				InviteFriends(to, message, title, invited => {
					if(invited == 0 && config.InviteSelectUsersFallback) {
						InviteFriends(null, message, title, result);
					} else {
						result(invited);
					}
				});
			} else {
				InviteFriends(null, message, title, result);				
			}
		}

		void InviteFriends(string[] to, string message, string title, Action<int> result) {
			if(_isBusy) {
				result(0);
				return;
			}

			_isBusy = true;

			// Reports 0 recipients for the plain dialog.
			Analytics.FacebookInviteFriendsStart(to == null ? 0 : to.Length);

			FB.AppRequest(message, to, null, null, null, "{}", title, (FBResult fbResult) => {
				if(fbResult.Error != null) {
					_isBusy = false;
					result(0);
					Analytics.FacebookInviteFriendsCancelled();
					return;
				}
				
				// The count comes from splitting the response on '&': five non-empty parts give 2
				// invited, three or fewer give 0.
				var split = fbResult.Text.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries);
				if(split.Length > 3) {
					var invited = split.Length - 3;
					_isBusy = false;
					result(invited);
					Analytics.FacebookInvitedFriends(invited);
				} else {
					_isBusy = false;
					result(0);
					Analytics.FacebookInviteFriendsCancelled();
				}
			});
		}

		/// <summary>
		/// Perform a logout.
		/// </summary>
		public void Logout() {
			if(!FB.IsLoggedIn) {
				return;
			}

			// Clearing these makes pending callbacks that check them return without effect.
			_localUser = null;
			_friends = null;
			_nonAppUsers = null;
			// Clears ranking state so a later login starts fresh.
			_ranking.Reset();
			FB.Logout();

			if(SessionStateChanged != null) {
				SessionStateChanged();
			}
		}

		void OnInitComplete() {
			// Set before the deferred login runs, so the replayed Login gets past its
			// initialization check.
			_isInitialized = true;

			if(FB.IsLoggedIn) {
				OnLoggedIn();
			}

			if(_initialized != null) {
				_initialized();
			}
		}
	}
}
