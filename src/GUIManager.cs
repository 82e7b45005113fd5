/*
 * Registers itself as the static Instance for its lifetime, caches the first UI camera from
 * UIManager in Start, and holds two dialogue timeout values.
 */
using UnityEngine;

public class GUIManager : MonoBehaviour 
{
	public static GUIManager Instance;
		
	private Camera m_guiCamera;
	public Camera Camera
	{
		get { return m_guiCamera; }
	}

	public float m_conversationDialogueTimeOut;
	public float m_itemFoundDialogueTimeOut;

	void Awake()
	{
		Instance = this;
	}
	
	void OnDestroy()
	{
		Instance = null;
	}

	// Use this for initialization
	void Start () 
	{
		m_guiCamera = UIManager.instance.uiCameras[0].camera;
	}
}
