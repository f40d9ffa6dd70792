/*
 * Stands in for the cloud-save client when that feature is unavailable. The constructor passes the
 * message through Misc.CheckNotNull and keeps it, and both LoadState and UpdateState throw
 * NotImplementedException carrying that message instead of doing any work.
 */
using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.OurUtils;
using UnityEngine;

#pragma warning disable 618

namespace GooglePlayGames.Native
{
    internal class UnsupportedAppStateClient : AppStateClient
    {
        private readonly string mMessage;

        internal UnsupportedAppStateClient(string message)
        {
            this.mMessage = Misc.CheckNotNull<string>(message);
        }

        public void LoadState(int slot, OnStateLoadedListener listener)
        {
            throw new NotImplementedException(this.mMessage);
        }

        /// <summary>
        /// The listener is never called here; the exception is the only result.
        /// </summary>
        public void UpdateState(int slot, byte[] data, OnStateLoadedListener listener)
        {
            throw new NotImplementedException(this.mMessage);
        }
    }
}
