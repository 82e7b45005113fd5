/*
 * Interface for registering the device for remote notifications. Events report registration start,
 * success with a token and failure with an error string. After registration, the device type,
 * token and any error can be read back.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Core
{
    public delegate void OnRemoteNotificationRegistrationStartHandler();
    public delegate void OnRemoteNotificationRegistrationSuccessHandler(string token);
    public delegate void OnRemoteNotificationRegistrationFailedHandler(string error);
    /// <summary>
    /// Receives the notification body, a type string, and data whose string keys each map to an
    /// object array.
    /// </summary>
    public delegate void OnRemoteNotificationReceivedHandler(string body, string type, IDictionary<string, object[]> data);

    public interface IRemoteNotificationsManager
    {
        event OnRemoteNotificationRegistrationStartHandler OnRemoteNotificationRegistrationStart;
        event OnRemoteNotificationRegistrationSuccessHandler OnRemoteNotificationRegistrationSuccess;
        event OnRemoteNotificationRegistrationFailedHandler OnRemoteNotificationRegistrationFailed;
        event OnRemoteNotificationReceivedHandler OnRemoteNotificationReceived;

        void register();
        DeviceType deviceDescriptor { get; }
        string deviceToken { get; }
        string registrationError { get; }
    }

}
