using UnityEngine;
using Core;
using Core.Services;

namespace Core.Services
{
    /// <summary>
    /// Results of a web service call; callbackException means the result handler itself threw.
    /// </summary>
    public enum WebServiceResponse
    {
        ok,
        connectionFailed,
        badResponse,
        callbackException
    }
}
