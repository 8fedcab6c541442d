/*
 * Animates one slot-machine reel of six stacked sprites, alternating a real symbol and a
 * transparent spacer, and reports the landed symbol to a listener. doSpin draws the result with
 * findResult and resets the distances. Update then runs a state machine that moves every sprite
 * each frame: a short upward pull, a downward spin, a slowdown, and an upward snap. As sprites
 * fall below the reel, removeLastObject drops the bottom pair and Update adds a new pair on top,
 * inserting the drawn result once little distance remains. Setting doBreak, by the snap ending or
 * by the spinCounter coroutines, makes the next frame lock every sprite to its rest position and
 * fire the listener.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Wheel : MonoBehaviour{

    /// <summary>
    /// Even slots hold symbols and odd slots hold spacers; slot 2 is the symbol on the reel's
    /// centre line.
    /// </summary>
    public const int NO_SYMBOLS = 6;
    /// <summary>
    /// Sentinels for addSymbol: EMPTY_INDEX makes a transparent spacer and RANDOM_INDEX a random
    /// symbol; any other value is a position in reelSymbols.
    /// </summary>
    public const int EMPTY_INDEX = -2;
    public const int RANDOM_INDEX = -1;

    GameObject[] symbolObjects;
    private GeneralData textureFactory;

    /// <summary>
    /// Current downward speed; doSpin resets it to initialSpeed, which Start captures, and SlowSpin
    /// lowers it.
    /// </summary>
    private float rollingSpeed = 97f;
    float initialSpeed;
    float accel;

    /// <summary>
    /// Travel allowed in Spinning and SlowSpin; it counts down from initialSpinDistance and goes
    /// negative once the target is passed.
    /// </summary>
    float initialSpinDistance;
    float spinDistance;

    float initialStartDistance = 4f;
    float startDistance;

    float initialSnapDistance = 3f;
    float snapDistance;
    float snapSpeed = 32f;
    float startSpeed = 36f;

    private float spinTime = 0.9f;

    public bool Stopped = true;
    public bool doBreak = false;

    private float symbolMaxHeight = 10f;
    private float symbolMaxWidth = 8f;
    private float emptySymbolMaxHeight = 1f;
    public float smoothing = 1f;

    private float symbolPadd = 1.9f;

    public bool showLog;

    /// <summary>
    /// Sprite index of the last symbol added, so that two neighbouring random symbols do not
    /// repeat; -1 means none yet.
    /// </summary>
    public int prevTexture = -1;

    public int reelNumber;

    public GameObject reelContainer;

    Wheel.OnRotationFinishedListener rotationFinishedListener;

    public GameObject nextReelObject;

    /// <summary>
    /// reelChance is the table results are drawn from, and reelSymbols maps a symbol position to a
    /// sprite index.
    /// </summary>
    private int[] reelChance;
    private int[] reelSymbols;
    private float leftMargin = 0.26f;

    public float centerSnapOffset = 30f;
    Texture2D emptySpriteTexture;
    ReelAnimationState currentState;
    int currentSymbolIndex = 0;
    /// <summary>
    /// Forced result; while it stays EMPTY_INDEX, findResult uses a random draw.
    /// </summary>
    private int resultIndex = EMPTY_INDEX;
    /// <summary>
    /// Set when the previous spin landed on a spacer; the snap threshold in Update then subtracts
    /// half a pair height, because that spin's rest positions were shifted by half a pair.
    /// </summary>
    bool wasEmptyResult = false;

    /// <summary>
    /// Ensures the result symbol is inserted on top only once per spin.
    /// </summary>
    bool hasShownResult = false;

    public int ResultIndex {
        get {
            return resultIndex;
        }
        set {
            resultIndex = value;
        }
    }

    public Wheel.OnRotationFinishedListener RotationFinishedListener {
        get {
            return rotationFinishedListener;
        }
        set {
            rotationFinishedListener = value;
        }
    }

    /// <summary>
    /// Receives "fruits_" plus the result index, or "empty" for a negative result, each time the
    /// reel stops.
    /// </summary>
    public interface OnRotationFinishedListener {
        void onRotationFinished(string item);
    }

    void Awake(){

        emptySpriteTexture = new Texture2D(1, 1);
        emptySpriteTexture.SetPixel(0, 0, new Color(0f, 0f, 0f, 0f));
        emptySpriteTexture.Apply();

        // reelChance is indexed from reelNumber + 1, so reel 0 reads entry 1.
        reelChance = GeneralData.getInstance().reelChance[reelNumber+1];
        reelSymbols = GeneralData.getInstance().gameSymbols;

        textureFactory = GeneralData.getInstance();

        symbolObjects = new GameObject[NO_SYMBOLS];

        var pos = transform.position;

        // Spreads reels sideways: reel n moves right by n symbol widths plus padding and by n + 1
        // margins, so reel 1 moves 9.9 + 0.52 = 10.42.
        pos.x += reelNumber * (symbolMaxWidth + symbolPadd) + (reelNumber + 1) * leftMargin;

        transform.position = pos;

        populateReels ();

        // Later reels spin farther; with integer division, reel 0 gives 11 * 20 = 220, reel 1
        // gives 11 * 25 = 275, and reel 2 gives 11 * 29 = 319.
        initialSpinDistance = (emptySymbolMaxHeight + symbolMaxHeight) * (16 + (reelNumber+1)*23/5);

        spinDistance = initialSpinDistance;
    }


	void Start(){
        Stopped = true;

        // Keeps the inspector value of rollingSpeed as the base speed before any spin changes it.
        initialSpeed = rollingSpeed;
	}
	
	void Update(){

        // Becomes this frame's signed travel; sprites are translated by -deltaTime, so negative
        // values move them up and positive values move them down.
        float deltaTime = Time.smoothDeltaTime;

        if (!Stopped) {
            if (currentState == ReelAnimationState.StartSpin) {
                deltaTime *= -startSpeed;
            } else if (currentState == ReelAnimationState.Spinning ||  currentState == ReelAnimationState.SlowSpin) {
                if (currentState == ReelAnimationState.SlowSpin) {
                    // Brakes by accel, which drains full speed in spinTime, but never below 40% of
                    // the base speed.
                    if (rollingSpeed > initialSpeed * 0.4f) {
                            rollingSpeed -= accel * Time.smoothDeltaTime;
                    } else {
                        rollingSpeed = initialSpeed * 0.4f;
                    }
                }

                deltaTime *= rollingSpeed;


            } else if (currentState == ReelAnimationState.SnapBack) {
                deltaTime *= -snapSpeed;
            }

            // A doBreak set on an earlier frame takes effect here, so the stop happens one frame
            // after it is set.
            Stopped = doBreak;

            for (int i = 0;i < NO_SYMBOLS;i++){

                if (Stopped) {
                    var symbol = symbolObjects[i].GetComponent<Symbol>();

                    // Rest offset per pair: slots 0-1 sit 11 above the reel, slots 2-3 on it, and
                    // slots 4-5 11 below; an empty result adds 5.5 so that a spacer lies on the
                    // centre line.
                    var offsetLocal = (symbolMaxHeight + emptySymbolMaxHeight) * (1 - i/2) + (!isEmptyResult() ? 0 
                                   : (symbolMaxHeight + emptySymbolMaxHeight) / 2f) ;

                    var snapToY = transform.position.y + offsetLocal;

			        symbolObjects[i].transform.position = new Vector3(transform.position.x,snapToY,0f);

                    symbol.hasStopped = true;
                } else {
                    symbolObjects[i].transform.Translate(0f, -deltaTime, 0f);
                }
            }

            if (!doBreak) {
                if (currentState == ReelAnimationState.SlowSpin || currentState == ReelAnimationState.Spinning) {
                    spinDistance -= deltaTime;

                    // Snaps once the target is overshot by the snap distance and the centre symbol
                    // is at least that far below the reel; snapDistance becomes that gap minus one
                    // frame of snap travel.
                    if (spinDistance <= -(initialSnapDistance - (!wasEmptyResult ? 0 : (symbolMaxHeight + emptySymbolMaxHeight) / 2f))
                        && transform.position.y - symbolObjects[2].transform.position.y >= initialSnapDistance  - (!isEmptyResult() ? 0 : (symbolMaxHeight + emptySymbolMaxHeight) / 2f)) {
                        snapDistance = transform.position.y - symbolObjects[2].transform.position.y + (!isEmptyResult() ? 0 : (symbolMaxHeight + emptySymbolMaxHeight) / 2f) - snapSpeed * Time.smoothDeltaTime;
                        currentState = ReelAnimationState.SnapBack;
                    } else if (spinDistance <= 0.2f * initialSpinDistance) {
                        if (currentState == ReelAnimationState.Spinning) {
                            rollingSpeed = rollingSpeed * 0.9f;
                            currentState = ReelAnimationState.SlowSpin;
                        }
                    }
                } else if (currentState == ReelAnimationState.StartSpin) {
                    // startDistance starts at 4 and shrinks with the upward travel, so the pull
                    // lasts about 4 / 36 of a second.
                    startDistance += deltaTime;
			
                    if (startDistance <= 0f) {
                        currentState = ReelAnimationState.Spinning;
                    }
                } else if (currentState == ReelAnimationState.SnapBack) {
                    snapDistance += deltaTime;

                    // Setting doBreak makes the next frame snap every sprite and report the
                    // result.
                    if (snapDistance <= 0f) {
                        currentState = ReelAnimationState.Stopped;
                        doBreak = true;
                    }
                }
            }

            if (Stopped) {
                if (this.rotationFinishedListener != null) {
				    if (currentSymbolIndex >= 0) {
                        rotationFinishedListener.onRotationFinished("fruits_" + currentSymbolIndex);
                    } else {
                        rotationFinishedListener.onRotationFinished("empty");
                    }
                }

                if (isEmptyResult()) {
                    wasEmptyResult = true;
                } else {
                    wasEmptyResult = false;
                }
            }
        }

        if (removeLastObject()) {
            // Remaining distance measured in symbol heights; below 2, including past the target,
            // the result symbol is due.
            int offsetCoeficient = (int)(spinDistance/symbolMaxHeight);
            // After the shift, slots 0, 1 and 2 all reference the same object, so slots 0 and 1
            // are replaced: a spacer 1 above slot 2, then a symbol 10 above that.
            addSymbol(1, symbolObjects[2].transform.position.y + emptySymbolMaxHeight, EMPTY_INDEX);

            if (offsetCoeficient < 2 && !hasShownResult) {
                hasShownResult = true;
                addSymbol (0, symbolObjects [1].transform.position.y + symbolMaxHeight, currentSymbolIndex);
            } else {
                addSymbol (0, symbolObjects [1].transform.position.y + symbolMaxHeight, RANDOM_INDEX);
            }
        }

    }

    IEnumerator spinCounter(float spinTime){
        yield return new WaitForSeconds(spinTime);
        // Waits a further tenth of spinTime and then sets doBreak, which forces the stop whatever
        // the current state.
        StartCoroutine ("spinDelayedCounter", 0.1f * spinTime);
    }

    IEnumerator spinDelayedCounter(float spinTime){
        yield return new WaitForSeconds(spinTime);
        doBreak = true;
    }

    private bool removeLastObject(){
        // Fires when the bottom symbol is 17 below the reel (1.5 symbol heights plus two spacers);
        // the bottom pair is destroyed, and two one-slot shifts move the array down by two.
        if (symbolObjects [4].transform.position.y <= transform.position.y - (1.5f * symbolMaxHeight + 2f * emptySymbolMaxHeight)) {
            removeSymbol (5);
            removeSymbol (4);
            for (int i = 0; i < 2; i++) {
                for (int j = 5; j >= 1; j--) {
                    symbolObjects [j] = symbolObjects [j - 1];
                }
            }
            return true;
        } 
      
        return false;   
    }


    bool isEmptyResult(){
        // Any negative result counts as a spacer.
        return currentSymbolIndex < 0;
    }


    void populateReels(){

        for (int i = 0; i < NO_SYMBOLS; i += 2) {
            // For i = 0, 2 and 4, the offset is 11, 0 and -11; each spacer sits one symbol height
            // above its symbol.
            var offset = symbolMaxHeight * (1 - i/2) + emptySymbolMaxHeight * (1 - i/2);

			addSymbol(i,transform.position.y + offset,RANDOM_INDEX);
			addSymbol(i+1,transform.position.y + offset + symbolMaxHeight,EMPTY_INDEX);
        }
    }

    void removeSymbol(int i){

        if (symbolObjects [i] != null) {
            Destroy (symbolObjects [i]);
            symbolObjects [i] = null;
        }
    }

    public void doSpin(){

        // Ignored while a spin is running.
        if (Stopped) {
            
            hasShownResult = false;

		    findResult ();

            rollingSpeed = initialSpeed;
            // Deceleration for SlowSpin; with the default 97 and 0.9 s, this is about 108 per
            // second.
            accel = rollingSpeed / spinTime;

            Stopped = false;
            doBreak = false;
            spinDistance = initialSpinDistance;
            startDistance = initialStartDistance;
            snapDistance = initialSnapDistance;
            currentState = ReelAnimationState.StartSpin;
        }
    }

    public void startSpinCounter(float time) {
       StartCoroutine ("spinCounter", time);
    }

    private void addSymbol(int i, float yOffset, int index = RANDOM_INDEX){ 

        int spriteIndex = 0;
        int code = 0;
        Sprite tempSprite = null;

        if (index == RANDOM_INDEX) {
            // Steps forward from the random pick until the sprite differs from prevTexture, giving
            // up after one lap; with {3, 5, 3} and prevTexture 3, code 0 becomes 1 and yields
            // sprite 5.
            code = Random.Range(0, reelSymbols.Length);
            spriteIndex = reelSymbols [code];

            if (prevTexture >= 0) {
                for (int tries = 0; prevTexture == spriteIndex && tries < reelSymbols.Length; tries++) {
                    code = (code + 1) % reelSymbols.Length;
	                spriteIndex = reelSymbols[code];
                }
            }

            prevTexture = spriteIndex;

            tempSprite = textureFactory.reelSprites[spriteIndex];


        } else if (index == EMPTY_INDEX) {
            // Each spacer gets a newly created 1x1 transparent sprite.
            tempSprite = Sprite.Create(emptySpriteTexture, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            tempSprite.name = "empty";
        } else {
            code = index;

            spriteIndex = reelSymbols [code];

            prevTexture = spriteIndex;

            tempSprite = textureFactory.reelSprites[spriteIndex];
        }

        symbolObjects[i] = new GameObject();

        symbolObjects[i].layer = this.gameObject.layer;

        symbolObjects[i].transform.parent = this.transform;
                                  
        // The new object starts at the world origin; this moves it by the reel's x and the given
        // y.
        symbolObjects[i].transform.Translate(transform.position.x,yOffset,0);

        var symbol = symbolObjects[i].AddComponent<Symbol>();

        symbol.Sprite = tempSprite;
        symbol.setMaxSizes(symbolMaxWidth, symbolMaxHeight);
        symbol.setSizes();
        
    }

    public void findResult() {
        // A uniform pick over reelChance, so a value listed more often is drawn more often.
        var code = Random.Range(0, reelChance.Length);
        int symbolIndex = reelChance [code];

        if(resultIndex == EMPTY_INDEX){
            currentSymbolIndex = symbolIndex;
        } else {
            currentSymbolIndex = resultIndex;
        }

    }


    /// <summary>
    /// States in order: StartSpin pulls up, Spinning and SlowSpin move down, SnapBack returns up to
    /// rest, then Stopped.
    /// </summary>
    enum ReelAnimationState {
        StartSpin,
        Spinning,
        SlowSpin,
        SnapBack,
        Stopped
    };

}
