/*
 * Runs the whole game session from the menu through a countdown and a 90-second timed round to the
 * result screens. It drives the camera, timer and score, gold pickups, ads and music. A single
 * GameState integer picks the camera target and decides which ButtonCommand strings do anything.
 * The static fields started, gameSpeed and activeAttacher, plus the instance in me, are shared
 * with Joints, which drains energy only while started is true and calls GameOver when the last
 * attachment fails.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Manager : MonoBehaviour {

    public enum Model{
        WOMEN = 0,
        MAN = 1,
    }

    /// <summary>
    /// States seen here: 0 menu, 2 ready/go countdown, 1 sway before play, 3 change-model screen, 4
    /// after game over. It also indexes TargetLookat, so that array needs at least five entries.
    /// </summary>
    private static int GameState = 0;
    /// <summary>
    /// Static flag for active play; Joints reads it to decide whether to drain energy.
    /// </summary>
    [HideInInspector]
    public static bool started = false;

    /// <summary>
    /// Time the countdown began; all countdown phases are measured from it.
    /// </summary>
    [HideInInspector]
    private float startUpon = 0.0f;
    public Transform[] TargetLookat;
    public Transform camT;

    public Renderer readyR;
    public Renderer goR;
    public Renderer overR;
    public Renderer completedR;
    public Renderer levelNoR;
    public HeadTurn head;
    public CameraTurn camTurn;
    public AudioSource backMusic;
    public TextMesh timeText;
    public TextMesh scoreText;
    [HideInInspector]
    public int totalScore;
    [HideInInspector]
    public int totalGolds;

    public Turn turn;

    /// <summary>
    /// Static speed factor that Joints uses to scale the drain; it is reset per level and grows
    /// during play.
    /// </summary>
    [HideInInspector]
    public static float gameSpeed = 1.0f;
    /// <summary>
    /// Count of attachments still holding; Joints decrements it and calls GameOver at zero or
    /// below, and every start or continue resets it to 6.
    /// </summary>
    [HideInInspector]
    static public float activeAttacher = 6;

    public GameObject joystick;


    public int level = 1;

    public AdIcon iconAd;

    public Camera camMain;
    private float gameStarted;
    private float lastYehaw;
    public AudioSource yehaw;
    public AudioSource[] screams;

    public Model model = Model.WOMEN;

    /// <summary>
    /// Set in Start so Joints can reach the running Manager to end the game.
    /// </summary>
    public static Manager me;

    public GameObject goldPack;
    public AudioClip goldPick;
    public Transform scoreT;
    [HideInInspector]
    public bool gameOver;
    [HideInInspector]
    public bool gameCompleted = false;
    /// <summary>
    /// Score currently shown; it becomes totalScore on Continue and is saved as TotalScore on a
    /// win.
    /// </summary>
    private int cumScore;

    private float lastTimeUpdate;

    public Transform riderPos;
    public GameObject attaches;
    public Transform handle;
    private float nextGoldThrow;

    public GameObject[] riders;
    [HideInInspector]
    public GameObject rider;

    private RaycastHit hit;


    void Start(){
        me = this;

        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;


        // Aspect offset for edge UI and pads: zero when height/width is 0.5625 (e.g. 1280×720);
        // 1024×768 gives 0.75, so about 0.94 units. The left and right items move in opposite
        // directions.
        float difX =  ( ( (float) Screen.height / Screen.width ) - 0.5625f ) * 5.0f;

        joystick.transform.FindChild( "LeftJoyPad" ).Translate( difX, 0.0f, 0.0f, Space.Self );
        joystick.transform.FindChild( "RightJoyPad" ).Translate( -difX, 0.0f, 0.0f, Space.Self );

        camT.FindChild( "Change" ).Translate( difX, 0.0f, 0.0f, Space.Self );
        camT.FindChild( "Menu" ).Translate( -difX, 0.0f, 0.0f, Space.Self );
        camT.FindChild( "Board" ).Translate( difX, 0.0f, 0.0f, Space.Self );

        // A missing preference defaults to 1, so the first run uses MAN.
        model = (Model) PlayerPrefs.GetInt( "Model", 1 );

        // On the very first launch the change-model screen opens instead of the icon ad loading.
        if ( PlayerPrefs.GetInt( "FirstTime", 0 ) == 0 ){
            PlayerPrefs.SetInt( "FirstTime", 1 );
            ButtonCommand( "Change" );
        }else {
            iconAd.LoadAd();
        }

        AdsManager.StartSlotManager();

        // Music starts after 5 s unless a config callback starts it sooner; PlayMusic skips
        // loading when music is already playing.
        StartCoroutine( LoadMusic() );
    }

    IEnumerator LoadMusic(){
        yield return new WaitForSeconds( 5 );

        PlayMusic();
    }

    private void PlayMusic(){
        string clip = "MusicL";
        // Picks between two Resources clip names based on the "LicenceMusic" feature flag.
        if ( AdsManager.IsFeatureEnabled( "LicenceMusic" ) ){
            clip = "Music";
        }
        if ( !backMusic.isPlaying ){
            backMusic.clip = (AudioClip) Resources.Load( clip );
            backMusic.Play();
        }
    }

    void Update(){
        // The HUD refresh runs at most every 0.1 s and only during play.
        if ( Time.time > lastTimeUpdate && !gameOver && started ){
            lastTimeUpdate = Time.time + 0.1f;

            // The round lasts 90 s: after 25 s this shows 65 as "1:05", and after 30.4 s it shows
            // 59 as "0:59".
            int secondsLeft = (int) ( 90.0f - ( Time.time - gameStarted ) );
            int minutes = secondsLeft / 60;
            int seconds = secondsLeft % 60;

            timeText.text = minutes + ":" + ( ( seconds < 10 ) ? "0" : string.Empty ) + seconds;
            // Score is 10 points per second of play plus 100 per gold plus the carried total: 45
            // s, 3 golds and 500 carried give 1250.
            cumScore = totalScore + (int) ( ( Time.time - gameStarted ) * 10.0f ) + totalGolds * 100;
            scoreText.text =  cumScore.ToString();

            // Truncation to int makes secondsLeft reach 0 in the final second, which wins the level.
            if ( secondsLeft == 0 ){
                GameOver( true );
            }
        }


        // After 1.5 s the camera eases toward the target for the current state with a small
        // vertical bob, unless camTurn is turning; rotation eases only while camTurn is disabled.
        if ( Time.time > 1.5f && !camTurn.turnIt ){
            camT.position = Vector3.Lerp( camT.position, TargetLookat[ GameState ].position + Vector3.up * Mathf.Sin( Time.time ) * 0.1f, 2.0f * Time.deltaTime );
            if ( !camTurn.enabled ){
                camT.rotation = Quaternion.Lerp( camT.rotation, TargetLookat[ GameState ].rotation, 2.0f * Time.deltaTime );
            }
        }

        if ( !started ){
            float diff = Time.time - startUpon;

            // Countdown: "ready" and the level number show from 2 to 4 s, "go" from 4 to 5 s, and
            // after 5 s the state becomes 1 and the rider starts swaying on its own.
            if ( GameState == 2 ){
                if ( diff > 2.0f && diff < 4.0f ){
                    readyR.enabled = true;
                    levelNoR.enabled = true;
                    levelNoR.GetComponent<TextMesh>().text = level.ToString();

                    goR.enabled = false;
                }else if ( diff >= 4.0f && diff < 5.0f ){
                    readyR.enabled = false;
                    levelNoR.enabled = false;
                    goR.enabled = true;
                } else if ( diff > 5.0f ){
                    readyR.enabled = false;
                    goR.enabled = false;
                    GameState = 1;

                    head.automatic = true;
                    turn.automatic = true;

                }
            }else if ( GameState == 1 && diff > 6.0f ){
                // Play begins 6 s after startUpon: the timer base is set, the first gold pack is
                // due in 10 to 20 s, and the score board appears.
                started = true;
                camTurn.StartTurn();
                camTurn.enabled = true;
                
                gameStarted = Time.time;
                lastYehaw = gameStarted;
                nextGoldThrow = Time.time + Random.Range( 10.0f, 20.0f );
                camT.FindChild( "Board" ).gameObject.SetActive( true );
            }

        }else {


            // Speed rises 0.02 per second, so about 1.8 over a full 90 s round.
            gameSpeed += 0.0002f * Time.deltaTime * 100.0f;

            for ( int j = 0; j < Input.touchCount; j++ ){
                Touch touch = Input.GetTouch( j );

                // Only colliders on layer 9 are hit. An attacher gets one energy boost per new
                // touch; gold is collected in any touch phase, so sliding a finger over it counts.
                if ( Physics.Raycast( camMain.ScreenPointToRay( touch.position ), out hit, 100.0f, 1 << 9 ) ){
                    if ( ( touch.phase == TouchPhase.Began && hit.collider.CompareTag( "Attacher" ) ) ){
                        hit.collider.GetComponent<Joints>().ButtonCommand( string.Empty );
                    }else if ( hit.collider.CompareTag( "Gold" ) ){
                        AudioSource.PlayClipAtPoint( goldPick, hit.point );
                        // The gold is re-parented to the camera and flies to the score display
                        // through MoveTo; removing both colliders stops later rays from counting
                        // it again.
                        hit.collider.transform.parent.parent = camT;
                        hit.collider.transform.parent.gameObject.AddComponent<MoveTo>().target = scoreT;
                        Destroy( hit.collider.transform.parent.collider );
                        Destroy( hit.collider );

                        totalGolds++;
                    }
                }
            }

            // Plays the cheer once every 30 s of play.
            if ( Time.time > lastYehaw + 30.0f && !gameOver ){
                lastYehaw = Time.time;
                yehaw.Play();
            }

            // After the first pack, gold packs arrive every 20 to 30 s.
            if ( Time.time > nextGoldThrow && !gameOver ){
                nextGoldThrow = Time.time + Random.Range( 20.0f, 30.0f );

                Instantiate( goldPack );
            }
        }

        // Ad slots are polled every frame, and an interstitial is shown as soon as one is ready;
        // ShowGameOver requests it.
        AdsManager.CheckSlots();

        if ( AdsManager.IsAdAvailable( AdsManager.AdTypes.INTERSTITIAL ) ){
            AdsManager.ShowAd( AdsManager.AdTypes.INTERSTITIAL );
        }

        if ( Input.GetKeyDown( KeyCode.X ) ){
            StartCoroutine( SaveScreenshot() );
        }
    }

    private IEnumerator SaveScreenshot(){
        // Waiting for the end of the frame lets the capture include the fully rendered frame.
        yield return new WaitForEndOfFrame();
        Application.CaptureScreenshot( "C:\\S" + Screen.width + "x" + Screen.height + "_" + (int) Time.time + ".png" );
    }

    public static void RequestBanner(){
        AdsManager.RequestAd( AdsManager.AdTypes.BANNER, AdsManager.BannerPosition.BOTTOM );
    }

    public static void RequestInterstitial(){
        AdsManager.RequestAd( AdsManager.AdTypes.INTERSTITIAL );
    }

    /// <summary>
    /// Commands depend on the state: in state 0 Start, Continue, Quit, More and Change apply; in
    /// other states Menu, ChangeIt and Continue apply. CloseAd works in both, and unknown strings
    /// are ignored.
    /// </summary>
    public void ButtonCommand( string command ){
        if ( GameState == 0 ){
            switch ( command ){
                case "CloseAd":
                    camT.FindChild( "FullScreenAd" ).FindChild( "Ad" ).gameObject.SetActive( false );
                    break;
                case "Start":
                    // A fresh start is always level 1 with speed 0.5 + 0.2 = 0.7.
                    GameState = 2;
                    level = 1;
                    gameSpeed = 0.5f + level * 0.2f;
                    startUpon = Time.time;
                    camT.FindChild( "Menu" ).gameObject.SetActive( true );
                    activeAttacher = 6;

                    CreateRider();

                    break;
                case "Continue":
                    GameState = 2;
                    // Resumes the saved level and score; level 3 gives speed 0.4 + 0.45 = 0.85.
                    level = PlayerPrefs.GetInt( "LastLevel", 1 );
                    totalScore = PlayerPrefs.GetInt( "TotalScore", 0 );
                    gameSpeed = 0.4f + level * 0.15f;
                    startUpon = Time.time;
                    camT.FindChild( "Menu" ).gameObject.SetActive( true );
                    activeAttacher = 6;

                    CreateRider();

                    break;
                case "Quit":
                    Application.Quit();
                    break;
                case "More":
                    Application.OpenURL( "market://search?q=pub:Mivalix" );
                    break;
                case "Change":
                    // State 3 shows the rider swaying on its own so the model can be previewed.
                    GameState = 3;

                    head.automatic = true;
                    turn.automatic = true;

                    camT.FindChild( "Change" ).gameObject.SetActive( true );
                    camT.FindChild( "Menu" ).gameObject.SetActive( true );

                    CreateRider();
                    
                    break;
            }
        }else {
            switch ( command ){
                case "CloseAd":
                    camT.FindChild( "FullScreenAd" ).FindChild( "Ad" ).gameObject.SetActive( false );
                    break;
                case "Menu":
                    // Returns everything to the menu state and clears score, flags and motions;
                    // the rider is destroyed after a 1 s delay.
                    GameState = 0;
                    gameOver = false;
                    gameCompleted = false;
                    started = false;
                    totalScore = 0;
                    totalGolds = 0;

                    turn.toAngle = Quaternion.identity;
                    head.toAngle = Quaternion.identity;
                    camTurn.StopTurn();
                    readyR.enabled = false;
                    levelNoR.enabled = false;
                    completedR.enabled = false;
                    goR.enabled = false;
                    attaches.SetActive( false );
                    if ( attaches.transform.FindChild( "HandAttach" ).FindChild( "RopeTail" ) ){
                        Destroy( attaches.transform.FindChild( "HandAttach" ).FindChild( "RopeTail" ).gameObject );
                    }
                    handle.GetComponent<LineRenderer>().enabled = false;
                    if ( rider ){
                        Destroy( rider, 1.0f );
                    }

                    overR.enabled = false;
                    camT.FindChild( "Change" ).gameObject.SetActive( false );
                    camT.FindChild( "Menu" ).gameObject.SetActive( false );
                    camT.FindChild( "NextLevel" ).gameObject.SetActive( false );

                    head.automatic = false;
                    turn.automatic = false;

                    camTurn.enabled = false;

                    joystick.SetActive( false );

                    camT.FindChild( "Board" ).gameObject.SetActive( false );

                    iconAd.LoadAd();
                    break;
                case "ChangeIt":
                    if ( attaches.transform.FindChild( "HandAttach" ).FindChild( "RopeTail" ) ){
                        Destroy( attaches.transform.FindChild( "HandAttach" ).FindChild( "RopeTail" ).gameObject );
                    }
                    Destroy( rider );
                    // Toggles between the two models (0 and 1) and saves the choice. The rope tail
                    // is removed before the rider is rebuilt.
                    model = (Model) ( ( (int) model + 1 ) % 2 );
                    PlayerPrefs.SetInt( "Model", (int) model );

                    CreateRider();

                    break;
                case "Continue":
                    GameState = 2;
                    // Carries the shown score into the next round and resets the per-round gold
                    // count; the level itself was already raised in ShowGameOver on a win.
                    totalScore = cumScore;
                    totalGolds = 0;
                    gameSpeed = 0.4f + level * 0.15f;
                    startUpon = Time.time;
                    gameOver = false;
                    gameCompleted = false;
                    activeAttacher = 6;

                    completedR.enabled = false;
                    camT.FindChild( "Board" ).gameObject.SetActive( false );
                    camT.FindChild( "NextLevel" ).gameObject.SetActive( false );
                    if ( attaches.transform.FindChild( "HandAttach" ).FindChild( "RopeTail" ) ){
                        Destroy( attaches.transform.FindChild( "HandAttach" ).FindChild( "RopeTail" ).gameObject );
                    }
                    Destroy( rider );
                    attaches.SetActive( false );

                    CreateRider();

                    break;
            }
        }
    }

    /// <summary>
    /// Builds a rider from the prefab for the current model, so riders needs one entry per Model
    /// value. Slot 1 of each joint pair is filled with the matching scene attach point before
    /// Attach is called, and the camera then follows hip joint slot 0.
    /// </summary>
    private void CreateRider(){
        attaches.SetActive( true );
        rider = (GameObject) Instantiate( riders[ (int) model ] );
        AttachJoints ats = rider.GetComponent<AttachJoints>();
        ats.riderPos = riderPos;
        ats.handle = handle;
        ats.hipJoint[ 1 ] = attaches.transform.FindChild( "HipAttach" );
        ats.handJoint[ 1 ] = attaches.transform.FindChild( "HandAttach" );
        ats.leftLegJoint[ 1 ] = attaches.transform.FindChild( "LeftLegAttach" );
        ats.leftFootJoint[ 1 ] = attaches.transform.FindChild( "LeftFootAttach" );
        ats.rightLegJoint[ 1 ] = attaches.transform.FindChild( "RightLegAttach" );
        ats.rightFootJoint[ 1 ] = attaches.transform.FindChild( "RightFootAttach" );

        ats.Attach();
        camTurn.rider = ats.hipJoint[ 0 ];
    }

    /// <summary>
    /// Moves to state 4 and clears started, which stops the timer, gold throws and Joints draining.
    /// On a loss it plays two screams for the current model, 1.5 s apart, so screams needs four
    /// entries.
    /// </summary>
    public void GameOver( bool won ){
        GameState = 4;
        camT.FindChild( "Menu" ).gameObject.SetActive( false );
        started = false;
        gameOver = true;
        gameCompleted = won;

        if ( !won ){
            if ( model == Model.WOMEN ){
                screams[ 2 ].PlayDelayed( 0.0f );
                screams[ 3 ].PlayDelayed( 1.5f );
            }else if ( model == Model.MAN ){
                screams[ 0 ].PlayDelayed( 0.0f );
                screams[ 1 ].PlayDelayed( 1.5f );
            }
        }
        
        StartCoroutine( ShowGameOver( won ) );
    }

    /// <summary>
    /// Motions stop 3 s after the end. A win raises the level and saves it with the score before
    /// the banner shows. An interstitial is requested 2 s later, and the buttons follow after
    /// another 2 s plus AdsManager.interstitialSpan.
    /// </summary>
    private IEnumerator ShowGameOver( bool won ){
        yield return new WaitForSeconds( 3.0f );

        camTurn.StopTurn();
        head.automatic = false;
        turn.automatic = false;

        turn.toAngle = Quaternion.identity;
        head.toAngle = Quaternion.identity;

        if ( won ){
            level++;
            PlayerPrefs.SetInt( "LastLevel", level );
            PlayerPrefs.SetInt( "TotalScore", cumScore );
            completedR.enabled = true;
        }else {
            overR.enabled = true;
        }

        yield return new WaitForSeconds( 2.0f );
        RequestInterstitial();

        StartCoroutine( ShowOverButtons( won ) );
    }

    private IEnumerator ShowOverButtons( bool won ){
        // The extra wait of interstitialSpan keeps the buttons hidden while the interstitial is
        // expected to be on screen.
        yield return new WaitForSeconds( 2.0f + AdsManager.interstitialSpan );
    
        if ( won ){
            camT.FindChild( "NextLevel" ).gameObject.SetActive( true );
        }
        camT.FindChild( "Menu" ).gameObject.SetActive( true );
    }


    // Joystick controls
    public void JoystickControl( int joyId, float x, float y ){
        // Stick 1 sets pitch (y × 20°) and roll (-x × 30°) and keeps yaw. Stick 2 sets yaw (x ×
        // 60°, so x = 0.5 gives 30°), keeps pitch and roll, and sets head pitch to y × 30°. Other
        // ids are ignored.
        switch ( joyId ){
            case 1:
                Vector3 turnAngles = turn.toAngle.eulerAngles;
                turn.toAngle = Quaternion.Euler( y * 20.0f, turnAngles.y, -x * 30.0f );
                break;
            case 2:
                turnAngles = turn.toAngle.eulerAngles;
                turn.toAngle = Quaternion.Euler( turnAngles.x, x * 60.0f, turnAngles.z );

                head.toAngle = Quaternion.Euler( y * 30.0f, 0.0f, 0.0f );
                break;
        }

    }

    /// <summary>
    /// Both config callbacks try to start the music; ConfigLoaded also creates the banner.
    /// </summary>
    public void ConfigLoaded(){
        AdsManager.CreateBanner();
        PlayMusic();
    }

    public void ConfigRead(){
        PlayMusic();
    }
}
