/*
 * Exposes static login, logout and post calls whose bodies do nothing, and getters that always
 * report no login, an empty user name and no name fetched.
 */
using UnityEngine;

public class FacebookController : MonoBehaviour
{
	public static bool LoggedIn
	{
		get
		{
			return false;
		}
	}

	public static string UserName
	{
		get
		{
			return string.Empty;
		}
	}

	public static bool NameGot
	{
		get
		{
			return false;
		}
	}

	public static void Initialize()
	{
	}

	public static void Login()
	{
	}

	public static void LoginPublish()
	{
	}

	public static void Logout()
	{
	}

	public static void Post(string name, string caption, string description, string photoURL, string source)
	{ 
	}
}
