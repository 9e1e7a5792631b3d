/*
 * Shows a video in a popup. DisplayPopup stores a close callback and plays an intro animation,
 * whose end starts the video and enables input. Closing, by the button or by the input updater's
 * cancel event, stops the video and plays an outro, whose end hides the popup and runs the
 * callback. Scheme changes swap the control hints.
 */
using UnityEngine;
using UnityEngine.Video;

using System;
using UnityEngine.EventSystems;

public class VideoPlayerPopup : MonoBehaviour
{
    public VideoPlayer vPlayer;
	public GameObject context;
    public ScaleAnimation animTutoIntro;    
    public ScaleAnimation animTutoOutro;    
    public GameObject closeBtnGO;
	
    public GameObject gamePadControls;
    public GameObject pcControls;
	
    //InputSystem
    public PlayerInputUpdater InputUpdater
	{ 
		// Found on first use and then cached; if the scene has none, it stays null and no cancel
		// or scheme events are hooked.
		get{
			if(inputUpdater == null)
			{
				inputUpdater = FindObjectOfType<PlayerInputUpdater>();
			}
			return inputUpdater;
		}
	}


    private Action OnPopupClosed;
	
	private PlayerInputUpdater inputUpdater;
	
	/// <summary>
	/// True only while the video plays, so a click or cancel during the intro or outro, or a second
	/// close, is ignored.
	/// </summary>
	private bool userInputEnabled;
	

    private void OnEnable()
    {
		userInputEnabled = false;
		if(InputUpdater != null)
		{
			Subscribe();
			// Applies the current scheme at once instead of waiting for the next change event.
			Handle_OnSchemeChanged(InputUpdater.CurrentScheme);
		}
    }

    private void OnDisable()
    {
		if(InputUpdater != null)
		{
			Unsubscribe();
		}
    }


    public void DisplayPopup(Action _closeCallback)
    {
        OnPopupClosed = _closeCallback;

        context.SetActive(true);
        animTutoIntro.PlayAnimation(StartVideoPlayer);
    }

	public void OnCloseButtonClick()
	{
		if(userInputEnabled)
		{
			CloseVideoPlayer();
		}
	}

    private void StartVideoPlayer()
    {
        vPlayer.gameObject.SetActive(true);
		closeBtnGO.SetActive(true);
        vPlayer.Play();
		
		userInputEnabled = true;
    }

    private void CloseVideoPlayer()
    {
		userInputEnabled = false;
		closeBtnGO.SetActive(false);
        vPlayer.Stop();
        vPlayer.gameObject.SetActive(false);
        
        animTutoOutro.PlayAnimation(ExitProtocol);
    }

    private void ExitProtocol()
    {
        context.SetActive(false);
        OnPopupClosed?.Invoke();
    }
	
	private void Subscribe()
	{
		InputUpdater.onSchemeChange.AddListener(Handle_OnSchemeChanged);
		InputUpdater.OnCancelPressed += Handle_OnCancelPressed;
	}
	
	private void Unsubscribe()
	{
		InputUpdater.onSchemeChange.RemoveListener(Handle_OnSchemeChanged);
		InputUpdater.OnCancelPressed -= Handle_OnCancelPressed; 
	}
	
	private void Handle_OnSchemeChanged(string _currentScheme)
	{
		// Only the exact string "Gamepad" counts; any other scheme shows the PC hints.
		bool isGamepad = _currentScheme.Equals("Gamepad");
		pcControls.SetActive(!isGamepad);
		gamePadControls.SetActive(isGamepad);
		if(isGamepad)
		{
			EventSystem.current.SetSelectedGameObject(closeBtnGO);
		}
		else
		{
			EventSystem.current.SetSelectedGameObject(null);
		}
	}
	
	private void Handle_OnCancelPressed()
	{
		OnCloseButtonClick();
	}
}
