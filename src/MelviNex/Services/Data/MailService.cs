/*
 * Wraps the remote messaging service for fetching and sending mail, and reports progress through
 * start and complete events, where a null error string means success. Each operation raises its
 * start event first. It then completes at once if the profile is not registered or a call of the
 * same kind is already running, or else completes from the remote success or error callback. The
 * fetching and sending flags block overlapping calls and are cleared on every callback path.
 */
using System.Linq;
using Core;
using MelviNex.DataEntities;
using MelviNex.GameState.Entities;

namespace MelviNex.Services.Data
{
    public class MailService
    {
        /// <summary>
        /// Starting each event with an empty delegate lets the class raise it with no null check
        /// when nobody has subscribed.
        /// </summary>
        public event SendMailStartHandler OnSendMailStart = delegate { };
        public event SendMailCompleteHandler OnSendMailComplete = delegate { };
        public event FetchMailStartHandler OnFetchMailStart = delegate { };
        public event FetchMailCompleteHandler OnFetchMailComplete = delegate { };

        private bool fetching;
        public void FetchMail()
        {
            OnFetchMailStart();

            if (!Service.Data.GameState.isRegistered)
            {
                OnFetchMailComplete("Not registered");
                return;
            }

            if (fetching)
            {
                OnFetchMailComplete("fetching in progress");
                return;
            }

            fetching = true;

            Env.Logger.LogInfo("Fetching mail");
            Service.Remote.MessagingService.FetchMail(
                Service.Data.GameState.ProfileId,
                Service.Data.GameState.PrivateToken,
                GameProperties.Instance.server.dataSetVersion,
                response =>
                    {
                        var profile = Service.Data.GameState.Profile;
                        if (response.Ok)
                        {
                            Env.Logger.LogInfo("Received mail from " + response.Result.mail.Count + " people");
                            // The profile is committed only when ProcessMail reports a change, but
                            // pending mail is cleared on every successful fetch.
                            if (profile.ProcessMail(response.Result.mail))
                                Service.Data.GameState.Commit(CommitPolicyType.RecievedMail);
                            Service.Data.GameState.ClearPendingMail();
                            // fetching is reset before OnFetchMailComplete runs, so a handler can
                            // start a new fetch straight away.
                            fetching = false;
                            Env.Logger.Log("Finished fetching mail");
                            OnFetchMailComplete(null);
                        }
                        else
                        {
                            fetching = false;
                            Env.Logger.LogWarning("Error fecthing mail: " + response.ErrorCode);
                            OnFetchMailComplete(response.ErrorCode);
                        }
                    },
                error =>
                    {
                        fetching = false;
                        Env.Logger.LogWarning("Error fecthing mail: " + error);
                        OnFetchMailComplete(error.ToString());
                    });
        }
 
        /// <summary>
        /// Exposes the in-progress flag so callers can check it before calling SendMail.
        /// </summary>
        public bool isSending { get { return sending; } }

        private bool sending;
        public void SendMail(FriendData to, ItemData attachment)
        {
            OnSendMailStart();

            if (!Service.Data.GameState.isRegistered)
            {
                OnSendMailComplete("Not registered", to, attachment);
                return;
            }

            if (sending)
            {
                OnSendMailComplete("send in progress", to, attachment);
                return;
            }

            sending = true;

            Service.Remote.MessagingService.SendMail(
                Service.Data.GameState.ProfileId,
                Service.Data.GameState.PrivateToken,
                to.profileId,
                to.publicToken,
                GameProperties.Instance.server.dataSetVersion,
                attachment,
                response =>
                    {
                        if (response.Ok)
                        {
                            // Unlike fetching, sending is cleared only after OnSendMailComplete
                            // returns. Handlers therefore still see isSending as true, and a
                            // SendMail call made from inside a handler is rejected with "send in
                            // progress".
                            OnSendMailComplete(null, to, attachment);
                            sending = false;
                        }
                        else
                        {
                            OnSendMailComplete(response.ErrorCode, to, attachment);
                            sending = false;
                        }
                    },
                error =>
                {
                    OnSendMailComplete(error.ToString(), to, attachment);
                    sending = false;
                }
            );
        }

        public delegate void SendMailStartHandler();
        public delegate void SendMailCompleteHandler(string error, FriendData to, ItemData attachment);
        public delegate void FetchMailStartHandler();
        public delegate void FetchMailCompleteHandler(string error);
    }
}
