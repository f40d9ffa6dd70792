using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Prime31;
using UnityEngine;

// Client of the leaderboard server that keeps the players' scores by Facebook id.
public class GameRanking
{
	public class RankUser
	{
		public string FacebookId { get; set; }
		public int Score { get; set; }
	}

	readonly MonoBehaviour _owner;
	readonly string _baseUrl;
	int _generation;

	public GameRanking(MonoBehaviour owner, string baseUrl)
	{
		_owner = owner;
		_baseUrl = baseUrl;
	}

	public void SendFacebookUserScore(string facebookId, int score, Action<bool> done)
	{
		WWWForm form = new WWWForm();
		form.AddField("facebook_id", facebookId);
		form.AddField("score", score.ToString());
		Request(new WWW(_baseUrl + "/scores", form.data, null), www => done(www.error == null));
	}

	public void QueryFacebookUser(string facebookId, Action<RankUser, bool> done)
	{
		// The answer is null both on failure and when the server returned no entry for this id;
		// succeeded tells the two apart.
		QueryFacebookUserList(new string[] { facebookId }, (users, succeeded) => done(succeeded ? users.FirstOrDefault(user => user.FacebookId == facebookId) : null, succeeded));
	}

	public void QueryFacebookUserList(IEnumerable<string> facebookIds, Action<IEnumerable<RankUser>, bool> done)
	{
		string[] ids = facebookIds.ToArray();
		// No ids means no request: the callback runs at once with an empty, successful result.
		if (ids.Length == 0)
		{
			done(new RankUser[0], true);
			return;
		}

		Request(new WWW(_baseUrl + "/scores?ids=" + Uri.EscapeDataString(string.Join(",", ids))), www =>
		{
			// Malformed JSON decodes to null and is reported as a failure.
			List<RankUser> users = www.error == null ? Decode<List<RankUser>>(www.text) : null;
			done(users, users != null);
		});
	}

	// Drops the answers still pending, as after a logout.
	public void Reset()
	{
		_generation++;
	}

	void Request(WWW www, Action<WWW> answer)
	{
		_owner.StartCoroutine(Wait(www, answer, _generation));
	}

	IEnumerator Wait(WWW www, Action<WWW> answer, int generation)
	{
		yield return www;

		if (generation == _generation)
		{
			answer(www);
		}
	}

	static T Decode<T>(string json)
	{
		try
		{
			return SimpleJson.decode<T>(json);
		}
		catch (Exception)
		{
			return default(T);
		}
	}
}
