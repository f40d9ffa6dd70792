using System;
using System.Collections.Generic;

// Client of the leaderboard server that keeps the players' scores by Facebook id.
public class GameRanking
{
	public class RankUser
	{
		public string FacebookId { get; set; }
		public int Score { get; set; }
	}

	public void SendFacebookUserScore(string facebookId, int score, Action<bool> done)
	{
		throw new NotImplementedException();
	}

	public void QueryFacebookUser(string facebookId, Action<RankUser, bool> done)
	{
		throw new NotImplementedException();
	}

	public void QueryFacebookUserList(IEnumerable<string> facebookIds, Action<IEnumerable<RankUser>, bool> done)
	{
		throw new NotImplementedException();
	}

	public void Reset()
	{
		throw new NotImplementedException();
	}
}
