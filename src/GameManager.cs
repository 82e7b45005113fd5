/*
 * Drives a set of GameState objects, keeping at most one of them active, and runs startup chores:
 * additive level loading, singleton spawning and enabling the player camera. Start hides every
 * state and then enters the initial one. After that, SetActiveGameState switches states by type
 * through the ActiveGameState setter. That setter is the only place states are entered or exited,
 * and it invokes the optional entered and exited delegates around those calls.
 */
using UnityEngine;
 
public class GameManager : MonoBehaviour 
{
	#region delegates
	
	public delegate void GameStateDelegate(GameState a_state);
	
	#endregion
	
	public Camera playerCamera;
	
	/// <summary>
	/// Additive levels to load on startup.
	/// </summary>
	public string[] additiveLevels;
	
	/// <summary>
	/// Singleton game objects to instantiate on startup.
	/// </summary>
	public GameObject[] singletonPrefabs;
	
	/// <summary>
	/// A global version of singleton prefabs
	/// </summary>
	public GameObject[] globalSingletonPrefabs;
	
	/// <summary>
	/// Prefab of the core controller
	/// </summary>
	public CoreController coreControllerPrefab;
		
	[SerializeField]
	private GameState[] m_gameStates;

	[SerializeField]
	private GameState m_initialGameState;

	private static GameManager m_instance;
	public static GameManager Instance
	{
		get { return m_instance; }
	}
	
	private GameStateDelegate m_onGameStateEntered;
	public GameStateDelegate OnGameStateEntered
	{
		get { return m_onGameStateEntered; }
		set { m_onGameStateEntered = value; }
	}
	
	private GameStateDelegate m_onGameStateExited;
	public GameStateDelegate OnGameStateExited
	{
		get { return m_onGameStateExited; }
		set { m_onGameStateExited = value; }
	}
	
	private GameState m_activeGameState;
	public GameState ActiveGameState
	{
		get { return m_activeGameState; }
		// Order: notify exit, call Exit, deactivate the old object; then activate the new object,
		// call Enter, notify entry. A null value only exits. Assigning the current state again
		// exits and re-enters it.
		private set 
		{
			if (m_activeGameState != null) 
			{
				if (m_onGameStateExited != null)
					m_onGameStateExited(m_activeGameState);
				m_activeGameState.Exit();
				m_activeGameState.gameObject.SetActiveRecursively(false);
			}
	
			m_activeGameState = value;
			if (m_activeGameState != null) 
			{
				m_activeGameState.gameObject.SetActiveRecursively(true);
				m_activeGameState.Enter();
				if (m_onGameStateEntered != null)
					m_onGameStateEntered(m_activeGameState);
			}
		}
	}
	
	// Use this for initialization
	void Awake() 
	{
		m_instance = this;
		
		// The player camera stays enabled only when antialiasing is on (nonzero).
		if (QualitySettings.antiAliasing == 0)
			ActivateCamera(false);
		else
			ActivateCamera(true);
	}	
	
	void OnDestroy()
	{
		m_instance = null;
	}
	
	void Start() 
	{
		//deactivate all game states
		foreach (GameState state in m_gameStates)
			state.gameObject.SetActiveRecursively(false);
		
		// Runs after every state is deactivated, so only the initial state is left active. On this
		// first assignment there is no previous state, so the exit steps are skipped.
		ActiveGameState = m_initialGameState;
	}
	
	/// <summary>
	/// Activates the first state in array order that is a T or a subclass of T; with no match, the
	/// active state is unchanged.
	/// </summary>
	public void SetActiveGameState<T>() where T : GameState
	{
		foreach (GameState state in m_gameStates) 
		{
			if (state is T) 
			{
				ActiveGameState = state;
				break;
			}
		}
	}
	
	public void LoadAdditiveLevels()
	{
		for (int i = 0; i < additiveLevels.Length; i++)
		{
			// Levels are loaded by name, in array order, on top of the current scene.
			Application.LoadLevelAdditive(additiveLevels[i]);
		}
	}
	
	public void InstantiateSingletons()
	{
		for (int i = 0; i < singletonPrefabs.Length; i++)
		{
			if (singletonPrefabs[i])
				Object.Instantiate(singletonPrefabs[i]);
		}
		
		for (int i = 0; i < globalSingletonPrefabs.Length; i++)
		{
			if (globalSingletonPrefabs[i])
			{
				// Plain singleton prefabs are instantiated on every call. A global one is
				// instantiated only while its IGlobalSingleton component reports HasInstance as
				// false.
				IGlobalSingleton singleton = (IGlobalSingleton)globalSingletonPrefabs[i].GetComponent(typeof(IGlobalSingleton));
				
				if (!singleton.HasInstance)
					Object.Instantiate(globalSingletonPrefabs[i]);
			}
		}
	}
	
	public void ActivateCamera(bool tf)
	{
		playerCamera.enabled = tf;
	}
}
