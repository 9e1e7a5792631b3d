/*
 * Reveals a text gradually, typewriter style. DeployText stores the target, computes the total
 * duration from its length and resets the timer; Update then advances the timer each frame and
 * writes a growing prefix until the timer reaches the duration, when it writes the whole text and
 * stops. DeployTextWithId builds the target from localized keys and sets the style first.
 * ForceFullDeployment jumps the timer so the next Update finishes.
 */
using Cinemachine;
using Localization;
using TMPro;
using UnityEngine;

public class CinematicTextController : MonoBehaviour
{
	/// <summary>
	/// True from a DeployText call until the frame on which Update writes the full text.
	/// </summary>
	public bool IsDeploying => deploying;
	
	public LocalizationComponent dialog;

	public GameObject pivot;

	[Header("1 means 50 chars per second (aprox)")]

	public float deploySpeed = 1;

	public Color specialFormatColor;
	
	
	private string textTarget;

	private bool deploying = false;

	private string deployProgressText;

	private float ellapsedDeployTime;

	private float expectedDuration;

	
	public void DeployText( string _text )
	{
		textTarget = _text;

		int charCount = _text.Length;

		// Int divided by float gives float division, so nothing is truncated: 100 chars at
		// deploySpeed 1 take 100 / 50 = 2 seconds. An empty string gives 0, and the next Update
		// finishes at once.
		expectedDuration = charCount / ( 50 * deploySpeed );

		ellapsedDeployTime = 0;

		deploying = true;
	}

	public void SetVisible(bool _visible)
	{
		// Only clears the text and toggles the pivot; deploying is left as is, so a running
		// deployment keeps writing on later frames.
		dialog.SetText(string.Empty);
		pivot.SetActive(_visible);
	}
	
	public void DeployTextWithId( string[] _keys, bool _specialFormat )
	{
		// Join all texts.
		string _text = LocalizationService.Instance.GetTextWithKey(_keys[0]);
		// Index 0 is read before the loop, so _keys needs at least one element; the rest are
		// appended after a newline.
		for (int i=1; i<_keys.Length; i++)
		{
			_text += "\n" + LocalizationService.Instance.GetTextWithKey(_keys[i]);
		}

		// Both branches set both style and colour, so nothing from a previous deployment carries
		// over.
		if(_specialFormat) 
		{
			dialog.m_Text.fontStyle = FontStyles.Italic;
			dialog.m_Text.color = specialFormatColor;
			
		}
		else 
		{
			dialog.m_Text.fontStyle = FontStyles.Normal;
			dialog.m_Text.color = Color.white;
		}
		DeployText( _text );
	}
	
	public void ForceFullDeployment()
	{
		// The next Update sees elapsed >= expected and writes the full text.
		ellapsedDeployTime = expectedDuration;
	}
	
	void Update()
	{
		if( deploying )
		{
			float deltaTime = Time.deltaTime;

			// The deployment ends.
			if( ellapsedDeployTime >= expectedDuration )
			{
				dialog.SetText( textTarget );
				deploying = false;
				return;
			}
			
			// Time is added before the prefix is computed, so the first frame already shows some
			// characters: 0.5 s into a 2 s, 100-char run shows ceil(25) = 25.
			ellapsedDeployTime += deltaTime;

			
			// Deploy appropriate amount of characters.
			int characters = Mathf.CeilToInt( (float) textTarget.Length * ( ellapsedDeployTime / expectedDuration ) );
			// Elapsed can overshoot by up to one frame; 2.02 s into 2 s of 100 chars gives
			// ceil(101), clamped to 100.
			if( characters > textTarget.Length )
				characters = textTarget.Length;

			deployProgressText = textTarget.Substring( 0, characters );

			dialog.SetText( deployProgressText );
		}
	}


	/// <summary>
	/// These debug methods pass fixed sample strings to DeployText.
	/// </summary>
	[EditorUtils.Button]
	public void Debug_DeployText1()
	{
		DeployText( "Lorem ipsum dolor sit amet, consectetur adipiscing elit, sed do eiusmod tempor incididunt ut labore et dolore magna aliqua." );
	}

	[EditorUtils.Button]
	public void Debug_DeployText2()
	{
		DeployText( "Ut enim ad minim veniam, quis nostrud exercitation ullamco laboris nisi ut aliquip ex ea commodo consequat." );
	}

	[EditorUtils.Button]
	public void Debug_DeployText3()
	{
		DeployText( "Duis aute irure dolor in reprehenderit in voluptate velit esse cillum dolore eu fugiat nulla pariatur." );
	}

	[EditorUtils.Button]
	public void Debug_DeployText4()
	{
		DeployText( "Excepteur sint occaecat cupidatat non proident, sunt in culpa qui officia deserunt mollit anim id est laborum." );
	}

	[EditorUtils.Button]
	public void Debug_DeployText5()
	{
		DeployText( "THE END." );
	}
}
