/*
 * Bridges game-wide events to a Unity component whose subclass supplies login, clock, save and
 * cloud-script handling through abstract hooks. Awake registers the instance in a static field,
 * starts progress tracking, runs PreInit and subscribes the hooks to EventManager. OnDestroy
 * removes those subscriptions. Static accessors read through that instance and fall back to
 * defaults when none exists. Initialization, from the loading event or Initialize, runs the login
 * flow once.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public abstract class BaseClientPlugin : MonoBehaviour
{
	/// <summary>
	/// Assigned by the most recent Awake; every static member reads or writes through it.
	/// </summary>
	private static BaseClientPlugin s_instance = null;

	private bool m_initialized = false;
	private bool m_loggedIn = false;

	private MultiProgressTracker m_progressTracker = new MultiProgressTracker();

	private string m_uuid = string.Empty;

    protected abstract void PreInit();
    protected abstract void Destroyed();

    protected abstract void DoLoginFlow();

    protected abstract DateTime InternalUTCTime();

    protected abstract void HandleSaveRequest( Dictionary<string, SaveValue> data );
    protected abstract void HandleCurrencySaveRequest( Dictionary<string, CurrencyValue> data );
    protected abstract void HandleSaveAllRequest( Dictionary<string, SaveValue> data, Dictionary<string, CurrencyValue> currencies );

    protected abstract void HandleCloudScriptRequest( string function, object arguments );
    protected abstract void HandleCloudScriptResponse( string function, object arguments );

	public static bool BaseExists()
	{
		return s_instance != null;
	}

	protected MultiProgressTracker progressTracker
	{
		get
		{
			return m_progressTracker;
		}
	}

	public static DateTime GetUTCTime()
	{
		if ( s_instance == null )
		{
			// With no instance, callers get a DateTime of zero ticks instead of an exception.
			return new DateTime( 0 );
		}

		return s_instance.InternalUTCTime();
	}

	public static bool Initialized
	{
		get
		{
			if ( s_instance == null )
			{
				return false;
			}

			return s_instance.m_initialized;
		}
		protected set
		{
			// Setters do nothing while no instance exists, so a write made before Awake is lost.
			if ( s_instance == null )
			{
				return;
			}

			s_instance.m_initialized = value;
		}
	}

	public static bool LoggedIn
	{
		get
		{
			if ( s_instance == null )
			{
				return false;
			}

			return s_instance.m_loggedIn;
		}
		protected set
		{
			if ( s_instance == null )
			{
				return;
			}

			s_instance.m_loggedIn = value;
		}
	}

	public static string UUID
	{
		get
		{
			if ( s_instance == null )
			{
				return string.Empty;
			}

			return s_instance.m_uuid;
		}
		protected set
		{
			if ( s_instance == null )
			{
				return;
			}

			s_instance.m_uuid = value;
		}
	}

	//-----------------------------------------------------
	void Awake()
	{
		// Assigned first so the static accessors already work inside PreInit and any handler.
		s_instance = this;

		DontDestroyOnLoad( gameObject );
		// Started before PreInit so subclasses can use the tracker from PreInit onward.
		m_progressTracker.Start();
		PreInit();

		// Each subscription here pairs with a removal in OnDestroy; keep both lists in step.
		EventManager.Game.LoadingControlStarted += HandleInitializeRequest;
		EventManager.Save.SaveGameRequest += HandleSaveRequest;
		EventManager.Save.SaveCurrencyRequest += HandleCurrencySaveRequest;
		EventManager.Save.SaveAllRequest += HandleSaveAllRequest;
        EventManager.Cloud.CloudScriptRequest += HandleCloudScriptRequest;
        EventManager.Cloud.CloudScriptResponse += HandleCloudScriptResponse;
	}

	//-----------------------------------------------------
	void OnDestroy()
	{
		// Runs while the handlers are still subscribed, before the removals below.
		Destroyed();

        EventManager.Game.LoadingControlStarted -= HandleInitializeRequest;
        EventManager.Save.SaveGameRequest -= HandleSaveRequest;
		EventManager.Save.SaveCurrencyRequest -= HandleCurrencySaveRequest;
		EventManager.Save.SaveAllRequest -= HandleSaveAllRequest;
        EventManager.Cloud.CloudScriptRequest -= HandleCloudScriptRequest;
        EventManager.Cloud.CloudScriptResponse -= HandleCloudScriptResponse;
	}

	//-----------------------------------------------------
	private void HandleInitializeRequest()
	{
		InternalInitialize();
	}

	//-----------------------------------------------------
	public static void Initialize()
	{
		// Requires an instance to have woken; with none, s_instance is null and this throws a
		// NullReferenceException.
		s_instance.InternalInitialize();
	}

	//-----------------------------------------------------
	protected virtual void InternalInitialize()
	{
		// Whichever of the loading event or Initialize comes first runs DoLoginFlow; later calls
		// return here.
		if ( m_initialized == true )
		{
			return;
		}

		// Set before DoLoginFlow, so a nested call made from the login flow also returns early.
		m_initialized = true;

		DoLoginFlow();
	}
}
