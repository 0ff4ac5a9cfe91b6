/*
 * Base for full-screen game states that each own a set of GameView children. Activate makes this
 * screen current: it does its setup at once, then runs a transition, either TransitionScreen in
 * the same scene or a SceneLoadControl load chosen by m_sceneToLoad. The transition's first
 * callback deactivates the previous screen, activates the views and raises OnSceneChanged; the
 * second starts the music and raises OnSceneFullyChanged. Subclasses hook in through the protected
 * virtual On* methods.
 */
using UnityEngine;

public abstract class GameScreen:MonoBehaviour, IBackButtonHandler
{
	[SerializeField] private GameView[] m_views = null;
	[SerializeField] private bool m_registerBackButton = false;
	public abstract GameScenes GameScene{ get; }

    public string m_sceneToLoad = string.Empty;
    public string m_musicToPlay = string.Empty;
    protected MultiProgressTracker progressTracker = new MultiProgressTracker();

    public bool Active{ get; private set;}
	
	/// <summary>
	/// Activating the screen that is already current first deactivates it, so the music handler and
	/// back-button registration are removed before being added again, and it raises OnSceneChanged
	/// right away; same then stops the later call from raising it again.
	/// </summary>
	public void Activate(GameScreen controlToDeactivate)
	{
		bool same = false;
		if(controlToDeactivate == this)
		{
			same = true;
			controlToDeactivate = null;
			this.Deactivate();
            EventManager.System.OnSceneChanged(GameScene, GameScene);
        }
		gameObject.SetActive(true);

		EventManager.Audio.MusicToggled += HandleMusicToggled;

		Active = true;
		if(m_registerBackButton)
		{
			BackButtonController.Register(this);
		}
		this.OnActivate();

        if (string.IsNullOrEmpty(m_sceneToLoad))
        {
            TransitionScreen.DoTransition(()=>
            {
                if( controlToDeactivate != null ) controlToDeactivate.Deactivate();
                ActivateViews();
                // With no previous screen, the old scene is passed as GameScenes cast from -1,
                // while OnSceneFullyChanged below passes GameScenes.NONE.
                if(!same)EventManager.System.OnSceneChanged(GameScene, controlToDeactivate == null ? (GameScenes)(-1) : controlToDeactivate.GameScene);
            },()=>
            {
                if (!string.IsNullOrEmpty(m_musicToPlay))
                {
                    SoundController.PlayMusic(m_musicToPlay);
                }
                EventManager.System.OnSceneFullyChanged(GameScene, same ? GameScene : controlToDeactivate == null ? GameScenes.NONE : controlToDeactivate.GameScene);
            },true);
        }
        else
        {
            SceneLoadControl.DoTransition(m_sceneToLoad,()=>
            {
                if( controlToDeactivate != null ) controlToDeactivate.Deactivate();
                ActivateViews();
                if(!same) EventManager.System.OnSceneChanged(GameScene, controlToDeactivate == null ? (GameScenes)(-1) : controlToDeactivate.GameScene);
            },()=>
            {
                if (!string.IsNullOrEmpty(m_musicToPlay))
                {
                    SoundController.PlayMusic(m_musicToPlay);
                }
                EventManager.System.OnSceneFullyChanged(GameScene, same ? GameScene : controlToDeactivate == null ? GameScenes.NONE : controlToDeactivate.GameScene);
            });
        }
	}
	public void Deactivate()
	{
		EventManager.Audio.MusicToggled -= HandleMusicToggled;

		Active = false; 
		if(m_registerBackButton)
		{
			BackButtonController.Unregister(this);
		}
		OnDeactivate();
		DeactivateViews();
		gameObject.SetActive(false);
	}

	private void HandleMusicToggled (float val)
	{
		// Restarts this screen's music when music is turned on with a value above zero, unless
		// that track is already playing.
		if(val>0 && !string.IsNullOrEmpty(m_musicToPlay) && SoundController.GetCurrentMusicID() != m_musicToPlay)
		{
			SoundController.PlayMusic(m_musicToPlay);
		}
	}
	public void Hide()
	{
		// Hide and Show do nothing on an inactive screen.
		if(Active)
		{
			for(int i = 0; i < m_views.Length; ++i)
			{
				m_views[i].Hide();
			}
			OnHide();
		}
	}
	public void Show()
	{
		if(Active)
		{
			for(int i = 0; i < m_views.Length; ++i)
			{
				m_views[i].Show();
			}
			OnShow();
		}
	}
	protected void ActivateViews()
	{
		for(int i = 0; i < m_views.Length; ++i)
		{
			m_views[i].Activate(this);
		}
		OnViewActivate();
	}
	protected void DeactivateViews()
	{
		for(int i = 0; i < m_views.Length; ++i)
		{
			m_views[i].Show();
			m_views[i].Deactivate();
		}
		OnViewDeactivate();
	}
	public void DoBackAction()
	{
		OnBackAction();
	}
	protected virtual void OnBackAction ()
	{
		
	}
	protected virtual void OnHide()
	{
		
	}
	protected virtual void OnShow()
	{
		
	}
	protected virtual void OnActivate()
	{
		
	}
	protected virtual void OnViewActivate()
	{
		
	}
	protected virtual void OnDeactivate()
	{
		
	}
	protected virtual void OnViewDeactivate()
	{
		
	}
	protected virtual void OnUpdate()
	{
		
	}
	/// <summary>
	/// A screen that is enabled without Activate, or left enabled after Deactivate, turns its
	/// GameObject off on the next frame.
	/// </summary>
	private void Update()
	{
		if(Active)
		{
			OnUpdate();
		}else
		{
			gameObject.SetActive(false);
		}
	}
    /// <summary>
    /// Removes the music subscription even if Deactivate never ran, then lets the progress tracker
    /// and the subclass clean up; the back button is not unregistered here.
    /// </summary>
    protected void OnDestroyed()
    {
        EventManager.Audio.MusicToggled -= HandleMusicToggled;
        progressTracker.OnDestroy();
        OnDeactivate();
    }
}
