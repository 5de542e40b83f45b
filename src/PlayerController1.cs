/*
 * Runs the player's side of a level. Start freezes time behind the mission briefing; Update
 * handles Escape pausing, then FiringControl, then the level-complete test. FiringControl casts
 * each new touch through HUDCamera to find the tapped button, and a fire tap casts a second ray
 * from the centre of the main camera to hit enemies or the train. State is shared through static
 * Parameters and Constants fields, Time.timeScale and shotAllowed, which the pause, resume,
 * game-over and level-complete paths set together.
 */
using UnityEngine;
using System.Collections;

public class PlayerController1 : MonoBehaviour
{
	private enum ScopeLevel
	{
		Level0, 
		Level1, 
		Level2, 
		Level3, 
		Level4
	}
	
	public GameObject PauseLayer;
	public GameObject pauseButton;
	public GameObject LevelCompleteLayer;
	public GameObject GameOverLayer;
	public GameObject TrainEngine;
	public GameObject MissionBriefing;
	public GameObject currentDetonator;
	public GameObject EngineHitDetonator;
	public GameObject EnemyBloodDetonator;
	public GameObject ZoomView;
	public GameObject CrossHair;
	public GameObject TimerObject;
	public Camera HUDCamera;
	
	public AudioClip Shot;
	public AudioClip Blast;
	
	/// <summary>
	/// Gates firing and zoom; it is cleared whenever the game is paused, ended or completed.
	/// </summary>
	public bool shotAllowed;
	
	public GameObject[] Enemies;
	
	public GameObject arrowBoard;
	
	public GameObject TrainHealthBar;
	public GameObject PlayerHealthBar;
	
	
	private ScopeLevel ZoomLevel;
	private float minFov = 15f;
	private float maxFov = 90f;
	private float explosionLife = 2f;
	private float AmountToZoom = 10f;
	/// <summary>
	/// Train health as the bar's x scale: it starts at 0.8 and falls 0.1 per hit, and at 0.2 or
	/// less the train stops.
	/// </summary>
	private float reductionInHealth = 0.8f;
	/// <summary>
	/// Player health on the same scale, falling by a random 0 to 0.05 per hit (float Random.Range
	/// includes both ends); at 0.2 or less the game is over.
	/// </summary>
	private float reductionInPlayerHealth = 0.8f;
	private bool GameOverAdDisplayed = false;
	private ScoreEffect ScoreScript;
	/// <summary>
	/// Blocks a second ZoomButton tap until RefreshZoomCall clears it half a second later.
	/// </summary>
	private bool zoomPressed;
	
	private bool zoom ;
	private bool IsReloading;
	private float x;
	private float y;
	private Ray rayButton;
	private Ray rayObject;
	private RaycastHit hitButton;
	private RaycastHit hitObject;
	private GameObject obj;
	private float StandardFOV;
	
	// Use this for initialization
	void Start ()
	{
		TimerObject.GetComponent<canvashandler>().RestartTimer = true;
		
		StandardFOV = Camera.main.fieldOfView;
	
		x=y=0;

		Constants.Sensitivity = 10f;
		
		Constants.State = Constants.Game_State.In_Briefing;

		Parameters.GameInProgress = false;
		// Time stays stopped behind the briefing. The ClearInstructionButton tap restarts it and
		// turns on shooting and, if allowed, camera look.
		Time.timeScale = 0;
		pauseButton.GetComponent<Collider>().enabled = false;
		MissionBriefing.SetActive (true);
		
		zoom = false;
		IsReloading = false;
		shotAllowed = true; 

		Enemies = GameObject.FindGameObjectsWithTag("ParentEnemy");
	}

	IEnumerator RefreshZoomCall()
	{
		yield return new WaitForSeconds(0.5f);

		zoomPressed = false;
	}
	
	// Update is called once per frame  
	void Update ()
	{
		//Pause Condition
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// Escape pauses a running game, or resumes only when the pause layer is showing. It
			// therefore does nothing during the briefing or on the end screens.
			if (Parameters.GameInProgress == true)
			{
				Parameters.GameInProgress = false;
				PauseLayer.SetActive(true);
				
				shotAllowed = false;
				Time.timeScale = 0;
				gameObject.GetComponent<MouseLooking>().enabled = false;
				Constants.State = Constants.Game_State.In_Pause;
			}
			else if (Parameters.GameInProgress == false && PauseLayer.activeSelf)
			{
				Parameters.GameInProgress = true;
				Time.timeScale = 1;
				PauseLayer.SetActive(false);
				shotAllowed = true;

				if (Parameters.Constants.CameraMovementAllowed == true)
				{
					gameObject.GetComponent<MouseLooking>().enabled = true;
				}
				Constants.State = Constants.Game_State.In_Game;
			}
		}

		FiringControl();

		// Update still runs at timeScale 0, so once kills equal the target, LevelComplete is
		// called again every frame.
		if(Parameters.Constants.EnemiesKilled == Parameters.Constants.MaxEnemiesAllowedOnTrain)
			LevelComplete();
	}
    
    /// <summary>
    /// Keeps the decrease flag set for the whole wait of 1 to 3 seconds, then takes one random bite
    /// of player health.
    /// </summary>
    IEnumerator PlayerHealth()
    {
        Parameters.Variables.PlayerHealthDecreaseAllowed = true;
        yield return new WaitForSeconds(UnityEngine.Random.Range(1f, 3f));
        DecreasePlayerHealth();
        Parameters.Variables.PlayerHealthDecreaseAllowed = false;
    }

    public void DecreasePlayerHealth()
    {
        Debug.Log("DecreasePlayerHealth : ");
        float unit = Random.Range(0.00f, 0.05f);
        
        if (reductionInPlayerHealth >= 0.2f)
        {
            reductionInPlayerHealth -= unit;
            Debug.Log("Reduction : " + reductionInPlayerHealth);
            PlayerHealthBar.transform.localScale = new Vector3(reductionInPlayerHealth, 1, 1);
            Debug.Log("Image scale: " + PlayerHealthBar.transform.localScale.x);
        }

        // Checked after the decrease, so a hit that crosses the floor ends the game at once: 0.21
        // minus 0.04 gives 0.17, which calls GameCheck.
        if (reductionInPlayerHealth <= 0.2f)
        {
            GameCheck();
        }
    }

	void ActivateDestroyTrain()
	{
		if (Parameters.Constants.StopTrain == false)
		{
			arrowBoard.SetActive (true);
			Parameters.Constants.TrainSHotAllowed = true;
		}
	}

	void ReduceTrainHealth()
	{
		// Six hits take the scale from 0.8 to about 0.2; float rounding decides whether the train
		// stops on the sixth or the seventh hit.
		if (reductionInHealth >= 0.2f)
		{
			reductionInHealth -= 0.1f;
			Instantiate(EngineHitDetonator, TrainEngine.transform.position,Quaternion.identity);
			
			TrainHealthBar.transform.localScale = new Vector3(reductionInHealth, 1, 1);
			Debug.Log ("Image scale: " + TrainHealthBar.transform.localScale.x);
		}
		
		// Later hits skip the first block but repeat this one, spawning the blast and sound again,
		// since TrainSHotAllowed is not cleared here.
		if (reductionInHealth <= 0.2f)
		{
			Parameters.Constants.StopTrain = true;
			Instantiate(currentDetonator, TrainEngine.transform.position,Quaternion.identity);
			arrowBoard.SetActive (false);
			AudioSource.PlayClipAtPoint(Blast, this.transform.position, 0.1f);
		}
	}
   
   	/// <summary>
   	/// Plays a clip from a temporary object at pos and destroys that object after one second, which
   	/// cuts off any longer clip.
   	/// </summary>
   	AudioSource PlayClipAt(AudioClip clip, Vector3 pos) 
	{
      GameObject tempGO = new GameObject("TempAudio"); 
      tempGO.transform.position = pos; 
      AudioSource aSource = tempGO.AddComponent<AudioSource>(); 
      aSource.clip = clip;
      aSource.Play();
      Debug.Log ("clip.length: " + clip.length);
     
      Destroy(tempGO, 1f);
      return aSource;
    }    

	
	void GameCheck()
	{
		pauseButton.GetComponent<Collider>().enabled = false;
		Parameters.GameInProgress = false;
		GameOverLayer.SetActive(true);
		
		shotAllowed = false;
		GetComponent<MouseLooking>().enabled = false;
		Time.timeScale = 0;

		if (GameOverAdDisplayed == false)
		{
			GameOverAdDisplayed = true;
		}
	}

	IEnumerator AlertEnemies()
    {
        yield return new WaitForSeconds(1);
        Parameters.Constants.EnemyAlert = true;
    }

	void FiringControl()
	{
		// Only touches in their Began phase act, so holding a finger down fires once.
		Touch[] touches = Input.touches;
		
		for (int i = 0; i < Input.touchCount; i ++)
		{
			if (touches[i].phase == TouchPhase.Began)
			{
				rayButton = HUDCamera.ScreenPointToRay (touches[i].position);
				
				// Buttons are found on the HUD camera's colliders within 2000 units; each tag test
				// below runs against this same first hit.
				if (Physics.Raycast (rayButton, out hitButton, 2000))
				{
					Debug.Log ("Touched: " + hitButton.collider.tag);

					if((hitButton.collider.tag == "Trigger") && (!IsReloading) && (shotAllowed == true))
					{

						Debug.Log("hitButton.collider.tag " + hitButton.collider.tag);

						if (!Parameters.Constants.EnemyAlert)
						{
							Parameters.Constants.EnemyAlert = true;
							Debug.Log ("Enemies : " + Enemies.Length);
						}

						
						PlayClipAt(Shot, transform.position);
						// Aim is the screen centre, not the touch point. Integer division means a
						// 1081-pixel width gives 540.
						x = Screen.width/2;
						y = Screen.height/2;
						rayObject = Camera.main.ScreenPointToRay (new Vector3 (x, y, 0));
						
						if (Physics.Raycast (rayObject, out hitObject, 2000))
						{
							Debug.Log("hitObject.collider.tag ! " + hitObject.collider.tag);
							
							if(hitObject.collider.tag == "enemy")
							{
								Debug.Log ("Enemy is SHot!");
								KillEnemy (hitObject);
							}

							if (hitObject.collider.tag == "trainCollider" && Parameters.Constants.TrainSHotAllowed)
							{
								ReduceTrainHealth ();
							}
						}
						
					}

					if (hitButton.collider.tag == "tunnel")
					{
						Debug.Log ("tunnel is hit!");
					}

					if (hitButton.collider.tag == "trainCollider")
					{
						Debug.Log ("train is hit!");
					}

					// Unlike the Escape path, this disables the pause button's collider and leaves
					// MouseLooking and Constants.State unchanged.
					if (hitButton.collider.tag == "PauseButton")
					{
						pauseButton.GetComponent<Collider>().enabled = false;
						Parameters.GameInProgress = false;
						PauseLayer.SetActive(true);
						
						shotAllowed = false;
						Time.timeScale = 0;
					}

					if (hitButton.collider.tag == "HomeButton")
					{
						Application.LoadLevel("MainMenuScene");
					}

					if (hitButton.collider.tag == "ResumeButton")
					{
						pauseButton.GetComponent<Collider>().enabled = true;
						Parameters.GameInProgress = true;
						Time.timeScale = 1;
						PauseLayer.SetActive(false);
						shotAllowed = true;

						if (Parameters.Constants.CameraMovementAllowed == true)
						{
							gameObject.GetComponent<MouseLooking>().enabled = true;
						}
					}

					if (hitButton.collider.tag == "ClearInstructionButton")
					{
						Parameters.GameInProgress = true;
						pauseButton.GetComponent<Collider>().enabled = true;
						Time.timeScale = 1;
						MissionBriefing.SetActive(false);

						if (Parameters.Constants.CameraMovementAllowed == true)
						{
							gameObject.GetComponent<MouseLooking>().enabled = true;
						}

						shotAllowed = true;
					}

					if (hitButton.collider.tag == "RetryButton")
					{
						Application.LoadLevel(Application.loadedLevel);
					}

					if(hitButton.collider.tag == "ContinueButton")
					{
						Application.LoadLevel("LevelSelection");
					}

					
					// zoomPressed debounces the toggle for half a second of scaled time.
					if (hitButton.collider.tag == "ZoomButton" && zoomPressed == false && shotAllowed && Parameters.GameInProgress)
					{
						zoomPressed = true;

						if (zoom == false)
						{
							// Zooming in narrows the view by one step and marks Level1; a
							// 60-degree standard view becomes 50.
							Constants.Sensitivity = 8f;

							float fov = Camera.main.fieldOfView;
							fov -= AmountToZoom;
							fov = Mathf.Clamp(fov, minFov, maxFov);
							
							Camera.main.fieldOfView = fov;
							ZoomView.SetActive(true);
							CrossHair.SetActive(false);
							ZoomLevel = ScopeLevel.Level1;
							zoom = true;
							 
						} 
						else if (zoom == true)
						{
							// Zooming out restores StandardFOV and sets sensitivity to 12, not the
							// 10 set in Start.
							Constants.Sensitivity = 12f;

							float fov = Camera.main.fieldOfView;
							fov = StandardFOV;
							fov = Mathf.Clamp(fov, minFov, maxFov);
							Camera.main.fieldOfView = fov;
							ZoomLevel = ScopeLevel.Level0;
							ZoomView.SetActive(false);
							CrossHair.SetActive(true);
							zoom = false;
						}
						
						StartCoroutine ("RefreshZoomCall");
					}
					
					// Each step narrows the view by 10 degrees, up to Level4. From a 60-degree
					// start that gives 50, 40, 30, then 20, and the clamp keeps it at least 15.
					if (hitButton.collider.tag == "Zoom+" && zoom == true && ZoomLevel < ScopeLevel.Level4 && shotAllowed && Parameters.GameInProgress)
					{
						float fov = Camera.main.fieldOfView;
						fov -= AmountToZoom;
						fov = Mathf.Clamp(fov, minFov, maxFov);
						
						Camera.main.fieldOfView = fov;
						ZoomLevel++;
						ZoomView.SetActive(true);
						CrossHair.SetActive(false);
					}

					if (hitButton.collider.tag == "Zoom-" && zoom == true && ZoomLevel > ScopeLevel.Level1 && shotAllowed && Parameters.GameInProgress)
					{
						float fov = Camera.main.fieldOfView;
						fov += AmountToZoom;
						fov = Mathf.Clamp(fov, minFov, maxFov);
						
						Camera.main.fieldOfView = fov;
						ZoomLevel--;
						ZoomView.SetActive(true);
						CrossHair.SetActive(false);
					}
				}
			}
		}
	}

	/// <summary>
	/// Walks up from hitObject, not the hit parameter, until it reaches an ancestor named
	/// Marine_Troop_rifle(Clone). It always moves at least one level, so the starting object is
	/// never returned, and it needs such an ancestor to exist.
	/// </summary>
	GameObject GetParentMarineTroopRifleObject (RaycastHit hit)
	{
		GameObject parent = hitObject.transform.gameObject;
		string parentName = string.Empty;

		while(parentName.Equals ("Marine_Troop_rifle(Clone)") == false)
		{
			parent = parent.transform.parent.gameObject;
			parentName = parent.name;
		}
		
		return parent;
	}


	void KillEnemy(RaycastHit hit)
	{
		// The hierarchy root is treated as the enemy, so a hit on any child collider counts.
		GameObject enemy = hit.transform.root.gameObject;
		Debug.Log ("Object to destroy : " + enemy.name);

		// The tag test keeps an already dead enemy from being counted twice; the deadEnemy tag is
		// also what the car scripts watch for.
		if (enemy.tag != "deadEnemy")
		{
			Instantiate(EnemyBloodDetonator, hit.point, Quaternion.FromToRotation(Vector3.up, hit.normal));

			enemy.GetComponent<Animation>().Play("Daying_on_back");
			enemy.tag = "deadEnemy";
			enemy.GetComponent<EnemyShooting>().enabled = false;

			Parameters.Constants.EnemiesKilled ++;
		}
	}
	
	public void LevelComplete()
	{
		Debug.Log ("Level Completed!");

		pauseButton.GetComponent<Collider>().enabled = false;
		Parameters.GameInProgress = false;
		LevelCompleteLayer.SetActive(true);

		shotAllowed = false;
		GetComponent<MouseLooking>().enabled = false;
		Time.timeScale = 0;

		// Saves the highest completed scene index. GetInt returns 0 when the key is missing, so
		// any scene index above 0 is saved on the first completion.
		if( Application.loadedLevel > PlayerPrefs.GetInt(Constants.PLAYER_PREF_LEVELS_UNLOCKED))
		{
			PlayerPrefs.SetInt(Constants.PLAYER_PREF_LEVELS_UNLOCKED, Application.loadedLevel);
		}
	}

	IEnumerator levelCompleted()
	{
		yield return new WaitForSeconds(0.75f);

		pauseButton.GetComponent<Collider>().enabled = false;
		Parameters.GameInProgress = false;
		LevelCompleteLayer.SetActive(true);

		shotAllowed = false;
		GetComponent<MouseLooking>().enabled = false;
		Time.timeScale = 0;

		if( Application.loadedLevel > PlayerPrefs.GetInt(Constants.PLAYER_PREF_LEVELS_UNLOCKED))
		{
			PlayerPrefs.SetInt(Constants.PLAYER_PREF_LEVELS_UNLOCKED, Application.loadedLevel);
		}
	}
}
