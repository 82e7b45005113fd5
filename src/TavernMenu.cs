using System;
using UnityEngine;

/// <summary>
/// The tavern: the friends list and the friend invite.
/// </summary>
public class TavernMenu : MonoBehaviour
{
	public static void DoFriendInvite()
	{
		throw new NotImplementedException("friend invite (issue 10)");
	}
}
